/*
 * Drives the running game through its skins screens in xUnit tests. Each test opens a GameRun,
 * seeds coins, gems and owned skins through Had, then presses buttons, types swipes or moves
 * focus. It then checks the live stats, the on-screen texts and the prefs the device saved. The
 * static helpers read state the same way for every test, and Engine.Run or LeaveAndComeBack
 * advances time or focus so that delayed work and return handlers finish before the assertions.
 * Every test ends by checking that the engine logged no errors.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

public class SkinsTests {

	/// <summary>The tile of the skins panel that shows that skin.</summary>
	static SkinPanel Tile(int id) {
		// Searches the panels of every page but keeps only active ones, so a hidden panel with the
		// same skinID is skipped; First throws if no visible tile shows the skin.
		return SkinsController.instance.menuPages.SelectMany(p => p.panels).First(t => t.skinID == id && t.gameObject.activeSelf);
	}

	static SkinsPopupController Popup {
		get { return SkinsController.instance.popup; }
	}

	static int Equipped {
		// Each chef keeps its own equipped slot, so the current chef's index picks it; -1 means no
		// skin, as the first test shows.
		get { return GeneralStats.skinsEquipped.prefs[GameControl.instance.chef.index].content; }
	}

	/// <summary>Progress the game had before (skins won, money earned), shown as the menu shows it.</summary>
	static void Had(int coins, int gems, params int[] newSkins) {
		// Runs inside the engine, and each seeded skin gets both the unlocked and the new flag, so
		// it shows the new mark.
		Engine.Do(() => {
			GeneralStats.coins.SetValue(coins, false);
			GeneralStats.hardCoins.SetValue(gems, false);
			foreach (int id in newSkins) {
				GeneralStats.skinsUnlocked.prefs[id].SetValue(true, false);
				GeneralStats.newSkinsUnlocked.prefs[id].SetValue(true, false);
			}
			// Without these refreshes the menu would still show the old values; the frame after
			// the block lets them draw.
			SkinsController.instance.RefreshPanels();
			GameControl.instance.RefreshCoins();
			GameControl.instance.RefreshNotified();
		});
		Engine.Frame();
	}

	/// <summary>An int as the device saved it in prefs.json.</summary>
	static int Saved(GameRun game, string key) {
		// Booleans are saved as ints, so an owned skin reads 1 and a cleared flag reads 0;
		// GetProperty throws if the key was never saved.
		using (JsonDocument prefs = JsonDocument.Parse(game.SavedPrefs())) {
			return prefs.RootElement.GetProperty("ints").GetProperty(key).GetInt32();
		}
	}

	static void LeaveAndComeBack() {
		// Losing and regaining focus runs the game's return handlers, which grant follow and
		// rating skins; the frame lets their results apply.
		Engine.Focus(false);
		Engine.Focus(true);
		Engine.Frame();
	}

	[Fact]
	public void AnOwnedSkinIsPutOnTheChefAndTakenOff() {
		using (GameRun game = new GameRun()) {
			// Skin 4 is owned and new, with no money.
			Had(0, 0, 4);
			// An extra part of the chef that skin 4 hides.
			CharacterPart part = null;
			Engine.Do(() => {
				part = GameControl.instance.chef.gameObject.AddComponent<CharacterPart>();
				part.hideInSkins = new[] { 4 };
				GameControl.instance.chef.extraParts = new[] { part };
			});
			game.Press(() => GameControl.instance.Skins());
			game.Press(() => Tile(4).Button());
			// Pressing an owned tile equips it and clears its new flag in the same press.
			Assert.Equal(4, Equipped);
			Assert.False(GeneralStats.newSkinsUnlocked.prefs[4].content);
			// Skin 4 is a full-body suit: the chef's own eyes are hidden under it.
			Assert.False(GameControl.instance.chef.skinBehindEyes.enabled);
			Assert.False(part.rend.enabled);
			Assert.True(Tile(4).tick.enabled);
			Assert.Equal(4, Saved(game, "skinsEquipped/" + GameControl.instance.chef.index));

			// Removing the skin sets the slot to -1 and undoes every hiding and the tick.
			game.Press(() => SkinsController.instance.RemoveSkin());
			Assert.Equal(-1, Equipped);
			Assert.True(GameControl.instance.chef.skinBehindEyes.enabled);
			Assert.True(part.rend.enabled);
			Assert.False(Tile(4).tick.enabled);
			Assert.Equal(-1, Saved(game, "skinsEquipped/" + GameControl.instance.chef.index));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void ASkinIsBoughtWithCoinsOrGemsAndTooLittleOpensTheStore() {
		using (GameRun game = new GameRun()) {
			// With 600 coins and 10 gems, skin 0 costs 500 coins (600 to 100) and skin 1 costs 10
			// gems (10 to 0), so 100 coins cannot pay for skin 2.
			Had(600, 10);
			game.Press(() => GameControl.instance.Skins());
			game.Press(() => Tile(0).Button());
			Assert.True(Popup.gameObject.activeSelf);
			Assert.Contains("Canvas/PopupCanvas/SkinPopup/Description: Unlock this skin", game.Texts());
			game.Press(() => Popup.Button());
			Assert.False(Popup.gameObject.activeSelf);
			Assert.True(GeneralStats.skinsUnlocked.prefs[0].content);
			Assert.Equal(0, Equipped);
			Assert.Contains("Canvas/MainHUD/Coins/CoinsBox/Coins: 100", game.Texts());

			game.Press(() => Tile(1).Button());
			game.Press(() => Popup.Button());
			Assert.Equal(1, Equipped);
			Assert.Equal(0, GeneralStats.hardCoins.content);

			game.Press(() => Tile(2).Button());
			game.Press(() => Popup.Button());
			// Too little money opens the store instead of buying, and leaves ownership and the
			// equipped skin unchanged.
			Assert.True(StoreController.instance.gameObject.activeSelf);
			Assert.False(GeneralStats.skinsUnlocked.prefs[2].content);
			Assert.Equal(1, Equipped);
			Assert.Equal(100, Saved(game, "coins"));
			Assert.Equal(0, Saved(game, "hardCoins"));
			Assert.Equal(1, Saved(game, "skinsUnlocked/0"));
			Assert.Equal(1, Saved(game, "skinsUnlocked/1"));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void TheStoresSkinOfTheDayIsBoughtWithGemsCelebratedAndSharedForAGemOnce() {
		using (GameRun game = new GameRun()) {
			// 15 gems is short of the 20-gem price, so the price shows red and the buy button
			// keeps the popup open with nothing bought.
			Had(0, 15);
			game.Press(() => GameControl.instance.Store());
			int skin = GeneralStats.storeSkin.content;
			Assert.InRange(skin, 0, 39);
			game.Press(() => StoreController.instance.SkinButton());
			Assert.Contains("Canvas/PopupCanvas/SkinPopup/Buy/Price: 20", game.Texts());
			Assert.Equal(Color.red, Popup.priceText.color);
			game.Press(() => Popup.Button());
			Assert.True(Popup.gameObject.activeSelf);
			Assert.False(GeneralStats.skinsUnlocked.prefs[skin].content);

			// With 25 gems the buy takes 20 and leaves 5, then marks the skin new and shows the
			// celebration popup.
			Had(0, 25);
			game.Press(() => Popup.Button());
			Assert.False(Popup.gameObject.activeSelf);
			Assert.Equal(5, GeneralStats.hardCoins.content);
			Assert.True(GeneralStats.skinsUnlocked.prefs[skin].content);
			Assert.True(GeneralStats.newSkinsUnlocked.prefs[skin].content);
			Assert.Contains("Canvas/PopupCanvas/NewSkinPopup/Title: New skin!", game.Texts());

			NewSkinPopupController won = QuestController.instance.skinPopup;
			// Shares twice, each with time and a focus return to finish; the gem is granted once,
			// so gems go from 5 to only 6.
			for (int i = 0; i < 2; i++) {
				game.Press(() => won.Share());
				Engine.Run(1f);
				LeaveAndComeBack();
			}
			Assert.Equal(6, GeneralStats.hardCoins.content);
			Assert.True(GeneralStats.dailyShareGemClaimed.content);
			Assert.Contains("design Share:Skin:" + skin + " 1", GameAnalytics.Events);
			game.Press(() => won.Close());
			Assert.False(won.gameObject.activeSelf);
			Assert.Equal(6, Saved(game, "hardCoins"));
			Assert.Equal(1, Saved(game, "skinsUnlocked/" + skin));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void FollowAndInstallSkinsAreGrantedOnComingBack() {
		using (GameRun game = new GameRun()) {
			game.Press(() => GameControl.instance.Skins());
			game.Press(() => Tile(55).Button());
			Assert.Contains("Canvas/PopupCanvas/SkinPopup/Description: Follow our news page to get this skin", game.Texts());
			Assert.Contains("Canvas/PopupCanvas/SkinPopup/Get/Label: Follow", game.Texts());
			game.Press(() => Popup.Button());
			// Following and then coming back unlocks and equips 55 without a new mark, and closes
			// the popup.
			LeaveAndComeBack();
			Assert.True(GeneralStats.skinsUnlocked.prefs[55].content);
			Assert.False(GeneralStats.newSkinsUnlocked.prefs[55].content);
			Assert.Equal(55, Equipped);
			Assert.False(Popup.gameObject.activeSelf);

			game.Press(() => Tile(40).Button());
			Assert.Contains("Canvas/PopupCanvas/SkinPopup/Get/Label: Get it", game.Texts());
			game.Press(() => Popup.Button());
			LeaveAndComeBack();
			// Unlike following, pressing Get it and coming back does not unlock skin 40 by itself.
			Assert.False(GeneralStats.skinsUnlocked.prefs[40].content);
			// The web functions say both other games are installed; a return after more than
			// 150 seconds away asks them.
			Engine.Serve(Octahedron.sailorCheck.Replace("{0}", Octahedron.gc_id.content), "1");
			Engine.Serve(Octahedron.hopCheck2.Replace("{0}", Octahedron.rd_id.content), "1");
			// Calls the unlock check directly; the one-second run lets the served answers arrive.
			Engine.Do(() => Octahedron.CheckUnlocks(() => GameControl.instance.CheckUnlocks()));
			Engine.Run(1f);
			Assert.True(GeneralStats.skinsUnlocked.prefs[40].content);
			Assert.True(GeneralStats.skinsUnlocked.prefs[41].content);
			// Skin 40, the one asked for, is equipped and not marked new, while 41, granted with
			// it, keeps its mark.
			Assert.Equal(40, Equipped);
			Assert.False(GeneralStats.newSkinsUnlocked.prefs[40].content);
			Assert.True(GeneralStats.newSkinsUnlocked.prefs[41].content);
			Assert.False(Popup.gameObject.activeSelf);
			Assert.Equal(1, Saved(game, "skinsUnlocked/41"));
			Assert.Equal(40, Saved(game, "skinsEquipped/" + GameControl.instance.chef.index));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void ASwipeTurnsTheSkinPagesUpToTheLastAndThePageLeftLosesItsNewMarks() {
		using (GameRun game = new GameRun()) {
			Had(0, 0, 3, 8);
			game.Press(() => GameControl.instance.Skins());
			// Dragging left by 500 pixels moves one page of 1080. Skin 3 loses its mark because
			// page 0 was left, while skin 8, on the page now shown, keeps it.
			game.Type("drag ScreenSwipe 800 900 300 900");
			Engine.Run(1f);
			Assert.Equal(-1080f, SkinsController.instance.pagesController.content.localPosition.x);
			Assert.False(GeneralStats.newSkinsUnlocked.prefs[3].content);
			Assert.True(GeneralStats.newSkinsUnlocked.prefs[8].content);
			// Coming back to page 0 leaves page 1, which clears skin 8's mark and saves it as 0.
			game.Type("drag ScreenSwipe 300 900 800 900");
			Engine.Run(1f);
			Assert.Equal(0f, SkinsController.instance.pagesController.content.localPosition.x);
			Assert.Equal(0, Saved(game, "newSkinsUnlocked/8"));
			// One drag per page is more than needed, yet the pages stop at the last.
			for (int i = 0; i < SkinsController.instance.menuPages.Length; i++) {
				game.Type("drag ScreenSwipe 800 900 300 900");
			}
			Engine.Run(1f);
			Assert.Equal(-1080f * (SkinsController.instance.menuPages.Length - 1), SkinsController.instance.pagesController.content.localPosition.x);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void PricesPopupStepsNewMarksAndTheRatingSkin() {
		using (GameRun game = new GameRun()) {
			// Seeds 1000 coins, 12 gems and new skins 3 and 41.
			Had(1000, 12, 3, 41);
			game.Press(() => GameControl.instance.Skins());
			// Prices: white when affordable in the skin's currency, red when not; skins earned
			// outside the store are free or seasonal.
			Assert.Equal("1000", Tile(2).price.text);
			Assert.Equal(Color.white, Tile(2).price.color);
			// Skin 4 is red with 1000 coins because it costs 1500, as its popup shows further
			// down.
			Assert.Equal(Color.red, Tile(4).price.color);
			Assert.Equal(Color.white, Tile(5).price.color);
			Assert.Equal(Color.red, Tile(7).price.color);
			Assert.Equal("Free", Tile(40).price.text);
			Assert.Equal("Seasonal", Tile(43).price.text);

			// The new marks: the panel opens on the first page with a new skin, and leaving it
			// clears only the marks of the page shown last.
			Engine.Run(1f);
			// The panel opens on page 0 because skin 3 is new there.
			Assert.Equal(0f, SkinsController.instance.pagesController.content.localPosition.x);
			game.Press(() => GameControl.instance.Quests());
			Assert.False(GeneralStats.newSkinsUnlocked.prefs[3].content);
			Assert.True(GeneralStats.newSkinsUnlocked.prefs[41].content);
			// The menu dot stays on while any skin still has its new mark.
			Assert.True(GameControl.instance.menuNotifications[0].enabled);
			game.Press(() => GameControl.instance.Skins());
			Engine.Run(1f);
			// -5400 is page index 5 at 1080 per page, the page of skin 41, the only new skin left.
			Assert.Equal(-5400f, SkinsController.instance.pagesController.content.localPosition.x);
			game.Press(() => GameControl.instance.Chefs());
			Assert.False(GeneralStats.newSkinsUnlocked.prefs[41].content);
			Assert.False(GameControl.instance.menuNotifications[0].enabled);

			// The popup steps through the skins still locked, round the end of the list.
			game.Press(() => GameControl.instance.Skins());
			game.Press(() => Tile(39).Button());
			// Next skips skin 41, which is owned, so the steps go 39, 40, 42.
			game.Press(() => Popup.Next());
			Assert.Equal(40, Popup.GetActualSkin());
			game.Press(() => Popup.Next());
			Assert.Equal(42, Popup.GetActualSkin());
			game.Press(() => Tile(58).Button());
			// From 58 Next wraps round to 0, and Prev wraps back to 58.
			game.Press(() => Popup.Next());
			Assert.Equal(0, Popup.GetActualSkin());
			game.Press(() => Popup.Prev());
			Assert.Equal(58, Popup.GetActualSkin());
			Engine.Key(KeyCode.Escape);
			Engine.Run(0.1f);
			Assert.False(Popup.gameObject.activeSelf);

			// The popup shows the skin's own price, also right after the store's skin offer.
			game.Press(() => GameControl.instance.Store());
			// The store's offer puts its own price in the shared popup, so opening from a tile
			// must replace it.
			game.Press(() => StoreController.instance.SkinButton());
			game.Press(() => Popup.Close());
			game.Press(() => StoreController.instance.Close());
			game.Press(() => Tile(2).Button());
			Assert.Equal("1000", Popup.priceText.text);
			// Next skips owned skin 3 and lands on skin 4 at 1500.
			game.Press(() => Popup.Next());
			Assert.Equal("1500", Popup.priceText.text);
			game.Press(() => Popup.Close());

			// Skin 42 asks for a rating instead; rating earns it on coming back.
			game.Press(() => Tile(42).Button());
			// The usual popup stays closed and the rating popup opens in its place.
			Assert.False(Popup.gameObject.activeSelf);
			Assert.True(SkinsController.instance.rateUsPopup.gameObject.activeSelf);
			game.Press(() => SkinsController.instance.rateUsPopup.Rate());
			// Rating and then coming back unlocks and equips 42 and closes the rating popup.
			LeaveAndComeBack();
			Assert.True(GeneralStats.skinsUnlocked.prefs[42].content);
			Assert.Equal(42, Equipped);
			Assert.False(SkinsController.instance.rateUsPopup.gameObject.activeSelf);
			Assert.Empty(Engine.Errors);
		}
	}
}
