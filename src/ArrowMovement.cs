using UnityEngine;
using UnityEngine.UI;

public class ArrowMovement : MonoBehaviour
{
    public float movementScale = 1;
    public float movementSpeed = 1;

    void Update()
    {
        // Oscillates between -movementScale and +movementScale; movementSpeed scales time in
        // radians per second.
        transform.localPosition = new Vector3(0, Mathf.Sin(Time.time * movementSpeed) * movementScale, 0);
    }
}
