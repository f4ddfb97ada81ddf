/*
 * Each test starts a GameRun and presses the same handlers the buttons call. It advances the clock
 * with Engine.Run or Engine.Frame. It then reads the visible texts, the GeneralStats values, the
 * saved prefs and the ads recorded in IronSource.Shown. The store's own buy handlers are refused,
 * while UnityPurchasing.DeliverPaid grants a purchase. Remote switches and the interstitial
 * cooldown are set with Engine.Serve or the remote config before the menu is reached, so those
 * tests pass toMenu: false and call UntilInput. Every test ends by checking that Engine.Errors is
 * empty.
 */
using System.IO;
using System.Linq;
using Belnoren;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// The store, its daily offers, purchases through the billing stand-in, restore, the ads and the
/// coins popup, driven through the handlers the store's and popups' buttons call.
/// </summary>
public class StoreTests {

	[Fact]
	public void StoreShowsTheDaysOffersAndPricesAndClosesOnBack() {
		using (GameRun game = new GameRun()) {
			game.Press(() => GameControl.instance.Store());
			var texts = game.Texts();
			Assert.Contains("Canvas/Store/Content/FreeGems: 1 Gems", texts);
			// The free coins amount depends on the pack selected for the day, so it is read from
			// packBQtys rather than fixed.
			Assert.Contains("Canvas/Store/Content/FreeCoins: " + StoreController.packBQtys[GeneralStats.packBselected.content].content + " Coins", texts);
			Assert.Contains("Canvas/Store/Content/Gems2: 150 Gems", texts);
			Assert.Contains("Canvas/Store/Content/GemsPrice2: $0.99", texts);
			Assert.Contains("Canvas/Store/Content/AllRestaurants/Price: $0.99", texts);
			Assert.Contains("Canvas/Store/Content/Skin/Buy/Price: 20", texts);
			// While the store is open, the main HUD's coin counter is hidden. It returns once
			// Escape closes the store.
			Assert.DoesNotContain(texts, t => t.StartsWith("Canvas/MainHUD/Coins/"));

			Engine.Key(KeyCode.Escape);
			Engine.Run(0.1f);
			Assert.False(StoreController.instance.gameObject.activeSelf);
			// The counter shows 0: opening and closing the store granted nothing.
			Assert.Contains("Canvas/MainHUD/Coins/CoinsBox/Coins: 0", game.Texts());
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void VideoGemAndFreeCoinsArePaidOnceAndFlyToTheCounters() {
		using (GameRun game = new GameRun()) {
			game.Press(() => GameControl.instance.Store());
			game.Press(() => StoreController.instance.PackA());
			Engine.Run(2f);
			// The second press pays nothing. Only one rewarded video is recorded, and the gem
			// total stays at 1.
			game.Press(() => StoreController.instance.PackA());
			Engine.Run(2f);
			Assert.Equal(new[] { "rewardedvideo" }, IronSource.Shown);
			Assert.Equal(1, GeneralStats.hardCoins.content);
			Assert.Contains("Canvas/Store/Coins/GemsBox/Gems: 1", game.Texts());

			int coins = StoreController.packBQtys[GeneralStats.packBselected.content].content;
			game.Press(() => StoreController.instance.PackB());
			// The stat gets the full amount at once, while the on-screen counter catches up as the
			// coins fly.
			Assert.Equal(coins, GeneralStats.coins.content);
			// After 0.3 s, the first pooled coin must be closer to the store's coin counter than
			// when it started.
			Transform target = StoreController.instance.coinsController.coinsTransform[0];
			Transform coin = CoinsPool.instance.transform.GetChild(0);
			Vector2 before = coin.position - target.position;
			Engine.Run(0.3f);
			Assert.True(((Vector2)(coin.position - target.position)).magnitude < before.magnitude);
			Engine.Run(0.5f);
			// The label reads "Coins: N", and the second word is N. After 0.8 s, N lies between 1
			// and coins minus 1, so counting is partway.
			int shown = int.Parse(game.Texts().First(t => t.StartsWith("Canvas/Store/Coins/CoinsBox/Coins: ")).Split(' ')[1]);
			Assert.InRange(shown, 1, coins - 1);
			// A soft refresh leaves a counter alone while coins are on their way.
			game.Press(() => StoreController.instance.coinsController.SoftRefresh());
			Assert.DoesNotContain("Canvas/Store/Coins/CoinsBox/Coins: " + coins, game.Texts());
			Engine.Run(2f);
			// A second PackB pays nothing, so the total stays at coins.
			game.Press(() => StoreController.instance.PackB());
			Assert.Equal(coins, GeneralStats.coins.content);
			Assert.Contains("Canvas/Store/Coins/CoinsBox/Coins: " + coins, game.Texts());
			// Both paid stats are already written to the saved prefs.
			Assert.Contains("\"hardCoins\":1", game.SavedPrefs());
			Assert.Contains("\"coins\":" + coins, game.SavedPrefs());
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void MoneyPurchasesAreRefusedAndGrantNothing() {
		using (GameRun game = new GameRun()) {
			game.Press(() => GameControl.instance.Store());
			// Standard error is redirected into a writer so the billing log can be read. The
			// finally block restores it, so later output goes to the console again.
			StringWriter billing = new StringWriter();
			TextWriter errors = System.Console.Error;
			System.Console.SetError(billing);
			try {
				// A for loop shares one i across iterations, so each press must run its action at
				// once for the indexes 0, 1 and 2 to reach BuyHardCoinsPack.
				for (int i = 0; i < 3; i++) {
					game.Press(() => StoreController.instance.BuyHardCoinsPack(i));
				}
				game.Press(() => StoreController.instance.BuyScenarioPack());
				Engine.Run(1f);
			} finally {
				System.Console.SetError(errors);
			}
			// With nothing paid, no gems, restaurant, noads flag or business analytics event
			// appears, and the store stays open.
			Assert.Contains("purchase of kawaiikitchen.hardcoins2 not paid", billing.ToString());
			Assert.Contains("purchase of kawaiikitchen.scenariopack not paid", billing.ToString());
			Assert.Equal(0, GeneralStats.hardCoins.content);
			Assert.False(GeneralStats.unlockedRestaurants.prefs[1].content);
			Assert.False(Publi.noadsPref.content);
			Assert.True(StoreController.instance.gameObject.activeSelf);
			Assert.DoesNotContain(GameAnalyticsSDK.GameAnalytics.Events, e => e.Contains("business"));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void PaidPurchasesGrantTheirContentAndRemoveAds() {
		using (GameRun game = new GameRun()) {
			game.Press(() => GameControl.instance.Store());
			for (int i = 0; i < 3; i++) {
				UnityPurchasing.DeliverPaid("kawaiikitchen.hardcoins" + i);
			}
			Engine.Run(2f);
			// The three packs add 25, 60 and 150 gems, 235 in all. A paid gem pack also removes
			// ads while leaving the store open.
			Assert.Equal(25 + 60 + 150, GeneralStats.hardCoins.content);
			Assert.True(Publi.noads);
			Assert.True(StoreController.instance.gameObject.activeSelf);

			// Unlike the gem packs, the scenario pack unlocks every restaurant and closes the
			// store after one frame.
			UnityPurchasing.DeliverPaid("kawaiikitchen.scenariopack");
			Engine.Frame();
			Assert.All(GeneralStats.unlockedRestaurants.prefs, p => Assert.True(p.content));
			Assert.False(StoreController.instance.gameObject.activeSelf);
			Assert.Contains("\"noads\":1", game.SavedPrefs());
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void CalendarCollectAllIsPaidOnlyByTheStore() {
		using (GameRun game = new GameRun()) {
			// Playing a round and going back reaches the special event. Its second panel holds
			// collect all.
			game.PlayFirstRound();
			game.Press(() => GameControl.instance.SailorCatsBack());
			game.Press(() => SpecialEventController.instance.SecondPanel());
			// Pressing CollectAll alone advances nothing. Progression stays at 0, and the panel
			// stays open until the purchase is delivered.
			game.Press(() => SpecialEventController.instance.CollectAll());
			Engine.Run(1f);
			Assert.Equal(0, GeneralStats.specialEventProgression.content);
			Assert.True(SpecialEventController.instance.gameObject.activeSelf);

			int coins = GeneralStats.coins.content;
			UnityPurchasing.DeliverPaid("kawaiikitchen.collectall");
			// The delivered purchase sets progression to 4 and pays the first prize's coins. It
			// also unlocks the month's skin, looked up with a zero-based index (March is index 2),
			// and a coins popup replaces the event panel.
			Assert.Equal(4, GeneralStats.specialEventProgression.content);
			Assert.Equal(coins + SpecialEventController.prizesQty[0].content, GeneralStats.coins.content);
			Assert.True(GeneralStats.skinsUnlocked.prefs[SpecialEventController.monthToSkinId[System.DateTime.Today.Month - 1]].content);
			Assert.True(QuestController.instance.coinsPopup.gameObject.activeSelf);
			Assert.False(SpecialEventController.instance.gameObject.activeSelf);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void RestoreFromOptionsGivesBackOnlyPaidNonConsumables() {
		using (GameRun game = new GameRun()) {
			game.Press(() => GameControl.instance.OptionsMenu());
			game.Press(() => OptionsPanel.instance.RestorePurchases());
			Engine.Run(1f);
			// With nothing paid, restore grants neither noads nor a restaurant.
			Assert.False(Publi.noadsPref.content);
			Assert.False(GeneralStats.unlockedRestaurants.prefs[1].content);

			UnityPurchasing.DeliverPaid("kawaiikitchen.hardcoins0");
			UnityPurchasing.DeliverPaid("kawaiikitchen.scenariopack");
			game.Press(() => OptionsPanel.instance.RestorePurchases());
			Engine.Run(1f);
			// Business events count grants. hardcoins0 appears once because restore does not
			// repeat a consumable. scenariopack appears twice: once on delivery and once on
			// restore.
			var paid = GameAnalyticsSDK.GameAnalytics.Events.Where(e => e.Contains("business")).ToList();
			Assert.Equal(1, paid.Count(e => e.Contains("hardcoins0")));
			Assert.Equal(2, paid.Count(e => e.Contains("scenariopack")));
			// The 25 gems come from the single delivery of pack 0; restore added none.
			Assert.Equal(25, GeneralStats.hardCoins.content);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void InterstitialShowsAfterTheSecondRound() {
		using (GameRun game = new GameRun()) {
			game.PlayFirstRound();
			// The first round ends without an interstitial.
			Assert.Empty(IronSource.Shown);
			game.Press(() => GameControl.instance.PlayButton());
			game.EndRound();
			Assert.Equal(new[] { "interstitial" }, IronSource.Shown);
			Engine.Run(1f);
			// The saved analytics count of interstitials is 1.
			Assert.Contains("\"analytics_total_adInterstitials\":1", game.SavedPrefs());
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void RemoteSwitchesAreReadFromTheBackend() {
		using (GameRun game = new GameRun(toMenu: false)) {
			// The served values are in place before UntilInput lets startup reach the backend.
			Engine.Serve(Publi.checkSwap, "1");
			Engine.Serve(Publi.checkRemoveInterstitials, "1");
			Engine.Serve(Publi_IronSource.checkKey, "remote-key");
			game.UntilInput();
			Assert.True(Publi.swapInterstitial.content);
			Assert.True(Publi.noads);
			// The key the backend returned is stored in PlayerPrefs under is_key.
			Assert.Equal("remote-key", PlayerPrefs.GetString("is_key"));

			// With the swap on, the free gem's ad is an interstitial; with ads removed, the store
			// drops its ads message and rounds show none.
			game.Press(() => GameControl.instance.Store());
			game.Press(() => StoreController.instance.PackA());
			Engine.Run(1f);
			Assert.Equal(new[] { "interstitial" }, IronSource.Shown);
			Assert.Equal(1, GeneralStats.hardCoins.content);
			Assert.False(StoreController.instance.adsMessage.activeSelf);
			// With ads removed, ShowInterstitial returns false.
			Assert.False(Publi.ShowInterstitial());

			Engine.Serve(Publi.checkRemoveInterstitials, "0");
			// A refresh reads the switch again, and 0 turns ads back on.
			game.Press(() => Publi.RefreshRemoveInterstitials());
			Engine.Run(1f);
			Assert.False(Publi.noads);
			Assert.Empty(Engine.Errors);

			// Saved: a later start that cannot reach the backend keeps what was read.
			using (GameRun again = new GameRun(game.Data)) {
				Assert.True(Publi.swapInterstitial.content);
				Assert.Equal("remote-key", PlayerPrefs.GetString("is_key"));
			}
		}
	}

	[Fact]
	public void CoinsPopupDoublesThroughAVideoAndCloses() {
		using (GameRun game = new GameRun()) {
			game.PlayFirstRound();
			game.Press(() => GameControl.instance.SailorCatsBack());
			int coins = GeneralStats.coins.content;
			// Collect pays 100 coins. The popup's own counter shows the new total.
			game.Press(() => SpecialEventController.instance.Collect());
			Engine.Run(2f);
			Assert.Contains("Canvas/PopupCanvas/CoinsPopup/Amount: 100 coins", game.Texts());
			Assert.Contains("Canvas/PopupCanvas/CoinsPopup/Coins/CoinsBox/Coins: " + (coins + 100), game.Texts());

			// The video adds another 100, doubling the prize, and then hides its button.
			game.Press(() => QuestController.instance.coinsPopup.VideoButton());
			Engine.Run(2f);
			Assert.Equal(coins + 200, GeneralStats.coins.content);
			Assert.Contains("Canvas/PopupCanvas/CoinsPopup/Coins/CoinsBox/Coins: " + (coins + 200), game.Texts());
			Assert.False(QuestController.instance.coinsPopup.videoButton.activeSelf);

			game.Press(() => QuestController.instance.coinsPopup.Close());
			Assert.False(GameControl.instance.popupCanvas.activeSelf);
			// After the popup closes, the HUD counter shows coins plus 200.
			Assert.Contains("Canvas/MainHUD/Coins/CoinsBox/Coins: " + (coins + 200), game.Texts());
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void OffersComeBackOnceADayWithANewPackAndSkin() {
		using (GameRun game = new GameRun()) {
			game.Press(() => GameControl.instance.Store());
			game.Press(() => StoreController.instance.PackB());
			// Remembers the day's pack, so the next day can be checked for a different one.
			int pack = GeneralStats.packBselected.content;
			// Initializing again on the same day leaves the taken pack unavailable.
			game.Press(() => StoreController.instance.Initialize());
			Assert.False(GeneralStats.packBAvailable.content);

			// The last session was yesterday.
			GeneralStats.lastSessionDay.SetValue(Tools.NowDays() - 1, false);
			game.Press(() => StoreController.instance.Initialize());
			Assert.True(GeneralStats.packAAvailable.content && GeneralStats.packBAvailable.content);
			Assert.NotEqual(pack, GeneralStats.packBselected.content);
			Assert.Contains(GeneralStats.storeSkin.content, QuestController.instance.GetLockedNormalSkins());
			Assert.True(StoreController.instance.skinPanel.activeSelf);

			// With every normal skin unlocked, the next new day has no skin to offer, so storeSkin
			// is -1 and the panel is hidden.
			foreach (int skin in QuestController.instance.GetLockedNormalSkins()) {
				GeneralStats.skinsUnlocked.prefs[skin].SetValue(true, false);
			}
			GeneralStats.lastSessionDay.SetValue(Tools.NowDays() - 1, false);
			game.Press(() => StoreController.instance.Initialize());
			Assert.Equal(-1, GeneralStats.storeSkin.content);
			Assert.False(StoreController.instance.skinPanel.activeSelf);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void InterstitialSkipsTheFirstRoundNoadsAndTheCooldown() {
		using (GameRun game = new GameRun(toMenu: false)) {
			// The cooldown comes from the remote config.
			Firebase.RemoteConfig.FirebaseRemoteConfig.SetValues(new System.Collections.Generic.Dictionary<string, object> { ["interstitialTime"] = 20 });
			game.UntilInput();
			Assert.Equal(20f, Publi.interstitialTime.content);
			// Each Back from the game over screen is a chance to show an interstitial.
			System.Action back = () => ClienchefsGameOverController.instance.Back();
			game.Press(back);
			// The first Back shows nothing, and the second shows one.
			Assert.Empty(IronSource.Shown);
			game.Press(back);
			Assert.Single(IronSource.Shown);
			// 15 s after the first ad, still inside the 20 s cooldown, Back shows nothing. At 25
			// s, it shows the second.
			Engine.Run(Publi.interstitialTime.content - 5f);
			game.Press(back);
			Assert.Single(IronSource.Shown);
			Engine.Run(10f);
			game.Press(back);
			Assert.Equal(2, IronSource.Shown.Count);

			// A rewarded ad restarts the cooldown too; a purchase removes interstitials.
			Engine.Run(Publi.interstitialTime.content + 1f);
			// The rewarded ad is the third entry. The Back right after it shows nothing, because
			// the cooldown starts again.
			game.Press(() => Publi.ShowRewardedAd(null, null, null));
			game.Press(back);
			Assert.Equal(3, IronSource.Shown.Count);
			Engine.Run(Publi.interstitialTime.content + 1f);
			// After another full cooldown, a delivered gem pack removes interstitials, so Back
			// shows none.
			UnityPurchasing.DeliverPaid("kawaiikitchen.hardcoins0");
			game.Press(back);
			Assert.Equal(3, IronSource.Shown.Count);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void RewardedAdPaysWhetherRewardOrCloseComesFirst() {
		using (GameRun game = new GameRun()) {
			// No network: the test raises the network's reward and close itself.
			game.Press(() => Publi.Initialize(new PubliNetwork[0]));
			int paid = 0, closed = 0;
			// Both orders run: reward then close, and close then reward. Each pays once, 2 in all.
			foreach (bool rewardFirst in new[] { true, false }) {
				Publi.ShowRewardedAd(() => paid++, null, () => closed++);
				if (rewardFirst) {
					Publi.RewardedVideoFinished();
				}
				Publi.RewardedVideoClose();
				if (!rewardFirst) {
					Publi.RewardedVideoFinished();
				}
			}
			Assert.Equal(2, paid);
			// Closed without a reward: the close action alone.
			closed = 0;
			Publi.ShowRewardedAd(() => paid++, null, () => closed++);
			Publi.RewardedVideoClose();
			Assert.Equal(2, paid);
			Assert.Equal(1, closed);
			Assert.Empty(Engine.Errors);
		}
	}
}
