/*
 * Holds animation curves set in the Inspector for travel, charge and explode motion and scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class Package : MonoBehaviour {
	public AnimationCurve travelCurve;
	public AnimationCurve chargePositionX;
	public AnimationCurve chargeScaleX;
	public AnimationCurve chargeScaleY;
	public AnimationCurve explodeScaleX;
	public AnimationCurve explodeScaleY;
}
