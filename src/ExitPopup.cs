/*
 * A quit prompt: back or No plays a sound and destroys the popup, and Yes quits.
 */
using UnityEngine;

public class ExitPopup:UI_Backable {

	void Awake() {
		MelvovexAudio.WEvent ("popup");
		Register (this);
	}

	public override bool DoBack () {
		No ();
		return true;
	}

	public void No() {
		MelvovexAudio.WEvent ("button");
		Destroy(this.gameObject);
	}

	public void Yes() {
		Application.Quit();
	}
}
