/*
 * Plays the chest-opening animation as a small phase machine: Prepare (idle), Travel, then Charge,
 * then back to Prepare. StartAnim stores a callback and goes straight to Travel, which turns off
 * the event system and fades in the background. Travel moves and scales the chest from posA to
 * posB over one second. Charge wobbles it for 0.8 seconds using curves. Finish turns input back
 * on, flashes the screen, calls the callback and resets to Prepare. Update handles only the
 * Prepare, Travel and Charge phases.
 */
using UnityEngine;

public class ChestAnim : MonoBehaviour {

	public static ChestAnim instance;

	public enum OpenChestPhase{
		Prepare, Grow, Travel, Charge, Explode
	}

	public AnimationCurve travelCurve;
	public AnimationCurve chargePositionX;
	public AnimationCurve chargeScaleX;
	public AnimationCurve chargeScaleY;
	public AnimationCurve explodeScaleX;
	public AnimationCurve explodeScaleY;

	public Transform chest;
	public Transform chest_posA;
	public Transform chest_posB;

	public SpriteRenderer chestSR;

	public SpriteRenderer backgroundBackground;

	public Renderer backgroundFront;
	public Color backgroundFrontColor;

	//phases info
	float preTime;
	/// <summary>
	/// Reset to zero when each phase starts. preTime keeps the previous frame's value so a
	/// threshold crossing can be detected.
	/// </summary>
	float time;
	public OpenChestPhase phase;

	//extra
	System.Action end;

	void Awake(){
		instance = this;
	}

	void Update(){
		preTime = time;
		time += Time.deltaTime;

		switch (phase) {
		case OpenChestPhase.Prepare:
			UpdatePrepare ();
			break;
		case OpenChestPhase.Travel:
			UpdateTravel ();
			break;
		case OpenChestPhase.Charge:
			UpdateCharge ();
			break;

		}
	}

	public void StartAnim(System.Action _end){
		end = _end;
		PrepareTravel ();
	}

	//PREPARE

	void PreparePrepare(){
		phase = OpenChestPhase.Prepare;

		chest.position = chest_posA.position;
		chest.localScale = Vector3.one;
		chestSR.sortingLayerName = "InGameInterfaceSpriteRenderers";

		end = null;
	}

	void UpdatePrepare(){

	}

	//TRAVEL

	void PrepareTravel(){
		phase = OpenChestPhase.Travel;

		time = 0f;
		chest.transform.localScale = Vector3.one;
		chestSR.sortingLayerName = "StoreOptions";

		GameControl.instance.eventSystem.SetActive(false);

		backgroundBackground.gameObject.SetActive(true);
		backgroundBackground.color = new Color(backgroundBackground.color.r, backgroundBackground.color.g, backgroundBackground.color.b, 0f);
		backgroundFront.material.SetColor("_Color", new Color(backgroundFrontColor.r, backgroundFrontColor.g, backgroundFrontColor.b, 0f));
	}

	void UpdateTravel(){
		// Lasts one second, so progress equals time here.
		float progress = Mathf.Clamp01(time / 1f);
		Vector3 position = Vector3.Lerp(chest_posA.position, chest_posB.position, progress);

		// The position follows travelCurve, which may leave the 0–1 range because LerpUnclamped is
		// used.
		position.y = Mathf.LerpUnclamped(chest_posA.position.y, chest_posB.position.y, travelCurve.Evaluate(progress));
		position.x = Mathf.LerpUnclamped(chest_posA.position.x, chest_posB.position.x, travelCurve.Evaluate(progress));
		chest.position = position;

		if (progress >= 1f) {
			PrepareCharge ();
		}

		// Both fades reach full alpha a quarter of the way through. At progress 0.125 the alpha is
		// 0.5.
		backgroundBackground.color = new Color(backgroundBackground.color.r, backgroundBackground.color.g, backgroundBackground.color.b, Mathf.Lerp(0f, 1f, progress * 4f));
		backgroundFront.material.SetColor("_Color", new Color(backgroundFrontColor.r, backgroundFrontColor.g, backgroundFrontColor.b, Mathf.Lerp(0f, 1f, progress * 4f)));

		// This fires once, on the frame time crosses 0.7. That works because time and progress
		// match in this one-second phase.
		if (progress >= 0.7f && preTime < 0.7f) {
			MelvovexAudio.WEvent ("egg_before");
		}

		Vector3 scale = Vector3.Lerp(chest_posA.localScale, chest_posB.localScale, progress);
		scale.y = Mathf.LerpUnclamped(chest_posA.localScale.y, chest_posB.localScale.y, travelCurve.Evaluate(progress));
		scale.x = Mathf.LerpUnclamped(chest_posA.localScale.x, chest_posB.localScale.x, travelCurve.Evaluate(progress));
		chest.localScale = Vector3.Lerp(chest_posA.localScale, chest_posB.localScale, progress);
	}

	//CHARGE

	void PrepareCharge(){
		phase = OpenChestPhase.Charge;
		time = 0f;
		chest.transform.position = chest_posB.position;
		chest.localScale = chest_posB.localScale;
	}

	void UpdateCharge(){
		// At 0.4 s the progress is 0.5. The x offset and the x and y scales come from curves
		// applied to the posB values.
		float progress = Mathf.Clamp01(time / 0.8f);

		chest.position = chest_posB.position + Vector3.right * chargePositionX.Evaluate(progress);

		chest.localScale = new Vector3(chest_posB.localScale.x * chargeScaleX.Evaluate (progress), chest_posB.localScale.y * chargeScaleY.Evaluate (progress), 1f);

		if (progress >= 1f) {
			Finish ();
		}
	}

	void Finish(){
		MelvovexAudio.WEvent ("wee");
		GameControl.instance.eventSystem.SetActive(true);
		Flash.instance.FlashForTime (0.75f);
		// The callback runs after input is turned back on, and before PreparePrepare sets end to
		// null.
		end.Invoke ();
		PreparePrepare ();
	}

	public void CloseBackground(){
		backgroundBackground.gameObject.SetActive (false);
	}

}
