/*
 * Moves a client character along a straight line between two points with iTween, using a 0-to-1
 * parameter that can overshoot, and animates its mood. Show and Hide tween it in and out. The mood
 * methods switch the eyes and mouth and set a state that Update uses to bob the arms or settle
 * them back to the rest positions captured in Awake.
 */
using UnityEngine;

public class ClientController : MonoBehaviour {
	public ChefController character;
	float actualT;
	public enum ClientState { Normal, Angry , VeryAngry, ToNormal}
	public ClientState state;

	/// <summary>
	/// Tweens the line parameter from its current value, so an interrupted tween continues without
	/// a jump. onEnd names a method to call on completion; when none is given, the empty Null is
	/// called.
	/// </summary>
	void TweenPosition (float to, iTween.EaseType easeType,string onEnd=null) {
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", actualT,
			"to", to,
			"easeType", easeType,
			"time", 0.4f,
			"onupdate", (System.Action<float>)((t) => {
				SetPosition (t);
			}),
			"oncomplete", onEnd==null?"Null":onEnd));
	}

	public void Null () {}

	public void TweenOutIn () {
		// Slides out, and the completion callback then slides it back in.
		TweenPosition (0, iTween.EaseType.easeInBack,"TweenIn");
	}

	public void TweenIn () {
		TweenPosition (1, iTween.EaseType.easeOutBack);
	}

	public void TweenOut () {
		TweenPosition (0, iTween.EaseType.easeInBack);
	}

	void Awake () {
		character.ResetExpression ();
		character.SetLayerSoft ("Client");

		armPos0 = character.armsRend [0].transform.localPosition;
		armPos1 = character.armsRend [1].transform.localPosition;

		character.lockRenderer.enabled = false;
		character.notification.enabled = false;
	}

	Vector2 endPos;
	Vector2 initialPos;

	public void SetEndAndInitial (Vector2 _initial, Vector2 _end) {
		endPos = _end;
		initialPos = _initial;
	}

	/// <summary>
	/// Delays the slide-in by 0.3 s. Hide cancels this pending call, so a quick hide does not
	/// reappear.
	/// </summary>
	public void Show () {
		iTween.Stop (gameObject);
		Invoke ("TweenIn", 0.3f);
		visible = true;
	}

	bool visible;

	public void Hide () {
		if (visible) {
			iTween.Stop (gameObject);
			CancelInvoke ();
			TweenOut ();
			visible = false;
		}
	}

	public void SetPosition (float t) {
		actualT = t;
		// The arms change sorting layer only when t passes 1.05, as during a back-ease overshoot:
		// Default while showing and Client while hiding.
		if (t > 1.05f && character.arms.Length>0) {
			if (visible && character.armsRend[0].sortingLayerName != "Default") {
				character.armsRend [0].sortingLayerName = "Default";
				character.armsRend [1].sortingLayerName = "Default";
			} else if(!visible && character.armsRend[0].sortingLayerName != "Client") {
				character.armsRend [0].sortingLayerName = "Client";
				character.armsRend [1].sortingLayerName = "Client";
			}
		}
		// Unclamped, so an overshoot past 1 places the character beyond endPos.
		transform.position = Vector2.LerpUnclamped (initialPos, endPos, t);
	}

	/// <summary>
	/// Fire eyes 0 and 1 follow the mode. Eyes 2 to 5 are switched off whenever eye 2 is on.
	/// </summary>
	void ToggleAngryEyes (bool _mode) {
		character.fireEyes [0].enabled = _mode;
		character.fireEyes [1].enabled = _mode;
		if (character.fireEyes [2].enabled) {
			character.fireEyes [2].enabled = false;
			character.fireEyes [3].enabled = false;
			character.fireEyes [4].enabled = false;
			character.fireEyes [5].enabled = false;
		}
	}

	public void StartVeryAngry () {
		character.normalEyes [0].enabled = false;
		character.normalEyes [1].enabled = false;
		ToggleAngryEyes (true);
		if (character.normalMouth != null)
			character.normalMouth.sprite = character.closedAngryMouth;
		state = ClientState.VeryAngry;
	}

	public void StartAngry () {
		timer = 0;
		character.normalEyes [0].enabled = true;
		character.normalEyes [1].enabled = true;
		ToggleAngryEyes (false);
		if (character.normalMouth != null && character.closedAngryMouth != null)
			character.normalMouth.sprite = character.closedAngryMouth;
		state = ClientState.Angry;
	}

	public void ToNormal () {
		timer = 0;
		state = ClientState.ToNormal;
	}

	public void StartNormal () {
		timer = 0;
		character.normalEyes [0].enabled = true;
		character.normalEyes [1].enabled = true;
		ToggleAngryEyes (false);
		if (character.normalMouth != null)
			character.normalMouth.sprite = character.normalMouthSprite;
		state = ClientState.Normal;

		character.armsRend [0].transform.localPosition = armPos0;
		character.armsRend [1].transform.localPosition = armPos1;
	}

	Vector3 armPos0;
	Vector3 armPos1;

	bool side;

	float timer;

	void Update () {
		//Debug
		if (Input.GetKeyDown (KeyCode.H)) {
			StartVeryAngry ();
		}
		if (state == ClientState.Angry) {
			for (int i = 0; i < character.armsRend.Length; i++) {
				// timer % 1 loops the curve once per unit of timer. The curve value scales an
				// upward offset of angryHandsScaler, which is added to both arms' rest positions.
				Vector3 pos = Vector3.LerpUnclamped (Vector3.zero, Vector3.up * AnimationsController.instance.angryHandsScaler, AnimationsController.instance.angryHands.Evaluate (timer % 1));
				character.armsRend [0].transform.localPosition = armPos0 + pos;
				character.armsRend [1].transform.localPosition = armPos1 + pos;
			}
			timer += Time.deltaTime * AnimationsController.instance.angryHandsTimeScaler;
		}
		else if (state == ClientState.VeryAngry) {
			Vector3 pos = Vector3.LerpUnclamped (Vector3.zero, Vector3.up * AnimationsController.instance.angryHandsScaler, AnimationsController.instance.angryHands.Evaluate (timer % 1));
			character.armsRend [0].transform.localPosition = armPos0 + pos;
			character.armsRend [1].transform.localPosition = armPos1 + pos;
			// Same bobbing as the angry state, driven by its own speed factor.
			timer += Time.deltaTime*AnimationsController.instance.veryAngryHandsTimeScaler;
		}
		else if (state == ClientState.ToNormal) {
			// Moves each arm a deltaTime fraction of its remaining distance every frame. At 60 fps
			// that covers about 26% of the way by 0.3 s, when StartNormal snaps the arms to rest.
			Vector3 newPos = Vector3.LerpUnclamped (character.armsRend [0].transform.localPosition, armPos0, Time.deltaTime);
			Vector3 newPos2 = Vector3.LerpUnclamped (character.armsRend [1].transform.localPosition, armPos1, Time.deltaTime);
			character.armsRend [0].transform.localPosition = newPos;
			character.armsRend [1].transform.localPosition = newPos2;
			timer += Time.deltaTime;
			if (timer > 0.3)
				StartNormal ();
		}
	}
}
