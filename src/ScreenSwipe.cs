using UnityEngine;

/// <summary>
/// Pages of the skins panel (SkinsController.menuPages, 8 tiles each): slides content to a page
/// and clears the "new" markers of the page last shown.
/// </summary>
public class ScreenSwipe : MonoBehaviour {

	public RectTransform content;

	int page;

	public void GoToScreen(int _page) {
		SkinMenuPage[] pages = SkinsController.instance.menuPages;
		page = Mathf.Clamp(_page, 0, pages.Length - 1);
		iTween.Stop(gameObject);
		iTween.ValueTo(gameObject, iTween.Hash("from", content.localPosition.x, "to", -pages[page].transform.localPosition.x, "easeType", iTween.EaseType.easeOutExpo, "time", 0.3f, "onupdate", (System.Action<float>)((x) => {
			content.localPosition = new Vector2(x, content.localPosition.y);
		})));
	}

	/// <summary>
	/// The skins on the page last shown have been seen, so they lose their "new" marker.
	/// </summary>
	public void CleanNewLastPanel() {
		foreach (SkinPanel panel in SkinsController.instance.menuPages[page].panels) {
			if (panel.gameObject.activeSelf && panel.skinID >= 0 && GeneralStats.newSkinsUnlocked.prefs[panel.skinID].content) {
				GeneralStats.newSkinsUnlocked.prefs[panel.skinID].SetValue(false, false);
			}
		}
		SkinsController.instance.RefreshPanelsNewState();
		GameControl.instance.RefreshNotified();
	}
}
