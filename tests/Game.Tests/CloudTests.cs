using System;
using System.Collections.Generic;
using System.IO;
using Belnoren;
using Firebase.Database;
using UnityEngine;
using Xunit;

public class CloudTests {

	static string Cloud(string data) {
		return File.ReadAllText(Path.Combine(data, "firebase.json"));
	}

	[Fact]
	public void ProgressGoesUpFromOneDeviceIsMergedIntoAFreshOneAndIsErased() {
		string second = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "kitchen-test-" + Guid.NewGuid().ToString("N"))).FullName;
		try {
			int coins;
			using (GameRun first = new GameRun(toMenu: false)) {
				// The cross-promotion server knows this Play Games player.
				for (int i = 0; i < 600 && GCenter.id == ""; i++) Engine.Frame();
				Engine.Serve(string.Format(Octahedron.sailorCheck, GCenter.id), "1");
				first.UntilInput();
				first.Press(() => GameControl.instance.Store());
				first.Press(() => StoreController.instance.PackB());
				first.PlayFirstRound();
				coins = GeneralStats.coins.content;
				Assert.Contains("\"coins\": " + coins, Cloud(first.Data));
				Assert.True(GeneralStats.skinsUnlocked.prefs[40].content);
				Assert.Empty(Engine.Errors);
				// The same device (its id and Play Games player) after a fresh install.
				foreach (string file in new[] { "firebase.json", "android_id", "playgames_user.txt" }) {
					File.Copy(Path.Combine(first.Data, file), Path.Combine(second, file));
				}
			}
			using (GameRun fresh = new GameRun(second)) {
				Assert.NotNull(Octahedron.delayedResult);
				fresh.PlayFirstRound();
				Assert.Null(Octahedron.delayedResult);
				Assert.Equal(coins, GeneralStats.coins.content);
				Assert.Contains("Canvas/MainHUD/Coins/CoinsBox/Coins: " + coins, fresh.Texts());

				// The debug menu's DATA section, as a "debug|1" code enables it.
				Engine.Do(() => DebugMenu.debugEnabledAll.SetValue(true));
				for (int i = 0; i < 10; i++) {
					fresh.Press(() => Options.instance.ClickVersion());
				}
				fresh.Type("tap +");
				foreach (string label in new[] { "ERASE CLOUD", "ERASE CLOUD? 3", "ERASE CLOUD? 2", "ERASE CLOUD? 1" }) {
					fresh.Type("tap " + label);
				}
				Engine.Run(0.5f);
				Assert.DoesNotContain("\"coins\"", Cloud(second));
				Assert.Empty(Engine.Errors);
			}
		} finally {
			Directory.Delete(second, true);
		}
	}

	[Fact]
	public void TheCloudWinsOrNotByMergeTypeAfterTheRoundAndShortIdsAreNotUsed() {
		using (GameRun game = new GameRun()) {
			game.PlayFirstRound();
			int coins = GeneralStats.coins.content;
			game.Press(() => GameControl.instance.PlayButton());
			// Another device saved more coins and the music off, as version 40.
			string save = "/users/" + Octahedron.id.content + "/" + Octahedron.game + "/";
			FirebaseDatabase.DefaultInstance.RootReference.UpdateChildrenAsync(new Dictionary<string, object> {
				{ save + "coins", coins + 500 }, { save + "options_music", false }, { save + "saveCountServer", 40 } });
			// A check without a callback meanwhile (as on connecting) leaves the first one's to be told.
			bool told = false;
			game.Press(() => Octahedron.Check(true, success => told = success));
			game.Press(() => Octahedron.Check());
			Engine.Run(0.5f);
			Assert.NotNull(Octahedron.delayedResult);
			Assert.True(told);
			Assert.Equal(coins, GeneralStats.coins.content);
			game.Press(() => Cooking.instance.Leave());
			Engine.Run(0.5f);
			Assert.Null(Octahedron.delayedResult);
			Assert.Equal(coins + 500, GeneralStats.coins.content);
			Assert.True(Options.music.content);
			Assert.Equal(41, SaveCentral.saveCount.content);
			Assert.Contains("\"saveCountServer\": 41", Cloud(game.Data));
			Assert.Empty(Engine.Errors);
		}
		// A Play Games id of 4 characters is not used: the save is found by the device id only.
		string data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "kitchen-test-" + Guid.NewGuid().ToString("N"))).FullName;
		try {
			File.WriteAllText(Path.Combine(data, "playgames_user.txt"), "g123");
			using (GameRun game = new GameRun(data)) {
				Assert.Equal("g123", GCenter.id);
				Assert.Contains("references_devices", Cloud(data));
				Assert.DoesNotContain("\"references\"", Cloud(data));
				Assert.True(string.IsNullOrEmpty(Octahedron.gc_id.content));
			}
		} finally {
			Directory.Delete(data, true);
		}
	}
}
