/*
 * One slot in the chef selection list. Each slot stores itself in the static instances array at
 * its own index, and RefreshAll redraws every slot for a scenario. Refresh rebuilds the preview
 * character only when the scenario differs from lastScenarioLoaded. It then shows the slot as
 * selected, as selectable, or as locked. Click equips an unlocked chef or opens the popup for a
 * locked one, then refreshes all slots.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChefsUI : MonoBehaviour {

	public static ChefsUI[] instances;

	public int index;
	public Text tname;
	public Text qty;
	public Transform characterParent;
	public Image background;
	public Sprite normalBackground;
	public Sprite lockedBackground;
	public Sprite selectedBackground;
	public SpriteRenderer lockIcon;
	public Image heartIcon;
	public Image selectedIcon;
	public GameObject selectButton;
	public Image notified;

	GameObject chef;
	int lastScenarioLoaded = -1;

	void Awake(){
		if (instances == null) {
			// The array has chefsPerRestaurant entries, so index must be in that range.
			instances = new ChefsUI[GeneralStats.chefsPerRestaurant];
		}
		instances [index] = this;
	}

	public static void RefreshAll(int _scenario){
		foreach (ChefsUI item in instances) {
			item.Refresh (_scenario);
		}
	}

	public void Click(){
		if (!MainMenuController.instance.ReadyBottomPanel ()) return;
		MelvovexAudio.WEvent ("button");

		// The chef id is the scenario times chefsPerRestaurant plus the slot index. With 4 per
		// restaurant, scenario 2 and slot 1 give 9.
		int chefId = GeneralStats.actualScenario.content * GeneralStats.chefsPerRestaurant + index;
		if (GeneralStats.chefs[chefId].Unlocked()) {
			GeneralStats.chefs[chefId].SetNew (false);
			// Stores this slot index as the equipped choice for the chef currently selected in the
			// main menu, and clears the new flag first.
			GeneralStats.chefsEquipped.prefs [MainMenuController.instance.ActualSelectedChef ().index].SetValue (index);
			MainMenuController.instance.ChangedChef (MainMenuController.instance.ActualSelectedChef ().index);
		}
		else {
			GameControl.instance.chefPopup.PrepareForSkin (chefId);
		}

		RefreshAll (GeneralStats.actualScenario.content);
	}

	public void Refresh(int _scenario){
		int chefId = _scenario * GeneralStats.chefsPerRestaurant + index;
		if (_scenario != lastScenarioLoaded) {
			if (chef != null) {
				Destroy (chef);
			}
			tname.text = GeneralStats.chefs [chefId].Name ();
			qty.text = GeneralStats.chefs [chefId].Progress () + "/" + GeneralStats.chefs [chefId].MaxProgress ();
			chef = Instantiate (GameControl.instance.characterPrefabs [chefId]);
			chef.transform.parent = characterParent;
			chef.transform.localScale = Vector3.one;
			chef.transform.localPosition = Vector3.zero;
			ChefController cc = chef.GetComponent <ChefController>();
			cc.SetLayerSoft ("InGameInterfaceSpriteRenderers");
			cc.ResetExpression ();
			cc.SetLocked (false);
		}
		Chef chefData = GeneralStats.chefs [chefId];
		if (chefData.Unlocked ()) {
			// The slot counts as selected when the equipped entry for GameControl's chef equals
			// this slot index.
			if (GeneralStats.chefsEquipped.prefs [GameControl.instance.chef.index].content == index) {
				background.sprite = selectedBackground;
				lockIcon.enabled = false;
				qty.enabled = false;
				heartIcon.enabled = false;
				if (selectButton.activeSelf) {
					selectButton.SetActive (false);
				}
				selectedIcon.enabled = true;
				notified.enabled = false;
			} else {
				background.sprite = normalBackground;
				lockIcon.enabled = false;
				qty.enabled = false;
				heartIcon.enabled = false;
				if (!selectButton.activeSelf) {
					selectButton.SetActive (true);
				}
				selectedIcon.enabled = false;
				// The new badge appears only on unlocked chefs that are not selected.
				notified.enabled = chefData.NewChef ();
			}
		} else {
			background.sprite = lockedBackground;
			lockIcon.enabled = true;
			qty.enabled = true;
			heartIcon.enabled = true;
			if (selectButton.activeSelf) {
				selectButton.SetActive (false);
			}
			selectedIcon.enabled = false;
			notified.enabled = false;
		}
	}

}
