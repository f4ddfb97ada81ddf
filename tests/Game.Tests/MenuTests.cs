/*
 * Drives the main menu through typed player commands (drag, press, key, focus, tap) and direct
 * handler calls, then checks the printed texts, the game's statics and the saved prefs.json. Each
 * test starts its own GameRun already at the menu, and some start a second or third run on the
 * first one's data folder to see what a restart keeps. Give adds coins and gems on the game's
 * thread, and Shows matches any active text by its path prefix.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// The main menu: the restaurant carousel and unlocking, chefs, upgrades, the bottom panels and
/// their badges, the back key, share, the intro with the cross-promotion popup.
/// </summary>
public class MenuTests {

	static bool Shows(GameRun game, string start) {
		return game.Texts().Any(t => t.StartsWith(start));
	}

	static void Give(int coins, int gems) {
		// Runs on the game's thread like a handler, but with no frame after it; the next press
		// already sees the new amounts.
		Engine.Do(() => { GeneralStats.AddCoins(coins); GeneralStats.AddHardCoins(gems); });
	}

	[Fact]
	public void SwipeToALockedRestaurantAndUnlockItWithGems() {
		using (GameRun game = new GameRun()) {
			// A leftward drag of 300 pixels moves the carousel one restaurant on, from index 0 to
			// 1.
			game.Type("drag MainMenuController 700 900 400 900");
			Engine.Run(1f);
			Assert.Equal(1, GameControl.instance.actualScenario.index);
			Assert.Contains("\"actualScenaario\":1", game.SavedPrefs());
			Assert.Contains("Canvas/MainHUD/Unlock/Price: 15", game.Texts());
			Assert.False(Shows(game, "Canvas/MainHUD/Level/"));

			// Too few gems: the store opens instead.
			game.Type("press GameControl.PlayButton");
			Assert.True(Shows(game, "Canvas/Store/"));
			game.Type("key escape");
			Assert.False(Shows(game, "Canvas/Store/"));

			// 20 gems against the price of 15 leave the 5 checked below.
			Give(0, 20);
			Transform curtain = GameControl.instance.curtain.curtain;
			Assert.Equal(0f, curtain.localPosition.y);
			game.Type("press GameControl.PlayButton");
			Engine.Run(0.5f);
			// Half a second in, the curtain is between its rest at 0 and its end at 1920; two
			// seconds in, it has reached 1920.
			Assert.InRange(curtain.localPosition.y, 1f, 1919f);
			Engine.Run(1.5f);
			Assert.Equal(1920f, curtain.localPosition.y);
			Assert.Equal(5, GeneralStats.hardCoins.content);
			Assert.Contains("Canvas/MainHUD/Play/Label: play", game.Texts());
			Assert.Contains("Canvas/MainHUD/Level/Number: 1", game.Texts());
			Assert.False(Shows(game, "Canvas/MainHUD/Unlock/"));
			Assert.Contains("\"unlockedCharacters/1\":1", game.SavedPrefs());
			Assert.Contains("\"hardCoins\":5", game.SavedPrefs());
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void AnUnlockedChefIsEquippedALockedOneShowsItsProgress() {
		using (GameRun game = new GameRun()) {
			// Unlocked directly so ChefsUI#1 can equip it at once; chef 2 stays locked for the
			// progress popup below.
			Engine.Do(() => GeneralStats.chefs[1].Unlock());
			game.Type("press GameControl.Chefs");
			game.Type("press ChefsUI#1.Click");
			Assert.Equal(1, GeneralStats.chefsEquipped.prefs[0].content);
			Assert.Equal("Chef 1(Clone)", MainMenuController.instance.ActualSelectedChef().name);
			Assert.Contains("\"chefsEquipped/0\":1", game.SavedPrefs());

			// Lets the carousel settle first, as a chef tap while it moves is ignored (see the
			// carousel check in MenuRulesPricesMaxedLevelsAndTapsWhileTheCarouselMoves).
			Engine.Run(0.5f);
			game.Type("press ChefsUI#2.Click");
			// A locked chef only opens its progress popup, showing 0 of 300, and slot 0 keeps chef
			// 1.
			Assert.Contains("Canvas/PopupCanvas/ChefPopup/Progress: 0/300", game.Texts());
			Assert.Equal(1, GeneralStats.chefsEquipped.prefs[0].content);
			game.Type("press ChefPopup.Close");
			Assert.False(Shows(game, "Canvas/PopupCanvas/"));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void UpgradesBuyLevelsWithCoinsOrOpenTheStore() {
		// Kept and restored in finally, because CurrentCulture outlives the GameRun and would leak
		// into later tests.
		CultureInfo culture = CultureInfo.CurrentCulture;
		// A device whose numbers take a decimal comma.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try {
			using (GameRun game = new GameRun()) {
				// 1500 coins: the first time level costs 500 (1500 to 1000) and the first tips
				// level 1000 (1000 to 0), so the gems level can no longer be paid and opens the
				// store.
				Give(1500, 0);
				game.Type("press GameControl.Upgrades");
				game.Type("press NewUpgradePanel#0.Button");
				Assert.Equal(1, GeneralStats.timeUpgradeLvl.content);
				Assert.Equal(1000, GeneralStats.coins.content);
				Assert.Contains("Canvas/MainHUD/Panels/Content/UpgradesPage/Upgrades/Time/Level: Level 1", game.Texts());
				Assert.Contains("Canvas/MainHUD/Panels/Content/UpgradesPage/Upgrades/Time/Button/Price: 1000", game.Texts());
				game.Type("press NewUpgradePanel#1.Button");
				Assert.Equal(1, GeneralStats.tipsUpgradeLvl.content);
				Assert.Equal(0, GeneralStats.coins.content);

				game.Type("press NewUpgradePanel#2.Button");
				Assert.Equal(0, GeneralStats.gemsUpgradeLvl.content);
				Assert.True(Shows(game, "Canvas/Store/"));
				string prefs = game.SavedPrefs();
				Assert.Contains("\"timeUpgradeLvl\":1", prefs);
				Assert.Contains("\"tipsUpgradeLvl\":1", prefs);
				Assert.Contains("\"coins\":0", prefs);

				game.Type("key escape");
				// After 2500 more coins, the gems upgrade's next value is formatted in the current
				// culture, hence 1,5% with a decimal comma.
				Give(2500, 0);
				game.Type("press NewUpgradePanel#2.Button");
				Assert.Contains("Canvas/MainHUD/Panels/Content/UpgradesPage/Upgrades/Gems/Next: 1,5%", game.Texts());
				Assert.Empty(Engine.Errors);
			}
		} finally {
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void BottomPanelsSlideByButtonAndSwipeAndKeepTheirBadges() {
		using (GameRun game = new GameRun()) {
			GameControl control = GameControl.instance;
			// Read again on each call, as the container slides over several frames.
			System.Func<float> x = () => control.panelsContainer.anchoredPosition.x;
			Assert.True(control.storeNotification.enabled);
			Give(500, 0);
			game.Type("press GameControl.Skins");
			Engine.Run(0.5f);
			// Panels sit 1080 apart: skins at 2160, chefs at 1080, quests at 0 and upgrades at
			// -1080.
			Assert.Equal(2160f, x());
			// The badge at index 3 is on while the skins panel is open and off once another panel
			// has been chosen.
			Assert.True(control.menuNotifications[3].enabled);
			Assert.Equal(control.menuButtonsIconColorSelected, control.menuButtonsIcons[0].color);

			game.Type("press GameControl.Upgrades");
			Engine.Run(0.5f);
			Assert.Equal(-1080f, x());
			Assert.False(control.menuNotifications[3].enabled);
			game.Type("press GameControl.Chefs");
			Engine.Run(0.5f);
			Assert.Equal(1080f, x());
			Assert.False(control.menuNotifications[3].enabled);

			// A swipe to the right goes one panel back, to the left one on.
			game.Type("drag DragController 300 900 800 900");
			Engine.Run(0.5f);
			// activePanel and the position move together: -2 at 2160 and -1 at 1080.
			Assert.Equal(-2, GameControl.activePanel);
			Assert.Equal(2160f, x());
			game.Type("drag DragController 800 900 300 900");
			Engine.Run(0.5f);
			Assert.Equal(-1, GameControl.activePanel);
			Assert.Equal(1080f, x());
			game.Type("press GameControl.Achievements");
			game.Type("press GameControl.Quests");
			Engine.Run(0.5f);
			// Of the two presses, only the last one decides the position, quests at 0.
			Assert.Equal(0f, x());

			game.Type("press GameControl.Store");
			game.Type("press StoreController.PackB");
			game.Type("press StoreController.Close");
			// Buying a pack clears the store badge that was on at the start.
			Assert.False(control.storeNotification.enabled);

			game.Type("press GameControl.Leaderboard");
			// Social.Calls records the calls made on it, and the leaderboard press adds
			// ShowLeaderboardUI last.
			Assert.Equal("ShowLeaderboardUI", Social.Calls.Last());
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void BackKeyOnTheBareMenuAsksToExit() {
		using (GameRun game = new GameRun()) {
			game.Type("key escape");
			Assert.Contains("GameControl/exitPopupContainer/ExitPopup(Clone)/Question: Exit the game?", game.Texts());
			game.Type("press ExitPopup.No");
			Assert.False(Shows(game, "GameControl/exitPopupContainer/"));
			game.Type("key escape");
			game.Type("press ExitPopup.Yes");
			// Yes only asks the engine to quit, and the test reads that request flag.
			Assert.True(Engine.QuitRequested);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void BackKeyStackTopmostFirstSkipsClosedScreensAndDropsDestroyedOnes() {
		using (GameRun game = new GameRun()) {
			game.Type("press GameControl.Store");
			// The locked chef's popup opens over the store, so the back key meets the popup, then
			// the store, then the menu.
			game.Type("press ChefsUI#2.Click");
			// The topmost screen answers and is dropped; the one below stays open.
			game.Type("key escape");
			Assert.False(Shows(game, "Canvas/PopupCanvas/"));
			Assert.True(Shows(game, "Canvas/Store/"));

			// Closed by its own button, the store stays on the stack but is skipped: the menu
			// below (which is kept, as it answers false) asks to exit.
			game.Type("press StoreController.Close");
			game.Type("key escape");
			Assert.False(Shows(game, "Canvas/Store/"));
			Assert.True(Shows(game, "GameControl/exitPopupContainer/"));
			game.Type("key escape");
			Assert.False(Shows(game, "GameControl/exitPopupContainer/"));

			// An exit popup destroyed by its button is dropped: the next back opens a new one.
			game.Type("key escape");
			game.Type("press ExitPopup.No");
			game.Type("key escape");
			// Exactly one ExitPopup is left in the scene: the destroyed one is gone and the new
			// one took its place.
			Assert.Single(Engine.SceneObjects(), g => g.GetComponent<ExitPopup>() != null);
			Assert.True(Shows(game, "GameControl/exitPopupContainer/"));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void ShareFromTheMenuPaysTheDailyGemForAJustBoughtRestaurant() {
		using (GameRun game = new GameRun()) {
			// Exactly the 15-gem price, so buying the restaurant leaves 0 and the share gem then
			// makes 1.
			Give(0, 15);
			game.Type("drag MainMenuController 700 900 400 900");
			Engine.Run(1f);
			game.Type("press GameControl.PlayButton");
			Engine.Run(1f);
			Assert.True(MainMenuController.instance.shareGem.enabled);

			game.Type("press GameControl.Share");
			Engine.Run(1f);
			Assert.StartsWith("come and cook with me! | ", NativeShare.LastShare.Text);
			// Leaving the app and coming back is when the share gem is paid.
			game.Type("focus off");
			game.Type("focus on");
			Assert.Equal(1, GeneralStats.hardCoins.content);
			Assert.False(MainMenuController.instance.shareGem.enabled);
			Assert.Contains("\"dailyShareGemClaimed\":1", game.SavedPrefs());

			// Cleared so the second share can be seen to happen, while it pays no second gem on
			// the same day.
			NativeShare.LastShare = null;
			game.Type("press GameControl.Share");
			Engine.Run(1f);
			game.Type("focus off");
			game.Type("focus on");
			Assert.NotNull(NativeShare.LastShare);
			Assert.Equal(1, GeneralStats.hardCoins.content);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void AfterTheFirstOrderTheCrossPromotionComesBeforeTheCalendarOrTheIntro() {
		using (GameRun first = new GameRun()) {
			Assert.True(MainMenuController.finishedAnimation);
			// One completed order is enough for the next start to open with the cross-promotion
			// popup and hold back the menu intro.
			Engine.Do(() => GeneralStats.ordersCompleted.SetValue(1));
			Engine.Frame();
			using (GameRun second = new GameRun(first.Data)) {
				Assert.Contains("Canvas/SailorCatsPopup/Download/Label: Download", second.Texts());
				Assert.False(MainMenuController.finishedAnimation);
				second.Type("press GameControl.SailorCatsDownload");
				second.Type("press GameControl.SailorCatsBack");
				Assert.False(Shows(second, "Canvas/SailorCatsPopup/"));
				Assert.True(Shows(second, "Canvas/Calendar/"));
			}
			// The calendar showed today: the back key on the popup goes on to the intro.
			using (GameRun third = new GameRun(first.Data)) {
				Assert.True(Shows(third, "Canvas/SailorCatsPopup/"));
				third.Type("key escape");
				Engine.Run(1f);
				Assert.False(Shows(third, "Canvas/SailorCatsPopup/"));
				Assert.False(Shows(third, "Canvas/Calendar/"));
				Assert.True(MainMenuController.finishedAnimation);
				Assert.Empty(Engine.Errors);
			}
		}
	}

	[Fact]
	public void MenuRulesPricesMaxedLevelsAndTapsWhileTheCarouselMoves() {
		using (GameRun game = new GameRun()) {
			MainMenuController menu = MainMenuController.instance;
			// Exactly the price unlocks; one gem less opens the store.
			Give(0, 14);
			game.Type("drag MainMenuController 700 900 400 900");
			Engine.Run(1f);
			game.Type("press GameControl.PlayButton");
			Assert.False(GeneralStats.unlockedRestaurants.prefs[1].content);
			Assert.Equal(14, GeneralStats.hardCoins.content);
			game.Type("press StoreController.Close");
			Give(0, 1);
			game.Type("press GameControl.PlayButton");
			Assert.True(GeneralStats.unlockedRestaurants.prefs[1].content);
			Assert.Equal(0, GeneralStats.hardCoins.content);

			// The last level of an upgrade hides its button.
			Engine.Do(() => GeneralStats.timeUpgradeLvl.SetValue(GeneralStats.timeUpgrades.Length - 2));
			Give(20000, 0);
			game.Type("press NewUpgradePanel#0.Button");
			Assert.Equal(0, GeneralStats.coins.content);
			Assert.False(Shows(game, "Canvas/MainHUD/Panels/Content/UpgradesPage/Upgrades/Time/Button/"));
			Assert.Contains("Canvas/MainHUD/Panels/Content/UpgradesPage/Upgrades/Time/Final: Cooking time: 30s", game.Texts());

			// A chef tap while the carousel moves is ignored; once it settles it is taken.
			Engine.Do(() => GeneralStats.chefs[5].Unlock());
			// A short 20-pixel drag sets the carousel moving; a tap straight after leaves slot 1
			// as it was, and after a second of settling the same tap equips chef 1 there.
			game.Type("drag MainMenuController 500 900 520 900");
			game.Type("press ChefsUI#1.Click");
			Assert.Equal(0, GeneralStats.chefsEquipped.prefs[1].content);
			Engine.Run(1f);
			game.Type("press ChefsUI#1.Click");
			Assert.Equal(1, GeneralStats.chefsEquipped.prefs[1].content);

			// A tap during a drag does not change the page.
			Engine.Do(() => {
				// A drag begun and moved but never ended, then a click: the click is ignored and
				// selectedPage stays 1.
				PointerEventData data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = new Vector2(540, 900) };
				menu.OnBeginDrag(data);
				data.position = new Vector2(560, 900);
				menu.OnDrag(data);
				menu.OnPointerClick(new PointerEventData(EventSystem.current) { position = new Vector2(972, 816) });
			});
			Assert.Equal(1, menu.selectedPage);

			// With page skipping on, a short swipe turns one page and a long one two.
			Engine.Run(1f);
			// Set directly on the controller: a 150-pixel swipe then goes from page 1 to 2, and a
			// 300-pixel one from 2 to 4.
			menu.skipScreen = true;
			game.Type("drag MainMenuController 700 900 550 900");
			Assert.Equal(2, menu.selectedPage);
			game.Type("drag MainMenuController 700 900 400 900");
			Assert.Equal(4, menu.selectedPage);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void ADragTwoPagesBackLeavesFiveChefsInTheCarousel() {
		using (GameRun game = new GameRun()) {
			MainMenuController menu = MainMenuController.instance;
			// Held past half a page on, the right-most chef stays at the right end.
			Engine.Do(() => {
				// A drag of 520 pixels to the left, past half a page, held without being ended.
				PointerEventData data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = new Vector2(800, 900) };
				menu.OnBeginDrag(data);
				data.position = new Vector2(280, 900);
				menu.OnDrag(data);
			});
			// Some child of the container sits at the fifth position marker, index 4.
			Assert.Contains(Enumerable.Range(0, menu.chefsContainer.childCount), i => menu.chefsContainer.GetChild(i).localPosition == menu.characterPositions[4].localPosition);
			game.Type("drag MainMenuController 400 900 700 900");
			// A second swipe while the first one still slides, held two pages on.
			Engine.Do(() => {
				// A full 1080-pixel drag to the right, begun while the previous swipe still
				// slides; one frame later the container still holds exactly five chefs.
				PointerEventData data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = new Vector2(0, 900) };
				menu.OnBeginDrag(data);
				data.position = new Vector2(1080, 900);
				menu.OnDrag(data);
			});
			Engine.Frame();
			Assert.Equal(5, menu.chefsContainer.childCount);
			Assert.Empty(Engine.Errors);
		}
	}
}
