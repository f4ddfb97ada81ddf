/*
 * Drives the options panel opened from the menu (Open presses the menu button and returns
 * GameControl's panel) through its handlers and typed commands. The tests check the audio statics,
 * scheduled notifications, Localization texts, the social call log, what the game writes to
 * standard error, prefs.json, and the debug menu that ten version taps open once a code has
 * enabled it. Leaving and returning with focus off and on is when the rewards for rating and
 * following are paid.
 */
using System;
using System.IO;
using System.Linq;
using Belnoren;
using UnityEngine;
using Xunit;

public class OptionsTests {

	static OptionsPanel Open(GameRun game) {
		game.Press(() => GameControl.instance.OptionsMenu());
		return GameControl.instance.optionsMenu;
	}

	[Fact]
	public void TogglesSetSoundMusicNotificationsAndColourHelp() {
		using (GameRun game = new GameRun()) {
			OptionsPanel panel = Open(game);
			Assert.Contains("Canvas/OptionsPanel/Sound/On/Text: on", game.Texts());
			// At least 5 notifications are scheduled at the start; the count is kept to compare
			// once they are turned back on.
			int scheduled = AndroidNotificationService.Scheduled.Count;
			Assert.True(scheduled >= 5);

			game.Press(panel.ToggleSFXVolume);
			game.Press(panel.ToggleMusicVolume);
			game.Press(panel.ToggleNotifications);
			game.Press(panel.ToggleColorblindness);
			// Time for the toggles to take effect before the volumes and schedule are read.
			Engine.Run(1.5f);
			Assert.Equal(0f, MelvovexAudio.sfxVolume);
			Assert.Equal(0f, MelvovexAudio.musicVolume);
			Assert.Empty(AndroidNotificationService.Scheduled);
			var texts = game.Texts();
			Assert.Contains("Canvas/OptionsPanel/Sound/Off/Text: off", texts);
			Assert.Contains("Canvas/OptionsPanel/Notifications/Off/Text: off", texts);
			Assert.Contains("Canvas/OptionsPanel/ColourHelp/On/Text: on", texts);
			string saved = game.SavedPrefs();
			Assert.Contains("\"options_sfx\":0", saved);
			Assert.Contains("\"options_music\":0", saved);
			Assert.Contains("\"options_notifications\":0", saved);
			Assert.Contains("\"options_colorHelp\":1", saved);

			// The shake help shows its colour dots.
			Pause pause = Cooking.instance.pause;
			game.Press(pause.ShakeButton);
			Assert.True(pause.colorHelpObjects[0].activeSelf);
			// With colour help on, this call lights the red and yellow dots but not blue; with it
			// off, the same call lights neither.
			game.Press(() => Cooking.instance.ingameShake.DoColor(0, 2));
			ColorHelper dots = Cooking.instance.ingameShake.colorHelper;
			Assert.True(dots.red.enabled && dots.yellow.enabled && !dots.blue.enabled);

			game.Press(panel.ToggleNotifications);
			game.Press(panel.ToggleColorblindness);
			Engine.Run(1.5f);
			// Turning notifications back on restores exactly the earlier count.
			Assert.Equal(scheduled, AndroidNotificationService.Scheduled.Count);
			game.Press(() => Cooking.instance.ingameShake.DoColor(0, 2));
			Assert.False(dots.red.enabled || dots.yellow.enabled);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void LanguageChangesTheOptionsAtOnceAndTheMenuOnClose() {
		using (GameRun game = new GameRun()) {
			OptionsPanel panel = Open(game);
			// Starts from language 0 whatever the device's language is, and redraws the panel for
			// it.
			game.Press(() => { Options.language.SetValue(0, false); panel.UpdateOptionsBoard(); });
			// In language 0 these entries read in English; after one step, language 1 names itself
			// in its own language, and a second step gives language 2, whose menu label shows once
			// the panel closes.
			Assert.Equal("Spanish", Localization.GetText("languages", 1, false));
			Assert.Equal("sound", Localization.GetText("options_menu", 1, false));
			Assert.Equal("Play", Localization.GetText("main_menu", 0));

			game.Press(panel.LerpToNextLanguage);
			Assert.Equal(1, Options.language.content);
			Assert.Equal("Español", Localization.GetText("languages", 1, false));
			Assert.Contains("Canvas/OptionsPanel/Language: Español", game.Texts());
			Assert.Contains("\"options_language\":1", game.SavedPrefs());

			game.Press(panel.LerpToNextLanguage);
			game.Press(panel.Close);
			Assert.DoesNotContain(game.Texts(), t => t.StartsWith("Canvas/OptionsPanel/"));
			Assert.Equal("Français", Localization.GetText("languages", 2, false));
			Assert.Contains("Canvas/MainHUD/Store/Label: boutique", game.Texts());
			Assert.Empty(Engine.Errors);
			// A restart on the same folder keeps the language, as the store label is still
			// translated.
			using (GameRun second = new GameRun(game.Data)) {
				Assert.Contains("Canvas/MainHUD/Store/Label: boutique", second.Texts());
			}
		}
	}

	[Fact]
	public void AccountSignsOutAndInAndTheSwitchFollows() {
		using (GameRun game = new GameRun()) {
			OptionsPanel panel = Open(game);
			Assert.True(GCenter.logged);
			string id = GCenter.id;

			// Signing out empties the id and saves the switch as off; signing in again calls
			// Authenticate first and gets the same id back.
			game.Press(panel.ToggleGPALog);
			Assert.False(GCenter.logged);
			Assert.Equal("", GCenter.id);
			Assert.Contains("Canvas/OptionsPanel/Account/Off/Text: off", game.Texts());
			Assert.Contains("\"options_connected\":0", game.SavedPrefs());

			// Cleared so that Calls[0] is the sign-in's own first call.
			Social.Calls.Clear();
			game.Press(panel.ToggleGPALog);
			Assert.True(GCenter.logged);
			Assert.Equal(id, GCenter.id);
			Assert.Equal("Authenticate", Social.Calls[0]);
			Assert.Contains("Canvas/OptionsPanel/Account/On/Text: on", game.Texts());
			Assert.Contains("\"options_connected\":1", game.SavedPrefs());

			game.Press(panel.OpenRanking);
			Assert.Equal("ShowAchievementsUI", Social.Calls.Last());
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void RatingFromTheOptionsGivesTheRateSkinOnReturn() {
		using (GameRun game = new GameRun()) {
			OptionsPanel panel = Open(game);
			RateUsPoupup rate = SkinsController.instance.rateUsPopup;
			game.Press(panel.RateApp);
			Assert.True(rate.gameObject.activeSelf);
			// Printed collects standard error during the press, where opening the store page and
			// the rating event are written.
			string printed = GameRun.Printed(() => game.Press(rate.Rate));
			Assert.Contains("OpenURL: ", printed);
			Assert.Contains("Rate:Store:options", printed);
			Assert.False(GeneralStats.showRateUs.content);

			game.Type("focus off");
			game.Type("focus on");
			// On return the popup is gone, and skin 42 is unlocked and equipped on the current
			// chef.
			Assert.False(rate.gameObject.activeSelf);
			Assert.True(GeneralStats.skinsUnlocked.prefs[42].content);
			Assert.Equal(42, GeneralStats.skinsEquipped.prefs[GameControl.instance.chef.index].content);
			Assert.Contains("\"wasRateMade\":1", game.SavedPrefs());
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void FollowingOnTwitterOpensTheWebPageWhenTheAppDoesNotTakeOver() {
		using (GameRun game = new GameRun()) {
			OptionsPanel panel = Open(game);
			string printed = GameRun.Printed(() => { game.Press(panel.LikeTwitter); Engine.Run(2.5f); });
			var urls = printed.Split('\n').Where(l => l.StartsWith("OpenURL: ")).ToList();
			// Two URLs: the app's own scheme first, then, once the 2.5 seconds have passed without
			// the app taking over, the web page.
			Assert.Equal(2, urls.Count);
			Assert.StartsWith("OpenURL: twitter:", urls[0]);
			Assert.StartsWith("OpenURL: https://", urls[1]);
			Assert.True(GeneralStats.wasTwitterLiked.content);

			game.Type("focus off");
			game.Type("focus on");
			Assert.True(GeneralStats.skinsUnlocked.prefs[55].content);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void DebugMenuOpensOnTheTenthVersionTapAndGivesCoins() {
		using (GameRun game = new GameRun()) {
			// Registered on the promo server, then typed below in lower case, and still accepted.
			PromoCodeServer.AddCode("DEBUGME", "debug|1");
			OptionsPanel panel = Open(game);
			game.Press(panel.Code);
			game.Type("type Code.field debugme");
			game.Press(Code.instance.Continue);
			Engine.Run(0.5f);
			game.Press(Code.instance.Close);
			// Ten version taps open the debug menu; its + button shows while input stays on, and
			// opening it turns the game's input off until CLOSE.
			for (int i = 0; i < 10; i++) {
				game.Press(Options.instance.ClickVersion);
			}
			Assert.True(DebugMenu.active);
			Assert.True(GameRun.InputOn);
			Assert.Contains("GUI: +", game.Texts());

			game.Type("tap +");
			Assert.False(GameRun.InputOn);
			game.Type("tap KITCHEN");
			game.Type("tap COINS 10000");
			game.Type("tap HARD COINS 10000");
			Assert.Contains("Canvas/MainHUD/Coins/CoinsBox/Coins: 10000", game.Texts());
			Assert.Contains("Canvas/MainHUD/Coins/GemsBox/Gems: 10000", game.Texts());
			// A chef's number window takes the typed progress.
			game.Type("tap Chef 1");
			game.Type("type GUI 50");
			game.Type("tap OK");
			Assert.Equal(50, GeneralStats.chefs[1].Progress());
			Assert.Contains("\"chefProgression/1\":50", game.SavedPrefs());

			game.Type("tap CLOSE");
			Assert.True(GameRun.InputOn);
			Assert.Equal(new[] { "GUI: +" }, game.Texts().Where(t => t.StartsWith("GUI: ")));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void DebugMenuStaysOpenAfterARestartAndErasesOnlyAfterItsConfirmations() {
		using (GameRun first = new GameRun()) {
			// Enabled and opened in the first run; the second run on the same folder starts with
			// the menu already available behind +.
			first.Press(() => DebugMenu.debugEnabledAll.SetValue(true, false));
			Open(first);
			for (int i = 0; i < 10; i++) {
				first.Press(Options.instance.ClickVersion);
			}
			using (GameRun game = new GameRun(first.Data)) {
				game.Type("tap +");
				Assert.False(GameRun.InputOn);
				Assert.Contains(game.Texts(), t => t.StartsWith("GUI: Next sync: ") && t.EndsWith(" SYNC NOW"));
				// SYNC NOW reads the database, as the database's read line on standard error
				// shows.
				Assert.Contains("[Firebase Database] read", GameRun.Printed(() => { game.Type("tap SYNC NOW"); Engine.Run(0.5f); }));
				game.Type("tap ERASE LOCAL");
				game.Type("tap ERASE LOCAL? 3");
				game.Type("tap ERASE LOCAL? 2");
				Assert.Contains("GUI: ERASE LOCAL? 1", game.Texts());
				Assert.False(Engine.QuitRequested);
				// Only the third confirmation erases: the quit is requested and prefs.json is left
				// with empty int, float and string maps.
				game.Type("tap ERASE LOCAL? 1");
				Assert.True(Engine.QuitRequested);
				Assert.Equal("{\"ints\":{},\"floats\":{},\"strings\":{}}", game.SavedPrefs());
				Assert.Empty(Engine.Errors);
			}
		}
	}

	[Fact]
	public void VersionTapsLanguagesAndTheDebugLog() {
		using (GameRun game = new GameRun()) {
			OptionsPanel panel = Open(game);
			Options options = Options.instance;
			// Languages wrap around both ways.
			game.Press(() => Options.language.SetValue(0, false));
			// With 10 languages, previous from 0 wraps to 9 and next from 9 back to 0.
			game.Press(options.PreviousLanguage);
			Assert.Equal(9, Options.language.content);
			game.Press(options.NextLanguage);
			Assert.Equal(0, Options.language.content);

			// Ads come back on the fifth tap; the tester counter wraps from -10 to 10; with the debug
			// menu not enabled the taps do not open it.
			for (int i = 1; i <= 20; i++) {
				game.Press(options.ClickVersion);
				// Tap i sets noadsDebug to 5 - i (0 at the fifth tap) and Testling.active to 10 -
				// i, except tap 20, where -10 wraps to 10.
				Assert.Equal(5 - i, Publi.noadsDebug);
				Assert.Equal(i == 20 ? 10 : 10 - i, Testling.active);
			}
			Assert.False(DebugMenu.active);
			Assert.Contains("Canvas/OptionsPanel/Version: VERSION 1.0 - Android", game.Texts());

			// The debug button stops time and shows the round's order maths.
			game.Press(panel.Close);
			game.Press(GameControl.instance.PlayButton);
			Engine.Run(2f);
			// In a round, Pause stops time at scale 0 and shows the order log; pressed again, time
			// runs at 1 and the log goes.
			game.Press(GameControl.instance.Pause);
			Assert.Equal(0f, Time.timeScale);
			Assert.Contains(game.Texts(), t => t.StartsWith("Canvas/Log/Text: ") && t.Contains("ingredientes finales"));
			game.Press(GameControl.instance.Pause);
			Assert.Equal(1f, Time.timeScale);
			Assert.DoesNotContain(game.Texts(), t => t.StartsWith("Canvas/Log/"));
			Assert.Empty(Engine.Errors);
		}
	}
}
