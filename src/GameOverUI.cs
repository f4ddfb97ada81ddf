using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Results panel of a round: clients served and coins, on-fire coins and gems earned, and the
/// round's records. GameControl.ExitGameOver moves on to the clients panel.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class GameOverUI : MonoBehaviour {

	// Share of client time left above which a served client was not angry; clients turn angry
	// when it drops to 40% (Cooking calls LessThan50 there).
	public static float angryClientPercent = 0.4f;

	public RectTransform rectTransform {
		get { return (RectTransform)transform; }
	}

	public Text servedText, coinsText, onFireText, hardCoinsText, totalText;
	// Shown when the round beats the record the main menu shows.
	public GameObject newRecord;

	/// <summary>
	/// _coins holds the order and tip coins; the round's score is that plus the on-fire coins.
	/// </summary>
	public void PreparePanel(List<Cooking.Order> _orders, int _coins, int _onFireCoins, int _hardCoins, int _unlockedIngredients) {
		int served = 0;
		int happy = 0;
		foreach (Cooking.Order order in _orders) {
			if (order.finished) {
				served++;
				if (order.leftClientTime / order.totalClientTime > angryClientPercent) {
					happy++;
				}
			}
		}
		int total = _coins + _onFireCoins;

		servedText.text = string.Empty + served;
		coinsText.text = string.Empty + _coins;
		onFireText.text = string.Empty + _onFireCoins;
		hardCoinsText.text = string.Empty + _hardCoins;
		totalText.text = string.Empty + total;
		newRecord.SetActive(total > GeneralStats.totalRecord.content);

		// record and sub_record keep the best and second best score.
		if (total > GeneralStats.record.content) {
			GeneralStats.sub_record.SetValue(GeneralStats.record.content, false);
			GeneralStats.record.SetValue(total, false);
		} else {
			Best(GeneralStats.sub_record, total);
		}
		Best(GeneralStats.totalRecord, total);
		// The most clients that came in one game, served or not.
		Best(GeneralStats.gameRecord, _orders.Count);
		Best(GeneralStats.servedClientsRecord, served);
		Best(GeneralStats.happyClientsRecord, happy);
		Best(GeneralStats.coinsRecord, _coins);
		Best(GeneralStats.onFireRecord, _onFireCoins);
		Best(GeneralStats.hardCoinsRecord, _hardCoins);

		int chef = GeneralStats.GetChef(GeneralStats.actualScenario.content);
		StaticAnalytics.ProwessClients(chef, _unlockedIngredients, served);
		StaticAnalytics.ProwessScore(chef, _unlockedIngredients, total);
	}

	static void Best(PrefInt _record, int _value) {
		if (_value > _record.content) {
			_record.SetValue(_value, false);
		}
	}
}
