/*
 * Runs a pause overlay that freezes game time, swaps between a pause menu and a shake menu, and
 * pauses the first instance of one sound until the overlay closes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Pause : MonoBehaviour {

	public GameObject pauseMenu;
	public GameObject shakeMenu;
	public GameObject[] colorHelpObjects;

	public void PauseButton(){
		gameObject.SetActive(true);
		Time.timeScale = 0f;
		shakeMenu.SetActive(false);
		pauseMenu.SetActive(true);

        #region Paused Sound Control
        // Finds the audio entry whose template is sound 1; if several match, the last one found is
        // kept.
        MelvovexAudioSound s = MelvovexAudio.instance.data.sounds[1];
        for (int i = 0; i < MelvovexAudio.instance.sounds.Count; i++) {
            if (MelvovexAudio.instance.sounds[i].template == s) {
                entry = MelvovexAudio.instance.sounds[i];
            }
        }

        if (entry.instances.Count > 0) {
            entry.instances[0].Pause();
        }
        #endregion
    }

    /// <summary>
    /// PauseButton sets this and Back reads it when closing, so PauseButton must run before Back.
    /// </summary>
    MelvovexAudio.MelvovexAudioSoundEntry entry;

	public void ShakeButton(){
		MelvovexAudio.WEvent("button", 0, 1, 1);
		shakeMenu.SetActive(true);
		pauseMenu.SetActive(false);
		foreach(GameObject go in colorHelpObjects){
			go.SetActive(Options.colorHelp.content);
		}
	}
	public void Back() {
        // Back leaves the shake menu first; only from the pause menu does it restore time and hide
        // the overlay.
        if (shakeMenu.activeSelf) {
            MelvovexAudio.WEvent("button", 0, 1, 1);
            shakeMenu.SetActive(false);
            pauseMenu.SetActive(true);
        } else {
            MelvovexAudio.WEvent("button", 0, 1, 1);
            Time.timeScale = 1f;
            gameObject.SetActive(false);
            if(entry.instances.Count > 0) {
                entry.instances[0].UnPause();
            }
        }
	}
	public void Quit() {
		gameObject.SetActive(false);
		Cooking.instance.Leave();
	}

}
