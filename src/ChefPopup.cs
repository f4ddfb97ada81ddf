/*
 * Shows a popup with a fresh copy of one character prefab, set to not locked and on the popup
 * sorting layer and smiling. It also shows that chef's progress as text and as a fill bar. Closing
 * it hides both the popup and the shared popup canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChefPopup : UI_Backable {
	public GameObject popup;
	public GameObject chefTransform;
	public Text progress;
	public Image clientBar;
	private ChefController chef;

	public void PrepareForSkin(int index){
		// Register is called only when the popup goes from hidden to shown.
		if (!popup.activeSelf){
			popup.SetActive (true);
			Register (this);
		}
		if (!GameControl.instance.popupCanvas.activeSelf)
			GameControl.instance.popupCanvas.SetActive (true);
		// Any earlier preview is destroyed, so only one instance exists.
		if (chef != null) {
			Destroy (chef.gameObject);
			chef = null;
		}
		chef = Instantiate (GameControl.instance.characterPrefabs [index]).GetComponent <ChefController>();
		chef.ActivateFire (false);
		chef.SetLocked (false);
		chef.SetLayer ("PopupSpriteRenderers");
		chef.gameObject.transform.SetParent (chefTransform.transform);
		chef.transform.localPosition = Vector3.zero;
		chef.transform.localScale = Vector3.one;
		chef.HappyFace ();
		progress.text = GeneralStats.chefs [index].Progress () + "/" + GeneralStats.chefs [index].MaxProgress ();
		// With a progress of 3 and a maximum of 10, the bar fills to 0.3 and the text reads
		// "3/10".
		clientBar.fillAmount = (float)GeneralStats.chefs [index].Progress () / (float)GeneralStats.chefs [index].MaxProgress ();
	}

	public override bool DoBack () {
		Close ();
		return true;
	}

	public void Close(){
		MelvovexAudio.WEvent ("button");
		if (popup.activeSelf) {
			popup.SetActive (false);
		}
		GameControl.instance.popupCanvas.SetActive (false);
	}
}
