/*
 * Starts the game end to end and checks what the player sees. The first test drives the frames
 * itself (toMenu: false) so it can catch the loading percentage before input comes on, then reads
 * the menu's HUD. The second buys a store pack, then starts a second run on the first run's data
 * folder and expects the same coin count on its HUD.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests {

	[Fact]
	public void StartsThroughTheLoaderAndTheCurtainIntoTheMainMenu() {
		using (GameRun game = new GameRun(toMenu: false)) {
			bool loading = false;
			// At most 600 frames, stopping once the event system is on; `loading` records whether
			// any of those frames showed the percentage text.
			for (int i = 0; i < 600 && !GameRun.InputOn; i++) {
				Engine.Frame();
				loading |= game.Texts().Any(t => t.StartsWith("Loading/Text: Loading... ") && t.EndsWith("%"));
			}
			Assert.True(loading);
			Assert.True(GameRun.InputOn);
			Assert.True(Curtain.finished);
			Assert.Empty(Engine.Errors);
			var texts = game.Texts();
			Assert.Contains("Canvas/MainHUD/Coins/CoinsBox/Coins: 0", texts);
			Assert.Contains("Canvas/MainHUD/Coins/GemsBox/Gems: 0", texts);
			Assert.Contains("Canvas/MainHUD/Level/Number: 1", texts);
			Assert.Contains("Canvas/MainHUD/Play/Label: play", texts);
			// No consent text came, so nobody is asked.
			Assert.DoesNotContain(texts, t => t.StartsWith("Consent(Clone)"));
			Assert.Equal(0, GameControl.instance.actualScenario.index);
		}
	}

	[Fact]
	public void SecondStartWithTheSameDataKeepsTheProgress() {
		using (GameRun first = new GameRun()) {
			first.Press(() => GameControl.instance.Store());
			first.Press(() => StoreController.instance.PackB());
			int coins = GeneralStats.coins.content;
			Assert.True(coins > 0);
			using (GameRun second = new GameRun(first.Data)) {
				Assert.Contains("Canvas/MainHUD/Coins/CoinsBox/Coins: " + coins, second.Texts());
				Assert.Empty(Engine.Errors);
			}
		}
	}
}
