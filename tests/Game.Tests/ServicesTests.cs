/*
 * Exercises the game's links to outside services as the test harness records them: Android
 * notifications, GameAnalytics and Firebase Analytics events, the consent dialog, the native share
 * sheet, the audio system, editor tools, and camera and canvas sizing. Each test opens a GameRun,
 * acts through Press or Type, and checks what was recorded, such as scheduled notifications, event
 * strings, printed web requests or share contents. Saved state is carried into later runs by
 * opening a new GameRun on the first run's Data folder. Most tests end by asserting Engine.Errors
 * is empty.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Belnoren;
using Firebase.Analytics;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServicesTests {

	/// <summary>
	/// Returns the scheduled notification with that id, or null when none is scheduled;
	/// SingleOrDefault throws if two share an id.
	/// </summary>
	static ScheduledNotification Notification(int id) {
		return AndroidNotificationService.Scheduled.SingleOrDefault(n => n.id == id);
	}

	/// <summary>
	/// Returns the first active scene object whose name matches path, prefixed by its parent's name
	/// when it has one, as in "Consent(Clone)/Yes"; only one parent level is taken into account.
	/// </summary>
	static GameObject Named(string path) {
		return Engine.SceneObjects().First(g => g.activeInHierarchy && (g.transform.parent == null ? g.name : g.transform.parent.name + "/" + g.name) == path);
	}

	/// <summary>
	/// Matches a sound entry on its first trigger only; First throws when no entry has that
	/// trigger.
	/// </summary>
	static MelvovexAudio.MelvovexAudioSoundEntry Sound(string trigger) {
		return MelvovexAudio.instance.sounds.First(s => s.template.triggers[0].trigger == trigger);
	}

	[Fact]
	public void TheStartSchedulesTheRemindersAndTheDailyResetUnlessSwitchedOff() {
		using (GameRun first = new GameRun()) {
			// Reminder ids run from 100 upward, one per delay: id 100 fires after 1 day and id 104
			// after 28 days, and none repeats.
			int[] days = { 1, 3, 7, 14, 28 };
			for (int i = 0; i < days.Length; i++) {
				ScheduledNotification reminder = Notification(100 + i);
				Assert.Equal(TimeSpan.FromDays(days[i]), reminder.delay);
				Assert.Equal("Your restaurant misses you", reminder.title);
				Assert.Equal("Come back and cook for your clients", reminder.body);
				Assert.False(reminder.repeating);
			}
			// The daily reset comes at the next noon or midnight.
			ScheduledNotification reset = Notification(5);
			Assert.Equal("New quests", reset.title);
			Assert.Equal("Your daily quests are ready", reset.body);
			// Before 12:00 the next reset is today's noon, otherwise the coming midnight: at 09:30
			// it is 12:00 the same day, at 15:00 it is 00:00 the next day; the delay is checked to
			// within a minute.
			DateTime next = DateTime.Today.AddHours(DateTime.Now.Hour < 12 ? 12 : 24);
			Assert.InRange((DateTime.Now + reset.delay - next).TotalSeconds, -60, 60);
			// Five reminders plus the daily reset give six scheduled notifications.
			Assert.Equal(6, AndroidNotificationService.Scheduled.Count);

			first.Press(() => GameControl.instance.OptionsMenu());
			// Switching notifications off is saved, so the next run over the same data schedules
			// nothing.
			first.Press(() => OptionsPanel.instance.ToggleNotifications());
			Assert.False(Options.notificationsEnabled.content);
			using (GameRun second = new GameRun(first.Data)) {
				Assert.Empty(AndroidNotificationService.Scheduled);
				Assert.Empty(Engine.Errors);
			}
		}
	}

	[Fact]
	public void TheJobsEventsReachBothAnalyticsServices() {
		using (GameRun game = new GameRun()) {
			// Events are asserted in the form each service records them: GameAnalytics design
			// events as "design <name>", Firebase events by name.
			Assert.Contains("design Token", GameAnalytics.Events);
			Assert.Contains("Token", FirebaseAnalytics.Events);
			Assert.True(FirebaseAnalytics.CollectionEnabled);

			game.Press(() => GameControl.instance.Store());
			game.Press(() => StoreController.instance.PackB());
			game.Press(() => StoreController.instance.PackA());
			// The one-second run lets the ad rewards from both free packs arrive before their
			// events are checked.
			Engine.Run(1f);
			Assert.Contains("design Got:Market:free_coins 0", GameAnalytics.Events);
			Assert.Contains("design AdRewarded:free_gems 0", GameAnalytics.Events);
			Assert.Contains("AdSeen location=free_gems", FirebaseAnalytics.Events);
			Assert.Contains("design Got:Market:video 0", GameAnalytics.Events);
			game.Press(() => StoreController.instance.Close());

			game.PlayFirstRound(toMenu: false);
			Assert.Contains(GameAnalytics.Events, e => e.StartsWith("design Tutorial:play "));
			Assert.Contains("PressedPlay", FirebaseAnalytics.Events);
			Assert.Contains("design Played:Restaurant:0", GameAnalytics.Events);
			Assert.Contains("design Played:Character:0", GameAnalytics.Events);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void TheConsentDialogsAnswersAreKeptCountedAndTurnAnalyticsOnAndOff() {
		using (GameRun first = new GameRun(toMenu: false)) {
			// The remote text asks for consent: the dialog opens once it is read, and analytics stop
			// from the next start until an answer.
			Engine.Serve(Legal.checkConsent, "y");
			first.UntilInput();
			Assert.True(GameAnalytics.Initialized);
			Assert.Contains("Consent(Clone)/Yes/Text: I agree", first.Texts());
			// The second run over the same data starts with analytics off and no consent, because
			// no answer was saved.
			using (GameRun second = new GameRun(first.Data)) {
				Assert.False(GameAnalytics.Initialized);
				Assert.False(Legal.consented);
				Assert.Contains("Consent(Clone)/Yes/Text: I agree", second.Texts());

				// An answer is a click on its button, and closes the dialog.
				Action<string> answer = name => second.Press(() => Named("Consent(Clone)/" + name).GetComponent<Button>().OnPointerClick(null));
				// Printed captures the console output of the call, which includes each web request
				// sent.
				string sent = GameRun.Printed(() => answer("Yes"));
				Engine.Run(0.1f);
				Assert.True(GameAnalytics.Initialized);
				Assert.True(Beacon.instance.gameAnalytics != null);
				Assert.Contains("WWW: GET https://functions.example/g_android_yes", sent);
				Assert.DoesNotContain(second.Texts(), t => t.StartsWith("Consent(Clone)"));

				sent = GameRun.Printed(() => {
					second.Press(Beacon.instance.ShowConsent);
					answer("No");
					Engine.Run(0.1f);
				});
				Assert.True(Beacon.instance.gameAnalytics == null);
				// Changing the answer from yes to no sends a different request from the first yes
				// and drops the GameAnalytics object.
				Assert.Contains("WWW: GET https://functions.example/g_android_yes_no", sent);
				second.Press(Beacon.instance.ShowConsent);
				answer("Minor");
				Assert.DoesNotContain(second.Texts(), t => t.StartsWith("Consent(Clone)"));
				Assert.Empty(Engine.Errors);
			}
			// The last answer (a minor) is kept: analytics stays off at the next start.
			using (GameRun third = new GameRun(first.Data)) {
				Assert.False(Legal.consented);
				Assert.False(GameAnalytics.Initialized);
				Assert.DoesNotContain(third.Texts(), t => t.StartsWith("Consent(Clone)"));
			}
		}
	}

	[Fact]
	public void SharesGoToTheShareSheetWithTheirPictureAndTheSkinShareEarnsTheDailyGem() {
		using (GameRun game = new GameRun()) {
			// The share picture is written to the temporary cache; the check on its first four
			// bytes confirms the PNG file signature.
			string picture = Path.Combine(Application.temporaryCachePath, "shared img.png");
			// Skin 45 is the one named in the share event checked below.
			game.Press(() => QuestController.instance.skinPopup.PrepareForSkin(45, true));
			game.Press(() => QuestController.instance.skinPopup.Share());
			Assert.True(AlternateShare.instance.all.activeSelf);
			Engine.Run(1f);
			Assert.Equal(picture, NativeShare.LastShare.File);
			Assert.True(File.ReadAllBytes(picture).Take(4).SequenceEqual(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }));
			Assert.Equal("Kawaii Kitchen!", NativeShare.LastShare.Subject);
			Assert.Equal("look at my new skin! | http://www.studio.example/kawaiikitchen.html", NativeShare.LastShare.Text);
			Assert.Contains("design Share:Skin:45 1", GameAnalytics.Events);
			// Back from the share sheet: the share card goes and the day's share gem is paid once.
			game.Type("focus off");
			game.Type("focus on");
			Assert.False(AlternateShare.instance.all.activeSelf);
			Assert.Equal(1, GeneralStats.hardCoins.content);
			// A second skin share on the same day pays nothing more: hard coins stay at 1.
			game.Press(() => QuestController.instance.skinPopup.Share());
			Engine.Run(1f);
			game.Type("focus on");
			Assert.Equal(1, GeneralStats.hardCoins.content);
			game.Press(() => QuestController.instance.skinPopup.Close());

			// The chef popup takes a callback; an empty one is enough here.
			game.Press(() => QuestController.instance.skinPopup.PrepareForChef(5, () => { }));
			game.Press(() => QuestController.instance.skinPopup.Share());
			Engine.Run(1f);
			Assert.StartsWith("look at my new chef! | ", NativeShare.LastShare.Text);
			Assert.Contains("design Share:Character:5 0", GameAnalytics.Events);
			game.Type("focus on");
			game.Press(() => QuestController.instance.skinPopup.Close());

			game.PlayFirstRound(toMenu: false);
			// The round record is shared as tab-separated text with no picture; its third field,
			// 4, matches the four clients served in the first round.
			game.Press(() => Engine.Find<Tabulizer>().Share());
			Assert.Null(NativeShare.LastShare.File);
			Assert.Matches(@"^0\t\d+\t4\t", NativeShare.LastShare.Text);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void TheRoundsMusicFadesInPausesAndFadesOutEffectsPlayOnceAndTheOptionsMuteThem() {
		using (GameRun game = new GameRun()) {
			// Clicks and effects play as one-shots on this shared source, while no pooled instance
			// exists before the round.
			AudioSource shared = MelvovexAudio.instance.source;
			Assert.Empty(MelvovexAudio.instance.GetComponentsInChildren<MelvovexAudioInstance>());

			game.Press(() => GameControl.instance.PlayButton());
			Assert.Equal("button", shared.oneShotClip.name);
			Assert.Equal(1f, shared.oneShotVolume);
			// The in-game music gets its own looping instance at priority 0 and starts near
			// silent, reaching full volume after a second.
			AudioSource music = Sound("ingame").instances.Single().source;
			Assert.True(music.isPlaying && music.loop);
			Assert.Equal(0, music.priority);
			Assert.InRange(music.volume, 0f, 0.1f);
			Engine.Run(1f);
			Assert.Equal(1f, music.volume);
			game.Press(() => Cooking.instance.pause.PauseButton());
			Assert.False(music.isPlaying);
			game.Press(() => Cooking.instance.pause.Back());
			Assert.True(music.isPlaying);

			// Ending the round fades the music out: near half volume at 0.5 s, then the source is
			// disabled and returned to the free pool, leaving the entry with no instance.
			game.PlayFirstRound(toMenu: false, started: true);
			Engine.Run(0.5f);
			Assert.True(music.enabled);
			Assert.InRange(music.volume, 0.4f, 0.6f);
			Engine.Run(0.6f);
			Assert.False(music.enabled);
			Assert.Same(music, MelvovexAudio.instance.freeInstances.Single().source);
			Assert.Empty(Sound("ingame").instances);

			game.Press(() => GameControl.instance.ExitGameOver());
			game.Press(() => GameControl.instance.OptionsMenu());
			// With music and effects muted, one-shots drop to volume 0 and the next round reuses
			// the pooled source, still playing at volume 0.
			game.Press(() => OptionsPanel.instance.ToggleMusicVolume());
			game.Press(() => OptionsPanel.instance.ToggleSFXVolume());
			Assert.Equal(0f, shared.oneShotVolume);
			game.Type("key escape");
			game.Press(() => GameControl.instance.PlayButton());
			Engine.Run(1f);
			Assert.Same(music, Sound("ingame").instances.Single().source);
			Assert.True(music.isPlaying);
			Assert.Equal(0f, music.volume);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void TheEditorToolsRunInThePlayerWhenTheirFlagIsTicked() {
		using (GameRun game = new GameRun()) {
			// Ticking phase1 runs the merge on the next frame: it clears the flag, adds one more
			// "Chef 0(Clone)", and the copy shares armUpPosition with the target.
			ChefMerger merger = Engine.Find<ChefMerger>();
			int chefs = Engine.SceneObjects().Count(g => g.name == "Chef 0(Clone)");
			merger.phase1 = true;
			Engine.Frame();
			Assert.False(merger.phase1);
			ChefController copy = Engine.SceneObjects().Last(g => g.name == "Chef 0(Clone)").GetComponent<ChefController>();
			Assert.Equal(chefs + 1, Engine.SceneObjects().Count(g => g.name == "Chef 0(Clone)"));
			Assert.Same(merger.target.GetComponent<ChefController>().armUpPosition, copy.armUpPosition);

			Options options = Engine.Find<Options>();
			// refresh is set across two frames; afterwards it is cleared and the container holds
			// five transparent Text copies per localized option text, none with a LocalizedText.
			options.refresh = true;
			Engine.Frame();
			options.refresh = true;
			Engine.Frame();
			Assert.False(options.refresh);
			Text[] rendered = options.localizedOptionsTextsContainer.GetComponentsInChildren<Text>(true);
			Assert.Equal(5 * options.localizedOptionsTexts.Length, rendered.Length);
			Assert.All(rendered, t => Assert.Equal(0f, t.color.a));
			Assert.Null(rendered[0].GetComponent<LocalizedText>());

			SkinsController skins = SkinsController.instance;
			// One frame clears refreshPanels and leaves panel 7 of the first page hidden.
			skins.refreshPanels = true;
			Engine.Frame();
			Assert.False(skins.refreshPanels);
			Assert.False(skins.menuPages[0].panels[7].gameObject.activeSelf);

			MeshColorSetter colour = Engine.Find<MeshColorSetter>();
			// Starting the chest animation consumes the colour setter's refresh flag.
			colour.refresh = true;
			game.Press(() => Engine.Find<ChestAnim>().StartAnim(null));
			Assert.False(colour.refresh);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void TheCameraAndCanvasesFitTheScreen() {
		using (GameRun game = new GameRun()) {
			CanvasFix canvas = Engine.Find<CanvasFix>();
			// At the default screen the canvas keeps its 1080 by 1920 reference, renders through
			// the main camera, and the camera keeps size 5 over the full view.
			Assert.Contains(canvas, CameraController.canvases);
			Assert.Equal(new Vector2(1080, 1920), canvas.canvasScaler.referenceResolution);
			Assert.True(canvas.canvasScaler.enabled);
			Assert.Same(Camera.main, canvas.canvas.worldCamera);
			Assert.Equal(new Rect(0, 0, 1, 1), Camera.main.rect);
			Assert.Equal(5f, Camera.main.orthographicSize);
			Assert.Empty(Engine.Errors);
		}
		// A taller phone, as the player's KITCHEN_SCREEN gives it before the main scene loads.
		using (GameRun game = new GameRun(toMenu: false)) {
			// The resolution is set before start-up finishes so the camera and canvases size
			// themselves for the taller screen; the orthographic size grows from 5 to about 5.897.
			Screen.SetResolution(1080, 2340, true);
			game.UntilInput();
			CanvasFix canvas = Engine.Find<CanvasFix>();
			// The canvases grow to the screen's height; the camera sees more of the height; nothing is letterboxed.
			Assert.Equal(new Vector2(1080, 2340), canvas.canvasScaler.referenceResolution);
			Assert.Equal(1f, canvas.canvasScaler.matchWidthOrHeight);
			Assert.Equal(new Rect(0, 0, 1, 1), Camera.main.rect);
			Assert.Equal(5.897f, Camera.main.orthographicSize, 3);

			// A notch takes 138 pixels at the top and a home indicator 102 at the bottom: the safe
			// content keeps clear of both.
			Screen.SetSafeArea(new Rect(0, 102, 1080, 2100));
			canvas.safeContent = new[] { GameControl.instance.mainHUD };
			Engine.Do(() => CameraController.FixSafeArea(canvas));
			Assert.Equal(102f / 2340, GameControl.instance.mainHUD.anchorMin.y, 4);
			Assert.Equal(2202f / 2340, GameControl.instance.mainHUD.anchorMax.y, 4);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void Rules() {
		using (GameRun game = new GameRun()) {
			// A delayed sound starts late, and on ending by itself fires its end trigger.
			MelvovexAudioSound later = new MelvovexAudioSound { useDelay = true, delay = 0.5f, hasTriggerEnd = true, endedTrig = "popup" };
			later.clips.Add(Sound("wee").template.clips[0]);
			later.triggers.Add(new MelvovexAudioTrigger { trigger = "wee" });
			MelvovexAudio.MelvovexAudioSoundEntry entry = null;
			Engine.Do(() => {
				MelvovexAudio.instance.sounds.Add(entry = new MelvovexAudio.MelvovexAudioSoundEntry(later));
				MelvovexAudio.WEvent("wee");
			});
			AudioSource delayed = entry.instances.Single().source;
			Engine.Run(0.45f);
			Assert.False(delayed.isPlaying);
			Engine.Run(0.1f);
			Assert.True(delayed.isPlaying);
			Engine.Run(0.5f);
			Assert.False(delayed.enabled);
			Assert.Equal("popup", MelvovexAudio.instance.source.oneShotClip.name);

			// A loop whose trigger also cancels it stops at the second one.
			MelvovexAudioSound toggle = new MelvovexAudioSound { loop = true, cancel = true };
			toggle.clips.Add(Sound("wee").template.clips[0]);
			toggle.triggers.Add(new MelvovexAudioTrigger { trigger = "tick" });
			toggle.triggerCancels.Add(new MelvovexAudioTrigger { trigger = "tick" });
			Engine.Do(() => {
				MelvovexAudio.instance.sounds.Add(entry = new MelvovexAudio.MelvovexAudioSoundEntry(toggle));
				MelvovexAudio.WEvent("tick");
			});
			AudioSource looping = entry.instances.Single().source;
			Assert.True(looping.isPlaying);
			// The second "tick" cancels the running loop instead of starting another, disabling
			// its source.
			Engine.Do(() => MelvovexAudio.WEvent("tick"));
			Assert.False(looping.enabled);

			// The first start is the first session; a pause over five minutes starts the next one
			// and reports the last one's length.
			PrefLong timer = (PrefLong)typeof(StaticAnalytics).GetField("timerSession", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			// Backdates the timer by the given seconds while focus is off, so regaining focus sees
			// that much time away.
			Action<long> awayFor = seconds => {
				game.Type("focus off");
				Engine.Do(() => timer.SetValue(Tools.NowSeconds() - seconds, false));
				game.Type("focus on");
			};
			Assert.Equal(1, StaticAnalytics.total_sessions.content);
			Assert.DoesNotContain(GameAnalytics.Events, e => e.StartsWith("design Session "));
			game.Press(() => GameControl.instance.Store());
			game.Press(() => StoreController.instance.PackB());
			// PackB's 50 coins count towards the session's coins.
			Assert.Equal(50, StaticAnalytics.session_coins.content);
			// 300 seconds is not over five minutes, so the session and its 50 coins stay; 301
			// seconds starts session 2, resets its coins to 0 and reports the last session.
			awayFor(300);
			Assert.Equal(1, StaticAnalytics.total_sessions.content);
			Assert.Equal(50, StaticAnalytics.session_coins.content);
			awayFor(301);
			Assert.Equal(2, StaticAnalytics.total_sessions.content);
			Assert.Equal(0, StaticAnalytics.session_coins.content);
			Assert.Contains(GameAnalytics.Events, e => e.StartsWith("design Session "));

			// Consent: the same answer again sends nothing; a minor never counts as consenting.
			string sent = GameRun.Printed(() => {
				// Two consents then a minor send three requests, sorted as total, yes and yes_min;
				// the repeated consent adds none.
				Engine.Do(() => { Legal.HitConsent(); Legal.HitConsent(); Legal.HitMinor(); });
				Engine.Run(0.1f);
			});
			Assert.Equal(new[] { "total", "yes", "yes_min" }, sent.Split('\n').Where(l => l.Contains("g_android_")).Select(l => l.Substring(l.IndexOf("g_android_") + 10).Trim()).OrderBy(l => l));
			// Even with the consent text set to "y", the earlier minor answer keeps consented
			// false.
			Engine.Do(() => Legal.consentText.SetValue("y", false));
			Assert.False(Legal.consented);

			// An unknown trigger is only logged.
			Engine.Do(() => MelvovexAudio.WEvent("nope"));
			// Errors holds only this line, so nothing earlier in the test logged an error.
			Assert.Equal(new[] { "[WOLOAUDIO] Unrecognized trigger: nope" }, Engine.Errors);

			// A start over five minutes after the game was left also starts a session and reports the last one.
			game.Type("focus off");
			Engine.Do(() => timer.SetValue(Tools.NowSeconds() - 301, false));
			Engine.Frame();
			using (GameRun again = new GameRun(game.Data)) {
				Assert.Equal(3, StaticAnalytics.total_sessions.content);
				Assert.Contains(GameAnalytics.Events, e => e.StartsWith("design Session "));
			}
		}
	}
}
