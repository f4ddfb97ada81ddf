/*
 * Launches the curtain, loads the main scene additively behind it and destroys this object once
 * loading completes, while Update shows the progress.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class InitEntry : MonoBehaviour {

	public static InitEntry instance;

	public Curtain curtain;

	public UnityEngine.UI.Text tex;

	bool doneRef = false;
	bool doneShow = false;

	private AsyncOperation async;
	float time = 1.5f;

	public void Awake() {
		instance = this;
		Proceed();
	}

	float preProg = -1;

	private void RefreshedConsent() {
		doneRef = true;
	}

	void Update() {
		Application.targetFrameRate = 60;
		if (async != null && preProg != async.progress) {
			// Progress is shown plus 9 and capped at 99, so 0.9 shows 99%.
			tex.text = "Loading... " + Mathf.Clamp(Mathf.FloorToInt(async.progress * 100f) + 9, 0, 99) + "%";
			preProg = async.progress;
		}
	}

	void Proceed() {
		curtain.Launch(() => {
			async = SceneManager.LoadSceneAsync("main", LoadSceneMode.Additive);
			async.completed += (a) => {
				UnityEngine.Object.Destroy(this.gameObject);
				Curtain.finished = true;
			};
		});
	}

}
