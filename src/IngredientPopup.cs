/*
 * Shows a celebration popup for a new ingredient, extra or shake combination. Each Prepare method
 * opens the popup and the shared popup canvas, sets the sprites and builds a localized name with
 * its first letter capitalized, then plays confetti and a sound. Close hides both and notifies the
 * game-over controller, and DoBack routes the back action to Close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IngredientPopup : UI_Backable {

	public GameObject popup;

	public SpriteRenderer extraSpriteRenderer;
	public SpriteRenderer ingredientSpriteRenderer;

	public Shake shake;

	public Text ingredientName;

	public void PreparePopupForIngredient(int ingredient, int zone) {
		// Registers for back handling only when opening, so preparing again while the popup is
		// open does not register it twice.
		if (!popup.activeSelf) {
			popup.SetActive(true);
			Register(this);
		}
		if(!GameControl.instance.popupCanvas.activeSelf) {
			GameControl.instance.popupCanvas.SetActive(true);
		}

		// The sprite is taken from the zone scenario's ingredient prefab at the same index.
		ingredientSpriteRenderer.sprite = GameControl.instance.scenarios[zone].GetComponent<ScenarioContoller>().burguerIngredientPrefabs[ingredient].GetComponent<Ingredient>().spriteRenderer.sprite;
		extraSpriteRenderer.sprite = null;

		shake.Reset();

		string index = string.Empty;
		// Maps ingredient indices to quest objectives to get the localization key; indices without
		// a case keep the empty key.
		switch (ingredient) {
			case 2:
				index = QuestController.GetLocalizationIndex(QuestController.Objective.Egg);
				
				break;
			case 5:
				index = QuestController.GetLocalizationIndex(QuestController.Objective.Beacon);
				break;
			case 8:
				index = QuestController.GetLocalizationIndex(QuestController.Objective.Onion);
				break;
			case 7:
				
				break;
			case 6:
				index = QuestController.GetLocalizationIndex(QuestController.Objective.Tomato);
				break;
			case 4:
				index = QuestController.GetLocalizationIndex(QuestController.Objective.Letuce);
				break;
			case 3:
				
				break;
		}
		ingredientName.text = Localization.GetText(index, zone, false) + "!";
		ingredientName.text = FirstLetterToUpperCaseOrConvertNullToEmptyString(ingredientName.text);
		ConfetiController.instance.Play();
		MelvovexAudio.WEvent("wee", 0f, 1f, 1f);


	}

	public void PreparePopupForExtra(int extra, int zone) {
		if (!popup.activeSelf) {
			popup.SetActive(true);
			Register(this);
		}
		if (!GameControl.instance.popupCanvas.activeSelf) {
			GameControl.instance.popupCanvas.SetActive(true);
		}

		ingredientSpriteRenderer.sprite = null;
		// A negative zone falls back to the extras of the current scenario.
		if (zone >= 0)
			extraSpriteRenderer.sprite = GameControl.instance.scenarios[zone].GetComponent<ScenarioContoller>().extraSprites[extra];
		else
			extraSpriteRenderer.sprite = GameControl.instance.actualScenario.extraSprites[extra];

		shake.Reset();
		string index = string.Empty;
		switch (extra) {
			case 1:
				
				break;
			case 0:
				index = QuestController.GetLocalizationIndex(QuestController.Objective.NuggetsExtra);
				break;
			case 2:
				index = QuestController.GetLocalizationIndex(QuestController.Objective.MuffinExtra);
				break;
		}
		ingredientName.text = Localization.GetText(index, zone, false) + "!";
		ingredientName.text = FirstLetterToUpperCaseOrConvertNullToEmptyString(ingredientName.text);
		ConfetiController.instance.Play();
		MelvovexAudio.WEvent("wee", 0f, 1f, 1f);
	}

	public void PreparePopupForShake(List<int> colors, bool sirup, bool cream, int extraInfo) {
		if (!popup.activeSelf) {
			popup.SetActive(true);
			Register(this);
		}
		if (!GameControl.instance.popupCanvas.activeSelf) {
			GameControl.instance.popupCanvas.SetActive(true);
		}

		ingredientSpriteRenderer.sprite = null;
		extraSpriteRenderer.sprite = null;

		shake.Reset();

		// Unused slots stay -1; colors may hold at most four entries, or the copy throws.
		int[] colorsArray = new int[] { -1, -1, -1, -1 };
		for (int i = 0; i < colors.Count; i++) {
			colorsArray[i] = colors[i];
		}
		shake.DoColor(colorsArray[0], colorsArray[1], colorsArray[2], colorsArray[3]);

		if (sirup) {
			shake.DoSirup(0);
		}
		if (cream) {
			shake.DoTopping(0);
		}


		// Syrup text wins over cream text, and cream text wins over the flavour text.
		if (sirup) {
			ingredientName.text = Localization.GetText("shake_extras", 1, false) + "!";
		} else if (cream) {
			ingredientName.text = Localization.GetText("shake_extras", 0, false) + "!";
		} else {
			// The template's {0} is replaced with the flavour name at index extraInfo.
			ingredientName.text = Localization.GetText("ingredient_popup", 0, false).Replace("{0}", Localization.GetText("shake_flavors", extraInfo, false)) + "!";
		}
		ingredientName.text = FirstLetterToUpperCaseOrConvertNullToEmptyString(ingredientName.text);
		ConfetiController.instance.Play();
		MelvovexAudio.WEvent("wee", 0f, 1f, 1f);
	}

	/// <summary>
	/// For example, "egg!" becomes "Egg!"; null or empty input returns an empty string.
	/// </summary>
	public string FirstLetterToUpperCaseOrConvertNullToEmptyString(string s) {
		if (string.IsNullOrEmpty(s))
			return string.Empty;

		char[] a = s.ToCharArray();
		a[0] = char.ToUpper(a[0]);
		return new string(a);
	}

	public void Close() {
		MelvovexAudio.WEvent("button", 0f, 1f, 1f);
		if (popup.activeSelf) {
			popup.SetActive(false);
		}
		// The canvas is hidden even when the popup was already closed.
		GameControl.instance.popupCanvas.SetActive(false);
		ClienchefsGameOverController.instance.ClosedPopup();
	}

	public override bool DoBack() {
		Close();
		return true;
	}
}
