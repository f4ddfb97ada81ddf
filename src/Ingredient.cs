/*
 * Holds references that other code reads, such as the displayed sprite.
 */
using UnityEngine;

public class Ingredient : MonoBehaviour {

	public Transform baseTransform;
	public Transform nextPivot;
	public SpriteRenderer spriteRenderer;

}
