/*
 * Holds angry-hands animation curve settings and publishes the last component to wake as the
 * static instance.
 */
using UnityEngine;

public class AnimationsController : MonoBehaviour
{
	// Access the singleton:
	public static AnimationsController instance;

	// Angry hands setup:
	public AnimationCurve angryHands;
	public float angryHandsScaler;
	public float angryHandsTimeScaler;
	public float veryAngryHandsTimeScaler;

	void Awake()
	{
		instance = this;
	}
}
