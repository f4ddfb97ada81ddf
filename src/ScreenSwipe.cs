using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Pages of the skins panel (SkinsController.menuPages, 8 tiles each): slides content to a page,
/// turns to the next or previous one with a horizontal swipe, and clears the "new" markers of the
/// page last shown.
/// </summary>
public class ScreenSwipe : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler {

	public RectTransform content;

	int page;
	Vector2 dragStartPos;

	public void OnBeginDrag(PointerEventData eventData) {
		dragStartPos = eventData.position;
	}

	public void OnDrag(PointerEventData eventData) {
	}

	/// <summary>
	/// A leftward swipe goes to the next page, a rightward one to the previous; the page left
	/// behind has been seen.
	/// </summary>
	public void OnEndDrag(PointerEventData eventData) {
		Vector2 swipe = eventData.position - dragStartPos;
		int next = Mathf.Clamp(swipe.x < 0 ? page + 1 : page - 1, 0, SkinsController.instance.menuPages.Length - 1);
		if (Mathf.Abs(swipe.x) > Mathf.Abs(swipe.y) && next != page) {
			CleanNewLastPanel();
			GoToScreen(next);
		}
	}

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
