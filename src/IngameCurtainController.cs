/*
 * Slides the curtain from startPos to endPos along startCurve once StartAnim resets the timer; a
 * timer of 100 marks it idle, as long as endAnimTime stays below that. LerpUnclamped lets the
 * curve overshoot, and the final step snaps exactly to endPos.
 */
using UnityEngine;
using UnityEngine.UI;

public class IngameCurtainController : MonoBehaviour {

	public AnimationCurve startCurve;
	public float endAnimTime;
	private float endAnimTimer = 100;

	public static Curtain instance;

	public Transform startPos;
	public Transform endPos;

	public Transform curtain;

	// Update is called once per frame
	void Update() {

		if (endAnimTimer <= endAnimTime) {
			curtain.localPosition = Vector3.LerpUnclamped(startPos.localPosition, endPos.localPosition, startCurve.Evaluate(endAnimTimer / endAnimTime));
			endAnimTimer += Time.deltaTime;
			if (endAnimTimer > endAnimTime) {
				curtain.localPosition = endPos.localPosition;
			}
		}
	}

	public void StartAnim() {
		endAnimTimer = 0;
	}

	public void SetClosed() {
		curtain.localPosition = startPos.localPosition;
		endAnimTimer = 100;
	}

	public void SetOpen() {
		curtain.localPosition = endPos.localPosition;
		endAnimTimer = 100;
	}
}
