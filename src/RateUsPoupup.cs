using UnityEngine;

/// <summary>
/// Asks the player to rate the game. Rating opens the store page; the rating skin (42) is granted by
/// GameControl.CheckUnlocks when the player comes back, which then calls Callback. An automatic
/// ask is shown only once, and a player who went to rate is not asked again.
/// </summary>
public class RateUsPoupup : MonoBehaviour {

	// Two designs of the ask, picked as NewSkinPopupController picks rateUsPopupPanel; server
	// states 2 and 3 force the first or the second.
	public GameObject[] panels;

	string source;

	public void Prepare(bool _auto, string _source) {
		source = _source;
		int p = GeneralStats.rateUsPopupState.content == 2 ? 0 : GeneralStats.rateUsPopupState.content == 3 ? 1 : Mathf.Max(0, GeneralStats.rateUsPopupPanel.content);
		for (int i = 0; i < panels.Length; i++) {
			panels[i].SetActive(i == p);
		}
		gameObject.SetActive(true);
		if (_auto) {
			GeneralStats.rateUsShowed.SetValue(true, false);
		}
		StaticAnalytics.Rate("Ask", source, GeneralStats.TotalOrders());
	}

	public void Rate() {
		MelvovexAudio.WEvent("button");
		StaticAnalytics.Rate("Store", source, GeneralStats.TotalOrders());
		GeneralStats.showRateUs.SetValue(false, false);
		OptionsPanel.ExternalWebPlayerInteraction("rate");
	}

	public void Close() {
		MelvovexAudio.WEvent("button");
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The rating was made while this was open: it closes and the rating skin is put on.
	/// </summary>
	public void Callback() {
		Close();
		SkinsController.instance.popup.RRSSCallback(42);
	}
}
