using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Belnoren;
using Firebase.Analytics;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ServicesTests {

	static ScheduledNotification Notification(int id) {
		return AndroidNotificationService.Scheduled.SingleOrDefault(n => n.id == id);
	}

	/// <summary>Plays the first (tutorial) round to its end, as the player's presses would.</summary>
	static void PlayTutorialRound(GameRun game) {
		game.Press(() => GameControl.instance.PlayButton());
		Engine.Run(3f);
		for (int order = 0; order < 2; order++) {
			foreach (int ingredient in new[] { 0, 7, 1 }) {
				game.Press(() => Cooking.instance.ChooseIngredient(ingredient));
			}
			Engine.Run(3f);
			game.Press(() => Cooking.instance.Extra(1));
			Engine.Run(3f);
			game.Press(() => Cooking.instance.Color(0));
			Engine.Run(3f);
		}
		for (int i = 0; i < 120 && GameControl.instance.status == GameControl.GameStatus.playing; i++) {
			Engine.Run(1f);
		}
	}

	[Fact]
	public void TheStartSchedulesTheRemindersAndTheDailyResetUnlessSwitchedOff() {
		using (GameRun first = new GameRun()) {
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
			DateTime next = DateTime.Today.AddHours(DateTime.Now.Hour < 12 ? 12 : 24);
			Assert.InRange((DateTime.Now + reset.delay - next).TotalSeconds, -60, 60);
			Assert.Equal(6, AndroidNotificationService.Scheduled.Count);

			first.Press(() => GameControl.instance.OptionsMenu());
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
			Assert.Contains("design Token", GameAnalytics.Events);
			Assert.Contains("Token", FirebaseAnalytics.Events);
			Assert.True(FirebaseAnalytics.CollectionEnabled);

			game.Press(() => GameControl.instance.Store());
			game.Press(() => StoreController.instance.PackB());
			game.Press(() => StoreController.instance.PackA());
			Engine.Run(1f);
			Assert.Contains("design Got:Market:free_coins 0", GameAnalytics.Events);
			Assert.Contains("design AdRewarded:free_gems 0", GameAnalytics.Events);
			Assert.Contains("AdSeen location=free_gems", FirebaseAnalytics.Events);
			Assert.Contains("design Got:Market:video 0", GameAnalytics.Events);

			game.Press(() => StoreController.instance.BuyHardCoinsPack(0));
			Engine.Run(0.1f);
			UnityPurchasing.DeliverPaid("kawaiikitchen.hardcoins0");
			Engine.Frame();
			Assert.Contains(GameAnalytics.Events, e => e.StartsWith("business ") && e.Contains("kawaiikitchen.hardcoins0"));
			Assert.Contains("design Got:Market:gems_0 0", GameAnalytics.Events);
			game.Press(() => StoreController.instance.Close());

			PlayTutorialRound(game);
			Assert.Contains(GameAnalytics.Events, e => e.StartsWith("design Tutorial:play "));
			Assert.Contains("PressedPlay", FirebaseAnalytics.Events);
			Assert.Contains("design Played:Restaurant:0", GameAnalytics.Events);
			Assert.Contains("design Played:Character:0", GameAnalytics.Events);
			Assert.Empty(Engine.Errors);
		}
	}
}
