/*
 * Drives the store screen and its daily free offers. Initialize first lets CheckDailyStore re-roll
 * the day's offers, then fills the labels from GeneralStats, server-configured amounts and
 * Purchases prices, and hides the banner once every restaurant is unlocked. Pack A grants hard
 * coins only after a rewarded ad, through PubliCallback. Pack B grants soft coins at once, in the
 * server-configured amount picked for the day. OnEnable hides the global coin display and Close
 * restores it. SoftInit must run before anything reads the static instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Belnoren;

public class StoreController : UI_Backable
{
	public Text freePackACoins;
	public GameObject freePackAButton;
	public GameObject adsMessage;
	public Image freePackACheck;
	public Image freePackANotif;

	public Text freePackBCoins;
	public GameObject freePackBButton;
	public Image freePackBCheck;
	public Image freePackBNotif;

	public Text[] coinsQty;
	public Text[] coinsPrice;
	public Text[] hardCoinsQty;
	public Text[] hardCoinsPrice;
	public GameObject banner;
	public Text bannerPrice;
	public CoinsController coinsController;
	public RectTransform storeRect;
	/// <summary>
	/// -1 means not measured yet; the full height is captured once, so the 383 reduction is always
	/// taken from the original height rather than compounding.
	/// </summary>
	float bigRectHeight = -1;

	public Text bannerRealPrice;

	public SpriteRenderer body, back, front, behindEyes;
	public SpriteRenderer[] hands;
	
	public Text skinPrice;
	public Image skinCheck;
	public GameObject skinBuyButton;

	public GameObject skinPanel;

	public GameObject[] offerObjects;

	public GameObject unlockAllButton;

	public static StoreController instance;

	/// <summary>
	/// Hard coins granted per rewarded ad; the same value feeds the label, the grant and the coin
	/// animation.
	/// </summary>
	int packAQty = 1;
	static ServerInt[] packBQtys_p;
	/// <summary>
	/// Defaults for the pack B amounts; the array length also fixes how many options the daily roll
	/// chooses among.
	/// </summary>
	static int[] packBQtys_original = new int[] { 50, 75, 100 };
	static ServerInt skinPriceQty_p;

	public void SoftInit()
	{
		instance = this;
	}

	/// <summary>
	/// Swaps the global coin display for the store's own; Close reverses this.
	/// </summary>
	void OnEnable()
	{
		GameControl.instance.coinsController.gameObject.SetActive(false);
		coinsController.Initialize("StoreOptions", 1);
	}

	/// <summary>
	/// Built on first access: entry i reads server key "packBQtys_i" with the matching default,
	/// e.g. "packBQtys_1" falls back to 75, and the array is then cached in the static field.
	/// </summary>
	public static ServerInt[] packBQtys
	{
		get
		{
			if (packBQtys_p == null)
			{
				packBQtys_p = new ServerInt[packBQtys_original.Length];
				for (int i = 0; i < packBQtys_p.Length; i++)
				{
					packBQtys_p[i] = ServerConfigs.GetVar("packBQtys_" + i, packBQtys_original[i]);
				}
			}
			return packBQtys_p;
		}
	}

	/// <summary>
	/// Lazily reads the skin price from server config, defaulting to 20, and caches it.
	/// </summary>
	public static ServerInt skinPriceQty
	{
		get
		{
			if (skinPriceQty_p == null)
			{
				skinPriceQty_p = ServerConfigs.GetVar("skinPriceQty", 20);
			}
			return skinPriceQty_p;
		}
	}

	/// <summary>
	/// Re-rolls when the stored day differs from today, when no pack B option has been chosen yet
	/// (-1), or when forced. Both free packs become available again. The pack B index is drawn from
	/// 0..Length-1 (0..2 with the defaults), with the current choice passed in a set. The store
	/// skin is a random locked normal skin, or -1 when none are locked.
	/// </summary>
	public void CheckDailyStore(bool force = false)
	{
		if (GeneralStats.lastSessionDay.content != Tools.NowDays() ||
			GeneralStats.packBselected.content == -1 ||
			force)
		{
			GeneralStats.packAAvailable.SetValue(true, false);
			GeneralStats.packBAvailable.SetValue(true, false);
			GeneralStats.lastSessionDay.SetValue(Tools.NowDays(), false);
			GeneralStats.packBselected.SetValue(GameControl.GiveMeANumber(0, packBQtys.Length - 1, new HashSet<int>() { GeneralStats.packBselected.content }), false);

			List<int> lockedIds = QuestController.instance.GetLockedNormalSkins();
			// Random.Range with int arguments excludes the upper bound, so every index of
			// lockedIds can be picked.
			GeneralStats.storeSkin.SetValue(lockedIds.Count == 0 ? -1 : lockedIds[Random.Range(0, lockedIds.Count)], false);
		}
	}

	public void Initialize(bool forceReset = false)
	{
		// Must run before the pack B label below, which indexes packBQtys with packBselected; the
		// check replaces a -1 selection first.
		CheckDailyStore(forceReset);
		RefreshSkinPanel();

		bool adsEnabled = !Publi.removeInterstitial.content && !Publi.noadsPref.content;
		if (adsMessage.activeSelf != adsEnabled)
		{
			adsMessage.SetActive(adsEnabled);
		}

		if (bigRectHeight < 0)
		{
			bigRectHeight = storeRect.rect.height;
		}

		// The banner stays only while at least one restaurant is locked.
		bool anyLocked = false;
		for (int i = 0; i < GeneralStats.unlockedRestaurants.prefs.Length; i++)
		{
			if (!GeneralStats.unlockedRestaurants.prefs[i].content)
			{
				anyLocked = true;
			}
		}
		if (!anyLocked)
		{
			banner.SetActive(false);
			storeRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, bigRectHeight - 383);
		}

		coinsController.SoftRefresh();

		freePackACoins.text = packAQty + " " + Localization.GetText("store_menu", 2);
		freePackBCoins.text = packBQtys[GeneralStats.packBselected.content].content + " " + Localization.GetText("store_menu", 1);
		freePackAButton.SetActive(GeneralStats.packAAvailable.content);
		freePackBButton.SetActive(GeneralStats.packBAvailable.content);

		freePackACheck.enabled = !GeneralStats.packAAvailable.content;
		freePackANotif.enabled = GeneralStats.packAAvailable.content;
		freePackBCheck.enabled = !GeneralStats.packBAvailable.content;
		freePackBNotif.enabled = GeneralStats.packBAvailable.content;

		bannerPrice.text = Purchases.instance.GetPrice("kawaiikitchen.scenariopackbig");
		bannerRealPrice.text = Purchases.instance.GetPrice("kawaiikitchen.scenariopack");

		// Fills the quantity and price label of each hard coin pack by the same index i.
		for (int i = 0; i < coinsQty.Length; i++)
		{
			hardCoinsQty[i].text = Purchases.hardCoinsQty[i].content + " " + Localization.GetText("store_menu", 2);
			hardCoinsPrice[i].text = Purchases.instance.GetHardCoinsPackPrice(i);
		}
	}

	/// <summary>
	/// Hides the panel when no store skin was rolled. Otherwise it builds the preview from
	/// SkinsController's per-part dictionaries, keyed by skin id, with both hands sharing the arm
	/// sprite. An unlocked skin shows the check; a locked one shows the buy button and price.
	/// Objects are toggled only when their state differs.
	/// </summary>
	public void RefreshSkinPanel()
	{
		if (GeneralStats.storeSkin.content < 0)
		{
			if (skinPanel.activeSelf)
			{
				skinPanel.SetActive(false);
			}
		}
		else
		{
			if (!skinPanel.activeSelf)
			{
				skinPanel.SetActive(true);
			}

			int skinId = GeneralStats.storeSkin.content;

			body.sprite = SkinsController.instance.skinsBodiesDictionary[skinId];
			back.sprite = SkinsController.instance.skinsBackDictionary[skinId];
			front.sprite = SkinsController.instance.skinsFrontDictionary[skinId];
			behindEyes.sprite = SkinsController.instance.skinsBehindEyesDictionary[skinId];
			hands[0].sprite = SkinsController.instance.skinsArmsDictionary[skinId];
			hands[1].sprite = SkinsController.instance.skinsArmsDictionary[skinId];

			if (GeneralStats.skinsUnlocked.prefs[skinId].content)
			{
				if (skinBuyButton.activeSelf)
				{
					skinBuyButton.SetActive(false);
				}
				skinCheck.enabled = true;
			}
			else
			{
				if (!skinBuyButton.activeSelf)
				{
					skinBuyButton.SetActive(true); 
				}
				skinCheck.enabled = false;
				RefreshSkinPrice();
			}
		}
	}

	/// <summary>
	/// Red marks an unaffordable price: with the default price 20, a balance of 15 turns it red and
	/// 20 keeps it white. Callers rerun this after each grant so the color follows the balance.
	/// </summary>
	public void RefreshSkinPrice()
	{
		skinPrice.text = string.Empty + skinPriceQty.content;
		skinPrice.color = GeneralStats.hardCoins.content >= skinPriceQty.content ? Color.white : Color.red;
	}

	/// <summary>
	/// Opens the purchase popup only for a rolled skin that is still locked.
	/// </summary>
	public void SkinButton()
	{
		int skinId = GeneralStats.storeSkin.content;
		if (skinId >= 0 && !GeneralStats.skinsUnlocked.prefs[skinId].content)
		{
			MelvovexAudio.WEvent("button", 0, 1, 1);
			MelvovexAudio.WEvent("popup", 0, 1, 1);
			SkinsController.instance.popup.PrepareForStoreSkin(skinId);
		}
	}

	/// <summary>
	/// Does nothing unless the pack is unclaimed today and an ad is ready. PubliCallback is passed
	/// as the reward handler, along with two callbacks: one raises the veil with timer 5, the other
	/// disables it.
	/// </summary>
	public void PackA()
	{
		if (GeneralStats.packAAvailable.content)
		{
			MelvovexAudio.WEvent("button", 0, 1, 1);
			if (Publi.ready)
			{
				Publi.ShowRewardedAd(PubliCallback, () => 
				{
					Veil.instance.ActiveVeilWithTimer(5);
				}, 
				() => 
				{ 
					Veil.instance.DisableVeil(); 
				});
			}
		}
	}

	/// <summary>
	/// Grants packAQty hard coins, marks pack A claimed until the next daily reset, swaps its
	/// button for the check, animates the coins from the button, and refreshes the skin price color
	/// for the new balance.
	/// </summary>
	public void PubliCallback()
	{
		StaticAnalytics.SeenVideo("free_gems", 0);
		StaticAnalytics.Got("Market", "video", GeneralStats.TotalOrders());
		GeneralStats.AddHardCoins(packAQty);
		QuestController.instance.EvaluateAchievements();
		QuestController.instance.RefreshAchievementsPanel(true);
		GeneralStats.packAAvailable.SetValue(false, false);
		freePackAButton.SetActive(false);
		freePackACheck.enabled = true;
		freePackANotif.enabled = false;
		coinsController.StartAnim(1, freePackAButton.transform.position, packAQty);
		RefreshSkinPrice();
	}

	/// <summary>
	/// Grants the same amount the label shows, packBQtys[packBselected], with no ad, then updates
	/// the UI as PubliCallback does.
	/// </summary>
	public void PackB()
	{
		if (GeneralStats.packBAvailable.content)
		{
			MelvovexAudio.WEvent("button", 0, 1, 1);
			StaticAnalytics.Got("Market", "free_coins", GeneralStats.TotalOrders());
			GeneralStats.AddCoins(packBQtys[GeneralStats.packBselected.content].content);
			QuestController.instance.EvaluateAchievements();
			QuestController.instance.RefreshAchievementsPanel(true);
			GeneralStats.packBAvailable.SetValue(false, false);
			freePackBButton.SetActive(false);
			freePackBCheck.enabled = true;
			freePackBNotif.enabled = false;
			coinsController.StartAnim(0, freePackBButton.transform.position, packBQtys[GeneralStats.packBselected.content].content);
			RefreshSkinPrice();
		}
	}

	public void BuyHardCoinsPack(int _pack)
	{
		MelvovexAudio.WEvent("button", 0, 1, 1);
		Purchases.instance.BuyHardCoins(_pack);
	}

	public void BuyScenarioPack()
	{
		MelvovexAudio.WEvent("button", 0, 1, 1);
		Purchases.instance.Buy("kawaiikitchen.scenariopack");
	}

	// Opening puts the store on the back-key stack, so the back key closes it like any popup.
	public void DoOpen()
	{
		Register(this);
	}

	/// <summary>
	/// Finishes any running coin animation before deactivating, then refreshes the main menu and
	/// global counters and re-shows the global coin display hidden in OnEnable.
	/// </summary>
	public void Close()
	{
		MelvovexAudio.WEvent("button", 0, 1, 1);
		MainMenuController.instance.RefreshLocked();
		MainMenuController.instance.EnableButtons();
		coinsController.FinishAnimation();
		gameObject.SetActive(false);
		GameControl.instance.RefreshCoins();
		GameControl.instance.RefreshHardCoins();
		GameControl.instance.RefreshTexts();
		GameControl.instance.coinsController.gameObject.SetActive(true);
		GameControl.instance.RefreshNotified();
	}

	public override bool DoBack()
	{
		Close();
		return true;
	}

	/// <summary>
	/// PingPong(t*2, 1) runs 0 to 1 and back once per second, and Lerp maps it to a scale of 0.9 to
	/// 1.1; at t=0.25 it gives 0.5, so the scale is 1.0.
	/// </summary>
	void Update()
	{
		freePackAButton.transform.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1));
		freePackBButton.transform.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1));
		unlockAllButton.transform.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1));
	}
}
