using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Firebase.RemoteConfig;
using UnityEngine;
using Xunit;

public class RoundTests {

	static readonly string[] Colours = { "red", "blue", "yellow", "milk" }, Extras = { "nuggets", "fries", "muffin" };

	/// <summary>
	/// The player's commands for the order that show prints, in an order the round takes them: the
	/// burger bottom up and the extra, then the syrup, the shake's colours and its topping.
	/// </summary>
	static List<string> Taps(GameRun game) {
		var taps = new List<string>();
		var shake = new List<string>();
		string syrup = null, topping = null;
		foreach (string line in game.Texts().Where(t => t.StartsWith("Cooking/Game/Order/"))) {
			string art = line.Substring(line.IndexOf(": ") + 2);
			Match layer = Regex.Match(line, @"Ingredient (\d)\(Clone\)");
			if (layer.Success) {
				taps.Add("press Cooking.ChooseIngredient " + layer.Groups[1].Value);
			} else if (Extras.Contains(art)) {
				taps.Add("press Cooking.Extra " + Array.IndexOf(Extras, art));
			} else if (art == "syrup") {
				syrup = "press Cooking.Sirope 0";
			} else if (art == "cream") {
				topping = "press Cooking.Topping 0";
			} else {
				shake.AddRange(art.Replace(" shake", "").Split('+').Select(c => "press Cooking.Color " + Array.IndexOf(Colours, c)));
			}
		}
		if (syrup != null) taps.Add(syrup);
		taps.AddRange(shake);
		if (topping != null) taps.Add(topping);
		return taps;
	}

	/// <summary>Taps the order shown, then waits for the next client.</summary>
	static void Serve(GameRun game) {
		Taps(game).ForEach(game.Type);
		Engine.Run(1f);
	}

	static string Text(GameRun game, string path) {
		return game.Texts().FirstOrDefault(t => t.StartsWith(path + ": "))?.Substring(path.Length + 2);
	}

	/// <summary>
	/// A player who has served the tutorial's four lessons, in the menu; the server may set the
	/// round's tunables.
	/// </summary>
	static GameRun Veteran(params (string key, object value)[] config) {
		GameRun game = new GameRun(toMenu: false);
		FirebaseRemoteConfig.SetValues(config.ToDictionary(c => c.key, c => c.value));
		game.UntilInput();
		GeneralStats.ordersCompleted.SetValue(4);
		GeneralStats.firstGameDone.SetValue(true);
		return game;
	}

	static float Clock {
		get { return Cooking.instance.timeBar.fillAmount * 60f; }
	}

	[Fact]
	public void ARoundFromTheMenuPaysCoinsAndXpIntoTheMenuAndTheSavedPrefs() {
		using (GameRun game = Veteran()) {
			// Chef 1 was unlocked by a code before the round; chef 2 is one client short of it.
			GeneralStats.chefs[1].Unlock();
			GeneralStats.chefs[2].SetProgress(299);
			game.Type("press GameControl.PlayButton");
			Engine.Run(1f);
			Assert.Equal("59", Text(game, "Canvas/IngameHUD/Time"));
			game.Type("press Cooking.ChooseIngredient 1");
			for (int i = 0; i < 12; i++) {
				Serve(game);
			}
			Assert.Equal("12", Text(game, "Canvas/IngameHUD/Clients"));
			int pool = int.Parse(Text(game, "Canvas/IngameHUD/Coins/Coins"));
			Engine.Run(90f);
			Assert.Equal("12", Text(game, "Canvas/GameOver/servedText"));
			Assert.Equal(pool + "", Text(game, "Canvas/GameOver/totalText"));

			// The results: hearts to the level bar, the level's reward, the chef this round unlocked.
			game.Type("press GameControl.ExitGameOver");
			Engine.Run(5f);
			// A heart for each client served, by chefs 1 to 3 (chef 0 cooks).
			int[] hearts = Enumerable.Range(0, 3).Select(i => int.Parse(Text(game, "Canvas/ClientsPanel/Client" + i + "/Hearts"))).ToArray();
			Assert.Equal(12, hearts.Sum());
			Assert.DoesNotContain(0, hearts);
			Assert.Equal("Tomato (restaurant 1)!", Text(game, "Canvas/PopupCanvas/IngredientPopup/Name"));
			game.Type("press IngredientPopup.Close");
			Engine.Run(5f);
			Assert.Equal("Level 2", Text(game, "Canvas/ClientsPanel/Level"));
			Assert.Equal("Chef 2(Clone)", QuestController.instance.skinPopup.chefTransform.GetChild(0).name);
			game.Type("press NewSkinPopupController.Close");
			Assert.False(QuestController.instance.skinPopup.gameObject.activeSelf);
			Assert.True(ClienchefsGameOverController.instance.continueButton.activeSelf);
			game.Type("press ClienchefsGameOverController.Back");
			Engine.Run(1f);
			Assert.Equal(new[] { "interstitial" }, IronSource.Shown);

			Assert.Equal(pool + "", Text(game, "Canvas/MainHUD/Coins/CoinsBox/Coins"));
			Assert.Equal("2", Text(game, "Canvas/MainHUD/Level/Number"));
			string prefs = game.SavedPrefs();
			Assert.Contains("\"coins\":" + pool + ",", prefs);
			Assert.Contains("\"zonesActualXP/0\":2,", prefs);
			// The round's record: 13 clients came, 12 were served, none of them angry.
			string[] record = Tabulizer.records.Last().content.Split('\t');
			Assert.Equal(new[] { "13", "12" }, record.Skip(1).Take(2));
			Assert.Equal("0", record[11]);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void TheFirstGameIsTheTutorialItsResultsDoubleByAnAdAndNoInterstitialFollows() {
		using (GameRun game = new GameRun()) {
			game.Type("press GameControl.PlayButton");
			Engine.Run(1f);
			Assert.Equal("10", Text(game, "Canvas/IngameHUD/Time"));
			List<string> lesson = Taps(game);
			Assert.Equal(new[] { "press Cooking.ChooseIngredient 0", "press Cooking.ChooseIngredient 7", "press Cooking.ChooseIngredient 1" }, lesson);
			Assert.True(Cooking.instance.tutorialVeil.activeSelf);
			// Off-lesson taps are ignored, the clock stands still and pause is refused.
			game.Type(lesson[0]);
			game.Type("press Cooking.ChooseIngredient 3");
			game.Type("press Cooking.Pause");
			Engine.Run(5f);
			Assert.Equal(1, Cooking.instance.burguerContainer.childCount);
			Assert.Equal("10", Text(game, "Canvas/IngameHUD/Time"));
			Assert.False(Cooking.instance.pause.gameObject.activeSelf);
			lesson.Skip(1).ToList().ForEach(game.Type);
			Engine.Run(1f);
			Assert.Equal(new[] { "press Cooking.Extra 1" }, Taps(game));
			for (int i = 0; i < 3; i++) {
				Serve(game);
			}
			Assert.False(Cooking.instance.tutorialVeil.activeSelf);
			Engine.Run(60f);
			Assert.Equal("4", Text(game, "Canvas/GameOver/servedText"));

			game.Type("press GameControl.ExitGameOver");
			Engine.Run(5f);
			Assert.Equal(4, GeneralStats.zonesActualXP.prefs[0].content);
			game.Type("press ClienchefsGameOverController.Video");
			Engine.Run(5f);
			Assert.Equal(8, GeneralStats.zonesActualXP.prefs[0].content);
			Assert.False(ClienchefsGameOverController.instance.videoButton.activeSelf);
			game.Type("press ClienchefsGameOverController.Back");
			Engine.Run(1f);
			Assert.Equal(new[] { "rewardedvideo" }, IronSource.Shown);
			Assert.True(GeneralStats.firstGameDone.content);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void RightTapsOfEachKindBuildTheOrderAndWrongOnesAreMisses() {
		// Milk, cream and syrup are unlocked; a miss costs 5 seconds.
		using (GameRun game = Veteran(("server_penalizationSeconds_p", 5))) {
			foreach (int shake in new[] { 0, 12, 13 }) {
				GeneralStats.unlockedShakeState.prefs[shake].SetValue(1);
			}
			game.Type("press GameControl.PlayButton");
			Engine.Run(1f);
			Cooking cooking = Cooking.instance;
			var kinds = new HashSet<string>();
			for (int order = 0; order < 30 && kinds.Count < 5; order++) {
				List<string> taps = Taps(game);
				// At an order's start these miss: a top bun first, an extra or colour it does not
				// ask for, a topping before the colours, syrup it does not ask for.
				var wrong = new List<string> { "ChooseIngredient 1", "Topping 0",
					"Extra " + Enumerable.Range(0, 3).First(i => !taps.Contains("press Cooking.Extra " + i)),
					"Color " + Enumerable.Range(0, 4).First(i => !taps.Contains("press Cooking.Color " + i)) };
				if (!taps.Contains("press Cooking.Sirope 0")) {
					wrong.Add("Sirope 0");
				}
				foreach (string tap in order == 0 ? wrong : new List<string>()) {
					float clock = Clock;
					game.Type("press Cooking." + tap);
					Assert.InRange(clock - Clock, 5f, 5.1f);
					Assert.False(cooking.comboDisplaySpriteRendererBase.gameObject.activeSelf);
				}
				foreach (string tap in taps) {
					game.Type(tap);
					Assert.True(cooking.comboDisplaySpriteRendererBase.gameObject.activeSelf);
					kinds.Add(tap.Split(' ')[1]);
				}
				Assert.Equal(taps.Count(t => t.Contains("ChooseIngredient")), cooking.burguerContainer.childCount);
				Assert.Equal(taps.Any(t => t.Contains("Extra")), cooking.extraCheck.activeSelf);
				Assert.Equal(taps.Any(t => t.Contains("Color")), cooking.batidoCheck.activeSelf);
				Engine.Run(1f);
				Assert.Equal(order + 1 + "", Text(game, "Canvas/IngameHUD/Clients"));
			}
			Assert.Equal(5, kinds.Count);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void AServedOrderPaysIntoThePoolsPauseStopsTheClockAndQuittingLosesThePools() {
		// A client served with more than 75% of its patience left tips as much again.
		using (GameRun game = Veteran(("server_multiplier75_p", 2))) {
			game.Type("press GameControl.PlayButton");
			Engine.Run(1f);
			int ingredients = Taps(game).Count;
			Serve(game);
			// With nothing unlocked an order pays a coin an ingredient.
			Assert.Equal(2 * ingredients + "", Text(game, "Canvas/IngameHUD/Coins/Coins"));

			game.Type("press Cooking.Pause");
			string time = Text(game, "Canvas/IngameHUD/Time");
			Engine.Run(5f);
			Assert.Equal(time, Text(game, "Canvas/IngameHUD/Time"));
			game.Type("press Pause.ShakeButton");
			Assert.True(Cooking.instance.pause.shakeMenu.activeSelf);
			game.Type("press Pause.Back");
			Assert.True(Cooking.instance.pause.pauseMenu.activeSelf);
			game.Type("press Pause.Back");
			Engine.Run(2f);
			Assert.Equal(int.Parse(time) - 2 + "", Text(game, "Canvas/IngameHUD/Time"));

			// Quitting while the next client's tray slides in leaves the tray out.
			Serve(game);
			game.Type("press Cooking.Pause");
			game.Type("press Pause.Quit");
			Engine.Run(1f);
			Assert.Equal(10f, GameControl.instance.actualScenario.bandeja.transform.localPosition.x);
			Assert.False(Cooking.instance.game.activeSelf);
			Assert.Equal("0", Text(game, "Canvas/MainHUD/Coins/CoinsBox/Coins"));
			Assert.Equal(0, GeneralStats.coins.content);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void AClientOutOfPatienceTurnsAngryWaitsTillClosingAndThenLeaves() {
		using (GameRun game = Veteran()) {
			game.Type("press GameControl.PlayButton");
			Engine.Run(1f);
			ClientController client = GameControl.instance.actualScenario.clients.Single(c => c.transform.localPosition.x > -1f);
			var moods = new List<ClientController.ClientState>();
			for (int i = 0; i < 55; i++) {
				Engine.Run(1f);
				if (!moods.Contains(client.state)) {
					moods.Add(client.state);
				}
			}
			Assert.Equal(new[] { ClientController.ClientState.Normal, ClientController.ClientState.Angry, ClientController.ClientState.VeryAngry }, moods);
			Assert.Equal(UnityEngine.Color.red, Cooking.instance.clientTimeBar.color);
			Assert.NotEmpty(Taps(game));
			Engine.Run(10f);
			Assert.Equal(-4f, client.transform.localPosition.x, 2);
			Assert.Equal("0", Text(game, "Canvas/GameOver/servedText"));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void AShakeTakesItsToppingAndItsSyrupOnceAtMost() {
		using (GameRun game = Veteran()) {
			foreach (int shake in new[] { 12, 13 }) {
				GeneralStats.unlockedShakeState.prefs[shake].SetValue(1);
			}
			game.Type("press GameControl.PlayButton");
			for (int i = 0; i < 30; i++) {
				Serve(game);
			}
			// The log tells each order's client time, part by part.
			string[] orders = GameControl.instance.log.Split("###################################");
			Assert.True(orders.Length > 30);
			Assert.All(orders, o => Assert.InRange(Regex.Matches(o, "secondsTopping").Count, 0, 2));
		}
	}
}
