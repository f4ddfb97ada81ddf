/*
 * Drives the daily reward calendar (SpecialEventController) across restarts on one data folder:
 * one showing per day after the first completed order, day rewards paid in turn with a popup each,
 * the month's skin at the end, and a paid collect-all. Days pass by moving the saved last-showing
 * day back one, and Initialize runs on the game's thread so the test can read its return value.
 */
using System;
using Belnoren;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class CalendarTests {

	static int SkinOfTheMonth() {
		// Month runs 1 to 12, so the table is read from 0: in March the index is 2.
		return SpecialEventController.monthToSkinId[DateTime.Today.Month - 1];
	}

	/// <summary>The device's date moves on a day: the calendar's last showing becomes yesterday's.</summary>
	static void NextDay() {
		// Only the saved day moves, not the clock, so DateTime.Today, and with it SkinOfTheMonth,
		// stays the same for the whole test.
		Engine.Do(() => GeneralStats.lastSessionDaySpecialEvent.SetValue(Tools.NowDays() - 1, false));
		Engine.Frame();
	}

	/// <summary>SpecialEventController.Initialize on the game's thread, as the menu calls it.</summary>
	static bool Shows(SpecialEventController calendar) {
		bool shown = false;
		Engine.Do(() => shown = calendar.Initialize());
		Engine.Frame();
		return shown;
	}

	static bool CalendarShown() {
		return SpecialEventController.instance != null && SpecialEventController.instance.gameObject.activeSelf;
	}

	[Fact]
	public void AfterAFirstOrderTheCalendarPaysADayAndTheMenuStillPlays() {
		using (GameRun first = new GameRun()) {
			first.PlayFirstRound(orders: 1);
			Assert.Equal(1, GeneralStats.ordersCompleted.content);

			// On this start after an order, dismissing the cross-promotion popup with
			// SailorCatsBack brings the calendar up, with day one worth 100 coins.
			using (GameRun second = new GameRun(first.Data)) {
				second.Press(() => GameControl.instance.SailorCatsBack());
				Assert.True(CalendarShown());
				Assert.Contains("Canvas/Calendar/Days/Day1/Amount: 100", second.Texts());
				second.Press(() => SpecialEventController.instance.Collect());
				Assert.False(CalendarShown());
				Assert.Contains("Canvas/PopupCanvas/CoinsPopup/Amount: 100 coins", second.Texts());
				second.Press(() => QuestController.instance.coinsPopup.Close());
				Engine.Run(1f);
				second.Press(() => GameControl.instance.PlayButton());
				Assert.Equal(GameControl.GameStatus.playing, GameControl.instance.status);
				Assert.Equal(100, GeneralStats.coins.content);
				// Called before the second run ends, so the third run on the same folder loads a
				// day that is already over.
				NextDay();
			}
			using (GameRun third = new GameRun(first.Data)) {
				third.Press(() => GameControl.instance.SailorCatsBack());
				string[] days = { "3 gems", "250 coins", "500 coins" };
				// Day two comes up on start through SailorCatsBack; days three and four each need
				// NextDay and Shows. Sums: 100 from the second run plus 250 and 500 make 850
				// coins, and 3 gems.
				for (int day = 0; day < days.Length; day++) {
					if (day > 0) {
						NextDay();
						Assert.True(Shows(GameControl.instance.specialEvent));
					}
					third.Press(() => SpecialEventController.instance.Collect());
					Assert.Contains("Canvas/PopupCanvas/CoinsPopup/Amount: " + days[day], third.Texts());
					third.Press(() => QuestController.instance.coinsPopup.Close());
				}
				Assert.Equal(850, GeneralStats.coins.content);
				Assert.Equal(3, GeneralStats.hardCoins.content);
				NextDay();
				Assert.True(Shows(GameControl.instance.specialEvent));
				third.Press(() => SpecialEventController.instance.Collect());
				// The fifth collect pays the skin of the current month instead of coins.
				Assert.True(GeneralStats.skinsUnlocked.prefs[SkinOfTheMonth()].content);
				Assert.Contains("Canvas/PopupCanvas/NewSkinPopup/Title: New skin!", third.Texts());
				Assert.Empty(Engine.Errors);
			}
		}
	}

	[Fact]
	public void CalendarRules() {
		using (GameRun game = new GameRun()) {
			SpecialEventController calendar = GameControl.instance.specialEvent;
			// Not before an order.
			Assert.False(Shows(calendar));
			Engine.Do(() => GeneralStats.ordersCompleted.SetValue(1));

			// A new month starts the track again; then once a day.
			Engine.Do(() => {
				// Month % 12 keeps the value within 0 to 11: December gives 0, every other month
				// its own number.
				GeneralStats.lastMonthSpecialEvent.SetValue(DateTime.Today.Month % 12, false);
				GeneralStats.specialEventProgression.SetValue(3, false);
			});
			game.Press(() => GameControl.instance.SailorCatsBack());
			Assert.True(CalendarShown());
			Assert.Equal(0, GeneralStats.specialEventProgression.content);
			game.Press(() => calendar.Close());
			// Closed after today's showing, Initialize refuses a second showing the same day.
			Assert.False(Shows(calendar));

			// Collect-all: refused unpaid; paid (the test's own call), the four days in turn, then the skin.
			NextDay();
			Assert.True(Shows(calendar));
			game.Press(() => calendar.SecondPanel());
			Assert.Contains("Canvas/Calendar/CollectAllOffer/Amount3: 500", game.Texts());
			// Without a delivered purchase nothing is paid, so the calendar stays up and the coins
			// stay at 0.
			game.Press(() => calendar.CollectAll());
			Engine.Run(0.5f);
			Assert.True(CalendarShown());
			Assert.Equal(0, GeneralStats.coins.content);
			// Delivers the paid collect-all purchase; one frame later the calendar has closed and
			// the four day popups follow one another, each closed before the next is read.
			UnityPurchasing.DeliverPaid("kawaiikitchen.collectall");
			Engine.Frame();
			Assert.False(CalendarShown());
			foreach (string amount in new[] { "100 coins", "3 gems", "250 coins", "500 coins" }) {
				Assert.Contains("Canvas/PopupCanvas/CoinsPopup/Amount: " + amount, game.Texts());
				game.Press(() => QuestController.instance.coinsPopup.Close());
			}
			Assert.Equal(850, GeneralStats.coins.content);
			Assert.Equal(3, GeneralStats.hardCoins.content);
			Assert.True(GeneralStats.skinsUnlocked.prefs[SkinOfTheMonth()].content);
			Assert.Contains("Canvas/PopupCanvas/NewSkinPopup/Title: New skin!", game.Texts());
			game.Press(() => QuestController.instance.skinPopup.Close());

			// Not with the skin owned.
			NextDay();
			Assert.False(Shows(calendar));
			Assert.False(CalendarShown());
			Assert.Empty(Engine.Errors);
		}
	}
}
