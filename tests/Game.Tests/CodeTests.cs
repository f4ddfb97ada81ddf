/*
 * Tests redeeming promo codes through the code dialog. Each test opens the options panel, opens
 * the dialog, types a code and presses continue. It then checks the stats that were paid, the
 * popups that follow one another and the dialog's message. The first test writes its own data
 * folder with a codes file and a remote config, and deletes it afterwards. The second adds codes
 * at run time through PromoCodeServer.AddCode.
 */
using System.IO;
using System.Linq;
using Belnoren;
using UnityEngine;
using Xunit;

public class CodeTests {

	/// <summary>Types a code into the open dialog and sends it, then waits for the server's answer.</summary>
	static void Redeem(GameRun game, string code) {
		// The code is appended to the command as given, so spaces and case reach the dialog's
		// field unchanged.
		game.Type("type Code.field " + code);
		game.Press(() => Code.instance.Continue());
		// A tenth of a second of engine time lets the server's answer arrive before the caller
		// checks stats or the message.
		Engine.Run(0.1f);
	}

	/// <summary>
	/// Reads the dialog's message label, where both the success text and the failure texts appear.
	/// </summary>
	static string Message() {
		return Code.instance.message.text;
	}

	[Fact]
	public void ACodeWithTwoRewardsPaysBothAndShowsTheirPopupsInTurn() {
		// A new folder named with a GUID on every run keeps runs from sharing saved data.
		string data = Path.Combine(Path.GetTempPath(), "kitchen-test-code-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		// One code, TWO, whose payload is read as key and value pairs: coins 100, then gems 5.
		File.WriteAllText(Path.Combine(data, "promocodes.json"), "{\"TWO\": {\"payload\": \"coins|100|gems|5\", \"expired\": false}}");
		File.WriteAllText(Path.Combine(data, "remoteconfig.json"), "{\"activeCode\": true}");
		try {
			using (GameRun game = new GameRun(data)) {
				game.Press(() => GameControl.instance.OptionsMenu());
				Assert.Contains("Canvas/OptionsPanel/CodeButton/Label: enter a code", game.Texts());
				game.Press(() => OptionsPanel.instance.Code());
				// " two " still matches TWO, so the dialog trims the input and matches it without
				// regard to case.
				Redeem(game, " two ");

				Assert.Equal(100, GeneralStats.coins.content);
				Assert.Equal(5, GeneralStats.hardCoins.content);
				// A code that paid with popups closes the dialog.
				Assert.False(Code.instance.gameObject.activeSelf);
				Assert.Contains("Canvas/PopupCanvas/CoinsPopup/Amount: 100 coins", game.Texts());
				// Closing the first popup shows the second one, and closing the second hides the
				// popup canvas.
				game.Press(() => QuestController.instance.coinsPopup.Close());
				Assert.Contains("Canvas/PopupCanvas/CoinsPopup/Amount: 5 gems", game.Texts());
				game.Press(() => QuestController.instance.coinsPopup.Close());
				Assert.False(GameControl.instance.popupCanvas.activeSelf);
				Assert.Contains("Canvas/MainHUD/Coins/CoinsBox/Coins: 100", game.Texts());
				Assert.Empty(Engine.Errors);
			}
		} finally {
			// This runs in finally, so the folder is removed recursively even when an assertion
			// fails.
			Directory.Delete(data, true);
		}
	}

	[Fact]
	public void PayloadRules() {
		using (GameRun game = new GameRun()) {
			game.Press(() => GameControl.instance.OptionsMenu());
			game.Press(() => OptionsPanel.instance.Code());
			// Pairs are read key then value: chef 5, rest 2, skin 3, exp 1&4 (zone 1 set to level
			// 4), debug 1, gems x, coins 7.
			PromoCodeServer.AddCode("ALL", "chef|5|rest|2|skin|3|exp|1&4|debug|1|gems|x|coins|7|odd");
			Assert.False(GeneralStats.chefs[5].Unlocked());
			Redeem(game, "all");

			Assert.True(GeneralStats.chefs[5].Unlocked());
			Assert.True(GeneralStats.unlockedRestaurants.prefs[2].content);
			Assert.True(GeneralStats.skinsUnlocked.prefs[3].content);
			Assert.Equal(4, GeneralStats.zonesLevel.prefs[1].content);
			Assert.True(DebugMenu.debugEnabledAll.content);
			// gems|x does not parse as a number, so no gems are added, yet a 0 gems popup is still
			// queued.
			Assert.Equal(0, GeneralStats.hardCoins.content);
			Assert.Equal(7, GeneralStats.coins.content);
			Assert.False(Code.instance.gameObject.activeSelf);
			// One popup after another: the chef, the restaurant's first chef, the skin, the
			// unparsed gems (0), the coins; the trailing "odd" is no pair.
			string[] titles = { "New chef!", "New chef!", "New skin!" };
			foreach (string title in titles) {
				Assert.Contains("Canvas/PopupCanvas/NewSkinPopup/Title: " + title, game.Texts());
				game.Press(() => QuestController.instance.skinPopup.Close());
			}
			Assert.Contains("Canvas/PopupCanvas/CoinsPopup/Amount: 0 gems", game.Texts());
			game.Press(() => QuestController.instance.coinsPopup.Close());
			Assert.Contains("Canvas/PopupCanvas/CoinsPopup/Amount: 7 coins", game.Texts());
			game.Press(() => QuestController.instance.coinsPopup.Close());
			Assert.False(GameControl.instance.popupCanvas.activeSelf);

			// warn|0 turns the popups off for the pairs after it: the dialog stays and says so.
			game.Press(() => OptionsPanel.instance.Code());
			PromoCodeServer.AddCode("QUIET", "warn|0|coins|10");
			Redeem(game, "QUIET");
			// 7 coins from ALL plus 10 from QUIET gives 17.
			Assert.Equal(17, GeneralStats.coins.content);
			Assert.False(GameControl.instance.popupCanvas.activeSelf);
			Assert.Equal("Code redeemed!", Message());

			// The failures: used here already, expired, unknown, and an empty field (sent as is).
			PromoCodeServer.AddCode("OLD", "coins|1", true);
			// Each entry pairs the typed code with the message expected. quiet matches QUIET,
			// which was redeemed just above.
			string[][] failures = {
				new[] { "quiet", "This code was already used on this device" },
				new[] { "old", "This code is no longer available" },
				new[] { "nope", "This code is not valid" },
				new[] { "", "This code is not valid" },
			};
			foreach (string[] failure in failures) {
				Redeem(game, failure[0]);
				Assert.Equal(failure[1], Message());
				Assert.Equal(Code.instance.failureColor, Code.instance.message.color);
			}
			// None of the failures paid anything, so the total is still 17.
			Assert.Equal(17, GeneralStats.coins.content);
			Assert.Empty(Engine.Errors);
		}
	}
}
