/*
 * Animates one chef character built from sprite renderers: it makes the flames flicker, blinks the
 * eyes at random, raises the arms on taps, and shows short expressions that undo themselves.
 * HappyFace and SadFace set timer to one second, and Update counts it down and then calls
 * ResetExpression to return to the neutral or on-fire face. Blink does nothing while that timer
 * runs. The onFire flag decides which eye set and mouth ResetExpression and HappyFace show.
 * SetSkin, SetLocked and the two layer setters change how the character looks when it is placed in
 * menus and popups.
 */
using UnityEngine;

public class ChefController : MonoBehaviour {

	public SpriteRenderer[] normalEyes;
	public SpriteRenderer normalMouth;

	public SpriteRenderer[] fireEyes;
	public GameObject[] fire;

	public SpriteRenderer[] lockedRenderers;
	public SpriteRenderer lockRenderer;

	/// <summary>
	/// Compared with GeneralStats.actualScenario.content in Blink, and used as the index into
	/// unlockedRestaurants and scenarioPrices in SetLocked.
	/// </summary>
	public int index = -1;

	public SpriteRenderer skinBack;
	public SpriteRenderer skinBody;
	public SpriteRenderer[] skinArms;
	public SpriteRenderer skinFront;
	public SpriteRenderer skinBehindEyes;
	public SpriteRenderer[] kigurumiHide;

	public Sprite normalMouthSprite;
	public Sprite openHappyMouthSprite;
	public Sprite openOnFireMouthSprite;
	public Sprite normalEyesSprite;
	public Sprite closedHappyEyesSprite;
	public Sprite closedArrowEyesSprite;
	public Sprite closedAngryMouth;

	public float fireSpeed;
	/// <summary>
	/// Each flame's y scale swings between 1.08 and this value.
	/// </summary>
	public float fireEndScale = 0.86f;

	/// <summary>
	/// Chooses between normalEyes and fireEyes, and between the fire mouth and the other mouths.
	/// </summary>
	private bool onFire = false;

	public SpriteRenderer[] armsRend;
	public Transform[] arms;
	public Transform armIdlePosition;
	public Transform armUpPosition;

	/// <summary>
	/// Flipped on each Tap, so the two arms take turns being raised.
	/// </summary>
	bool armAlternator = false;

	public SpriteRenderer notification;

	public CharacterPart[] extraParts;

	/// <summary>
	/// Converts the anchor's world position into the local space of arms[0]'s parent, so it can be
	/// assigned to an arm's localPosition. Both arms are assumed to share that parent. Mirroring
	/// negates x so the same anchor serves the left arm (arms[0]).
	/// </summary>
	private Vector3 GetArmIdlePosition(bool _mirrored = false)
	{
		Vector3 posArm = armIdlePosition.position;
		Vector3 posRes = (arms[0].parent.worldToLocalMatrix).MultiplyPoint(posArm);
		if (_mirrored){
			posRes.x *= -1f;
		}
		return posRes;
	}

	/// <summary>
	/// Does the same conversion as GetArmIdlePosition, but with the raised-arm anchor.
	/// </summary>
	private Vector3 GetArmUpPosition(bool _mirrored = false)
	{
		Vector3 posArm = armUpPosition.position;
		Vector3 posRes = (arms[0].parent.worldToLocalMatrix).MultiplyPoint(posArm);
		if (_mirrored){
			posRes.x *= -1f;
		}
		return posRes;
	}

	// Expressions
	private float timer = -1f;

	// Blink
	private float nextBlink = -1f;
	/// <summary>
	/// Length of one blink in seconds. progBlink counts down from this value to zero.
	/// </summary>
	const float maxProgBlink = 0.1f;
	private float progBlink = 0f;
	private bool blink = false;
	private bool lastDouble;
	/// <summary>
	/// When true, Blink runs even if index does not match the current scenario.
	/// </summary>
	private bool forceScenario = false;

	/// <summary>
	/// Setting nextBlink to -1 makes Blink roll a new first delay of 0.5 to 3 seconds.
	/// </summary>
	public void SetBlink(bool _active, bool _forceScenario = false){
		blink = _active;
		nextBlink = -1f;
		forceScenario = _forceScenario;
	}

	void Update(){
		
		for (int i = 0; i < fire.Length; i++) {
			// PingPong goes 0→1→0, so y = 1.08 - p*(1.08 - fireEndScale). With 0.86, p=0.5 gives
			// 1.08 - 0.11 = 0.97. The x and z scales are kept.
			fire [i].transform.localScale = new Vector3 (fire[i].transform.localScale.x, 1.08f - Mathf.PingPong (Time.timeSinceLevelLoad * fireSpeed, 1f) * (1.08f - fireEndScale), fire[i].transform.localScale.z);
		}

		// A value of -1 means no expression is running. Only a countdown that passes below zero
		// triggers ResetExpression.
		if (timer > 0f) {
			timer -= Time.deltaTime;
			if (timer < 0f)
				ResetExpression ();
		}

		Blink ();
	}

	void Blink(){
		// Blinking is blocked during an expression, when the character is not in the active
		// scenario (unless forced), and while the main menu is dragging.
		bool _blink = blink && timer < 0f && (index == GeneralStats.actualScenario.content || forceScenario) && !MainMenuController.instance.dragging;
		if (_blink) {
			if (nextBlink < 0)
				nextBlink = UnityEngine.Random.Range (0.5f, 3f);
			nextBlink -= Time.deltaTime;
			if (nextBlink <= 0) {
				// There is a 30% chance of a second blink 0.2 s later, but two double blinks never
				// come in a row.
				if (UnityEngine.Random.value < 0.3f && !lastDouble) {
					nextBlink = 0.2f;
					lastDouble = true;
				} else {
					lastDouble = false;
					nextBlink = UnityEngine.Random.Range (2f, 4f);
				}
				progBlink = maxProgBlink;
			}
		} else {
			progBlink = 0f;
			nextBlink = -1f;
		}
			

		if (progBlink > 0)
			progBlink = Mathf.Clamp (progBlink - Time.deltaTime, 0f, float.MaxValue);
		// The value peaks at the middle of the blink. With progBlink 0.05 the result is 1; with
		// 0.1 or 0 it is 0; with 0.035 it is 0.7.
		float blinkProportion = 1f - (Mathf.Abs (progBlink - maxProgBlink / 2f) / (maxProgBlink / 2f));
		// Near the peak the closed sprite is shown at full height. Otherwise the open sprite is
		// squashed to 1 - proportion, so 0.4 gives a height of 0.6.
		if (blinkProportion > 0.7f) {
			if (_blink) {
				normalEyes [0].sprite = closedHappyEyesSprite;
				normalEyes [1].sprite = closedHappyEyesSprite;
			}
			normalEyes[0].transform.localScale = new Vector3 (normalEyes[0].transform.localScale.x, 1f, 1f);
			normalEyes[1].transform.localScale = new Vector3 (normalEyes[1].transform.localScale.x, 1f, 1f);
		} else {
			if (_blink) {
				normalEyes [0].sprite = normalEyesSprite;
				normalEyes [1].sprite = normalEyesSprite;
				normalEyes [0].transform.localScale = new Vector3 (normalEyes [0].transform.localScale.x, 1f - blinkProportion, 1f);
				normalEyes [1].transform.localScale = new Vector3 (normalEyes [1].transform.localScale.x, 1f - blinkProportion, 1f);
			} else {
				normalEyes[0].transform.localScale = new Vector3 (normalEyes[0].transform.localScale.x, 1f, 1f);
				normalEyes[1].transform.localScale = new Vector3 (normalEyes[1].transform.localScale.x, 1f, 1f);
			}
		}
	}

	/// <summary>
	/// Raises one arm and lowers the other, switching sides each call. arms[1] uses a negated z
	/// angle so its raise mirrors arms[0].
	/// </summary>
	public void Tap(){
		if (armAlternator) {
			arms [0].transform.localPosition = GetArmUpPosition (true);
			arms [0].transform.localRotation = armUpPosition.localRotation;

			arms [1].transform.localPosition = GetArmIdlePosition (false); 
			arms [1].transform.localRotation = armIdlePosition.localRotation;
		} else {
			arms [0].transform.localPosition = GetArmIdlePosition (true); 
			arms [0].transform.localRotation = armIdlePosition.localRotation;

			arms [1].transform.localPosition = GetArmUpPosition (false);
			arms [1].transform.localRotation = Quaternion.Euler (0f, 0f, armUpPosition.localRotation.eulerAngles.z * -1f);
		}
		armAlternator = !armAlternator;
	}

	/// <summary>
	/// ResetExpression runs first to swap the eyes and mouth for the new state. When fire turns on,
	/// both arms are then raised over the idle pose that ResetExpression set.
	/// </summary>
	public void ActivateFire(bool active){
		onFire = active;
		ResetExpression ();
		if (active) {
			arms [0].transform.localPosition = GetArmUpPosition (true);
			arms [0].transform.localRotation = armUpPosition.localRotation;

			arms [1].transform.localPosition = GetArmUpPosition (false);
			arms [1].transform.localRotation = Quaternion.Euler (0f, 0f, armUpPosition.localRotation.eulerAngles.z * -1f);

			MelvovexAudio.WEvent ("on_fire");
		}
	}

	/// <summary>
	/// Neutral pose: normal eyes are shown only when not on fire and fire eyes only when on fire,
	/// both arms go idle, and the mouth follows onFire. Only renderers whose state differs get
	/// their enabled flag changed.
	/// </summary>
	public void ResetExpression(){
		foreach (SpriteRenderer eye in normalEyes) {
			if (eye.enabled != !onFire) {
				eye.enabled = !onFire;
			}
			eye.sprite = normalEyesSprite;
		}

		if (!normalMouth.enabled) {
			normalMouth.enabled = true;
		}
		arms [0].transform.localPosition = GetArmIdlePosition (true); 
		arms [0].transform.localRotation = armIdlePosition.localRotation;

		arms [1].transform.localPosition = GetArmIdlePosition (false); 
		arms [1].transform.localRotation = armIdlePosition.localRotation;

		normalMouth.sprite = onFire ? openOnFireMouthSprite : normalMouthSprite;

		foreach (SpriteRenderer eye in fireEyes) {
			if (eye.enabled != onFire) {
				eye.enabled = onFire;
			}
		}
	}

	/// <summary>
	/// For one second the normal eyes are forced on and the fire eyes off, even while on fire. The
	/// mouth still shows the fire mouth in that case. Update then restores the face.
	/// </summary>
	public void HappyFace(){
		timer = 1f;
		foreach (SpriteRenderer eye in normalEyes) {
			if (!eye.enabled) {
				eye.enabled = true;
			}
			eye.sprite = closedHappyEyesSprite;
		}
		if (!normalMouth.enabled) {
			normalMouth.enabled = true;
		}

		arms [0].transform.localPosition = GetArmUpPosition (true);
		arms [0].transform.localRotation = armUpPosition.localRotation;

		arms [1].transform.localPosition = GetArmUpPosition (false);
		arms [1].transform.localRotation = Quaternion.Euler (0f, 0f, armUpPosition.localRotation.eulerAngles.z * -1f);

		normalMouth.sprite = onFire ? openOnFireMouthSprite : openHappyMouthSprite;

		foreach (SpriteRenderer eye in fireEyes) {
			if (eye.enabled) {
				eye.enabled = false;
			}
		}
	}

	/// <summary>
	/// Unlike HappyFace, this leaves the fire eyes and the mouth's enabled state unchanged and
	/// keeps the arms idle.
	/// </summary>
	public void SadFace(){
		timer = 1f;
		normalMouth.sprite = closedAngryMouth;

		foreach (SpriteRenderer eye in normalEyes) {
			if (!eye.enabled) {
				eye.enabled = true;
			}
			eye.sprite = closedArrowEyesSprite;
		}
		arms [0].transform.localPosition = GetArmIdlePosition (true); 
		arms [0].transform.localRotation = armIdlePosition.localRotation;

		arms [1].transform.localPosition = GetArmIdlePosition (false);
		arms [1].transform.localRotation = armIdlePosition.localRotation;
	}

	/// <summary>
	/// _index is matched against each extra part's hideInSkins; a part listed there is hidden,
	/// otherwise shown.
	/// </summary>
	internal void SetSkin(Sprite _body, Sprite _arms, Sprite _back, Sprite _front, Sprite _behindEyes, bool _isKigurumi, int _index) {
		skinBody.sprite = _body;

		skinBack.sprite = _back;

		skinFront.sprite = _front;
		skinBehindEyes.sprite = _behindEyes;

		skinArms [0].sprite = _arms;
		skinArms [1].sprite = _arms;

		// Null entries are skipped. Kigurumi skins hide these renderers, and other skins show
		// them.
		foreach (SpriteRenderer ren in kigurumiHide) {
			if (ren != null)
				ren.enabled = !_isKigurumi;
		}

		foreach (CharacterPart part in extraParts){
			if(part != null){
				bool value = true;
				for (int i = 0; i < part.hideInSkins.Length; i++){
					if(part.hideInSkins[i] == _index){
						value = false;
					}
				}
				part.rend.enabled = value;
			}
		}
	}

	public void SetLocked(bool locked) {
		foreach (SpriteRenderer ren in lockedRenderers) {
			if (ren != null) {
				ren.color = locked ? Color.grey : Color.white;
			}
		}
		lockRenderer.enabled = locked;
		notification.enabled = false;
		// Shown only when locked, when the restaurant at index is not yet unlocked, and when
		// hardCoins cover scenarioPrices[index].
		if(locked) notification.enabled = !GeneralStats.unlockedRestaurants.prefs [index].content && GeneralStats.hardCoins.content >= GeneralStats.scenarioPrices[index].content;
	}

	public void SetLayer(string layer) {
		foreach (SpriteRenderer ren in lockedRenderers) {
			if (ren != null) {
				if (ren.sortingLayerName != layer) {
					ren.sortingLayerName = layer;
				}
			}
		}
	}

	/// <summary>
	/// Checks only lockedRenderers[0]. If it already has the layer, every renderer is assumed to
	/// have it and nothing changes.
	/// </summary>
	public void SetLayerSoft(string layer) {
		if (lockedRenderers [0].sortingLayerName == layer)
			return;
		foreach (SpriteRenderer ren in lockedRenderers) {
			if (ren != null) {
				ren.sortingLayerName = layer;
			}
		}
	}
}
