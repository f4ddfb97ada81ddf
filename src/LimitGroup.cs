using UnityEngine;

/// <summary>
/// Tutorial highlight target around an in-game button: the mask goes to this object and the
/// tutorial arrow points at top.
/// </summary>
public class LimitGroup : MonoBehaviour {
	public Transform top;
}
