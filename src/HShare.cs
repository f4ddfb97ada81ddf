/*
 * Captures a camera view into a PNG and opens the native share sheet with it and a localized
 * message. Each Prepare method loads share URLs, plays a sound, stores a completion callback and
 * starts the Share coroutine with type 0 (alternateCam) or 1 (shareCam). The coroutine renders the
 * camera into a render texture, copies that into a texture, writes the file to the temporary cache
 * and shares it after a short wait. The stored callback runs once, when focus returns or CallBack
 * is invoked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

public class HShare : MonoBehaviour {

	public static HShare instance;

	public Camera alternateCam;
	public Camera shareCam;

	System.Action callback;

	private List<Action> onFinish;

	RenderTexture rt;
	Texture2D _texture;

	void Awake() {
		instance = this;
		onFinish = new List<Action>();
	}

	public void PrepareSkinShare(System.Action _callback) {
		SocialManager.LoadAllUrls();
		PreparePopupShare(_callback);
		ShareScreenShotUsingShareSheet2(Localization.GetText("sharetexts", 0, false) + " | " + SocialManager.r_downloadWeb.content);
	}

	public void PrepareMainShare(System.Action _callback) {
		SocialManager.LoadAllUrls();
		PreparePopupShare(_callback);
		ShareScreenShotUsingShareSheet2(Localization.GetText("sharetexts", 2, false) + " | " + SocialManager.r_downloadWeb.content);
	}

	public void PrepareChefShare(System.Action _callback) {
		SocialManager.LoadAllUrls();
		PreparePopupShare(_callback);
		ShareScreenShotUsingShareSheet2(Localization.GetText("sharetexts", 1, false) + " | " + SocialManager.r_downloadWeb.content);
	}

	/// <summary>
	/// Uses the same text as PrepareMainShare but captures through shareCam.
	/// </summary>
	public void PrepareNormalShare(System.Action _callback) {
		SocialManager.LoadAllUrls();
		PreparePopupShare(_callback);
		ShareScreenShotUsingShareSheet1(Localization.GetText("sharetexts", 2, false) + " | " + SocialManager.r_downloadWeb.content);
	}

	void PreparePopupShare(System.Action _callback) {
		MelvovexAudio.WEvent("share", 0f, 1f, 1f);
		// Only one callback is kept; a new share replaces one that is still pending.
		callback = _callback;
	}

	void ShareScreenShotUsingShareSheet2(string _text) {
		StartCoroutine(Share(_text, 0));
	}

	void ShareScreenShotUsingShareSheet1(string _text) {
		StartCoroutine(Share(_text, 1));
	}

	void OnDestroy() {
		callback = null;
	}

	System.Collections.IEnumerator Share(string _text, int type) {

		int resWidth = 756;
		int resHeight = 1024;

		if (type == 0) {
			resWidth = 1080;
			resHeight = 1080;
		} else if (type == 1) {
			resWidth = 1080;
			resHeight = 1080;

		}

		Camera cam = Camera.main;
		if (type == 0) {
			cam = alternateCam;
		} else if (type == 1) {
			cam = shareCam;
		}

		// Waiting for the end of the frame lets the frame finish drawing before the manual render.
		yield return new WaitForEndOfFrame();
		// The render texture and texture are created once and then reused, so the first call fixes
		// their sizes.
		if (rt == null) {
			rt = new RenderTexture(resWidth, resHeight, 24);
		}
		cam.targetTexture = rt;
		// Canvases are rebuilt first so that UI seen by the camera is current in the capture.
		Canvas.ForceUpdateCanvases();
		cam.Render();
		RenderTexture.active = rt;
		float ar = (float)resWidth / (float)resHeight;

		float targetAR = Mathf.Clamp((float)resWidth / (float)resHeight, 6f/13f, 3f/4f);
		int extraPixelsHeight = 0;
		int extraPixelsWidth = 0;
		if (type == 0) {

		} else if (type == 1) {

		} else {
			if (Camera.main.rect.width > Camera.main.rect.height) {
				extraPixelsHeight = (int)(resHeight - (resWidth / targetAR));
			} else {
				extraPixelsWidth = (int)(resWidth - (resHeight * targetAR));
			}
		}
		if (_texture == null) {
			_texture = new Texture2D(resWidth - extraPixelsWidth, resHeight - extraPixelsHeight, TextureFormat.RGB24, false);
		}
		_texture.ReadPixels(new Rect(extraPixelsWidth/2, extraPixelsHeight/2, resWidth - extraPixelsWidth/2, resHeight - extraPixelsHeight/2), 0, 0);
		cam.targetTexture = null;
		RenderTexture.active = null;
		_texture.Apply();
		string filePath = Path.Combine(Application.temporaryCachePath, "shared img.png");

		File.WriteAllBytes(filePath, _texture.EncodeToPNG());
		NativeShare ns = new NativeShare().AddFile(filePath)
			.SetSubject("Kawaii Kitchen!").SetText(_text);
		if (type == 0) {
			cam.enabled = false;
		}
		if (type == 1) {
			cam.enabled = false;
		}
		// The half-second delay runs after the camera is disabled and before the sheet opens.
		yield return new WaitForSeconds(0.5f);
		ns.Share();

	}

	public static void ShareA(string _text) {
		new NativeShare().SetSubject("").SetText(_text).Share();
	}

	public static string ScreenShotName(int width, int height) {

		// Builds a path under the data folder, named with the width, the height and a timestamp.
		return string.Format("{0}/screenshots/screen_{1}x{2}_{3}.png",
																 Application.dataPath,
																 width, height,
																 DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));

	}

	/// <summary>
	/// The share sheet takes focus away, so regaining focus counts as the end of the share.
	/// </summary>
	void OnApplicationFocus(bool focus) {
		if (focus) {
			ShareFinished();
		}
	}

	public void CallBack(string res) {
		ShareFinished();
	}

	public void ShareFinished() {
		if (callback != null) {
			callback();
			// Cleared after running, so focus and CallBack together still fire it only once.
			callback = null;
		}
	}
}
