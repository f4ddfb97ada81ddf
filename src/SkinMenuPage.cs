/*
 * Holds a null panel and the page's skin panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinMenuPage : MonoBehaviour {
	public GameObject nullPanel;
	public SkinPanel[] panels;
}
