using System;
using UnityEngine;

/// <summary>
/// Loading curtain. Launch fades it over the screen and then calls back. It sits on its own object,
/// so it outlives the loader that launched it, and once finished is set (the main scene is loaded)
/// it fades out and hands interaction to GameControl.
/// </summary>
public class Curtain : MonoBehaviour {

	public static Curtain instance;
	public static bool finished;

	public CanvasGroup cover;
	public float time = 0.5f;

	Action onClosed;
	// 0 idle, 1 closing, 2 closed and waiting for finished, 3 opening.
	int state;
	float timer;

	void Awake() {
		instance = this;
	}

	public void Launch(Action _onClosed) {
		onClosed = _onClosed;
		timer = 0f;
		state = 1;
	}

	void Update() {
		if (state == 1 || state == 3) {
			timer += Time.deltaTime;
			float t = Mathf.Clamp01(timer / time);
			cover.alpha = state == 1 ? t : 1f - t;
			if (t < 1f) {
				return;
			}
			if (state == 1) {
				state = 2;
				onClosed();
			} else {
				state = 0;
				// Hidden once open, so it no longer sits over the game.
				gameObject.SetActive(false);
				GameControl.instance.AllowInteraction();
			}
		} else if (state == 2 && finished) {
			timer = 0f;
			state = 3;
		}
	}
}
