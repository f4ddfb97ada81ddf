/*
 * Wraps Unity IAP. Start registers the coin packs and three other product ids, then initializes
 * purchasing with this object as listener. OnInitialized keeps only the products that can be
 * bought, in a static dictionary keyed by id; the buy and price helpers look products up there.
 * ProcessPurchase stores the event and grants content through ProcessMoney by product id. It then
 * turns on no-ads and reports the purchase complete. Coin amounts per pack come from server
 * config, with built-in defaults, and are cached on first read.
 */
using System;
using System.Collections.Generic;
using Belnoren;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class Purchases : MonoBehaviour, IStoreListener {
	public static Purchases instance;
    /// <summary>
    /// These are the default coins per pack index, and the pack id is the prefix plus the index.
    /// For example, kawaiikitchen.hardcoins0 grants 25 unless server config overrides it.
    /// </summary>
    public static readonly int[] hardCoinsQty_original = { 25, 60, 150 };

    /// <summary>
    /// This is the lazily built cache behind hardCoinsQty and stays null until the first read.
    /// </summary>
    private static ServerInt[] hardCoinsQty_p;

	/// <summary>
	/// This is the receipt JSON shape that JsonUtility fills; field names must match the JSON keys,
	/// since JsonUtility maps public fields by name.
	/// </summary>
	public class Receipt {
		public string Store;
		public string TransactionID;
		public string Payload;
		public Receipt() { this.Store = this.TransactionID = this.Payload = string.Empty; }
		public Receipt(string store, string transactionID, string payload) {
			this.Store = store;
			this.TransactionID = transactionID;
			this.Payload = payload;
		}
	}
	/// <summary>
	/// This is the payload shape nested as a string inside Receipt.Payload, parsed in a second
	/// JsonUtility pass.
	/// </summary>
	public class PayloadAndroid{
		public string json;
		public string signature;
		public PayloadAndroid(){ json = signature = string.Empty; }
		public PayloadAndroid(string _json, string _signature){
			json = _json;
			signature = _signature;
		}
	}

	/// <summary>
	/// Stays null until store initialization succeeds, and every helper checks this before looking
	/// a product up.
	/// </summary>
	public static Dictionary<string, Product> products;
	private IStoreController m_Controller;
	private IAppleExtensions m_AppleExtensions;
	private bool m_PurchaseInProgress;
	private Selectable m_InteractableSelectable;


	/// <summary>
	/// Pack ids are this prefix followed by the pack index, so index 2 gives
	/// kawaiikitchen.hardcoins2.
	/// </summary>
	public const string hardCoinsPrefix = "kawaiikitchen.hardcoins";

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		m_Controller = controller;
		m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
		
		m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
		
		products = new Dictionary<string, Product>();
		foreach (var product in controller.products.all) {
			// Unavailable products are left out, so Buy returns false and the price helpers return
			// empty for them.
			if (product.availableToPurchase) {
				products.Add(product.definition.id, product);
			}
		}
		
		Recheck();
	}

	/// <summary>
	/// Turns on no-ads if any available product has a receipt. It does nothing until both the
	/// dictionary and the save system exist, so calling it again after SaveCentral initializes
	/// picks up receipts seen at store start-up.
	/// </summary>
	public void Recheck(){
		if(products == null) return;
		if (!SaveCentral.initialized) return;

		foreach(KeyValuePair<string, Product> kv in products){
			if(kv.Value.hasReceipt){
				if (!Publi.noadsPref.content){ 
					Publi.noadsPref.SetValue(true, false);
				}
			}
		}

	}

	/// <summary>
	/// ProcessPurchase sets this before calling ProcessMoney so that receipt logging can read the
	/// current event.
	/// </summary>
	PurchaseEventArgs lastPurchase;

	/// <summary>
	/// Grants content for a product id and returns whether anything matched. For example,
	/// kawaiikitchen.hardcoins1 matches i = 1 and adds hardCoinsQty[1] coins, 60 by default.
	/// </summary>
	private bool ProcessMoney(string _sku, PurchaseEventArgs e) {
		bool consume = false;
		for (int i = 0; i < hardCoinsQty.Length; i++) {
			if(_sku == hardCoinsPrefix + i){
                StaticAnalytics.Got("Market", "gems_" + i, GeneralStats.TotalOrders());
                GeneralStats.AddHardCoins(hardCoinsQty[i].content);
				#region Quest Evaluation
				QuestController.instance.EvaluateAchievements();
				QuestController.instance.RefreshAchievementsPanel(true);
				#endregion
				consume = true;

				ProcessPurchaseReceipt(lastPurchase, "HardCoin", "Store");

                // The store screen may not exist, so the coin animation and price refresh run only
                // when it does.
                if(StoreController.instance != null) {
                    StoreController.instance.coinsController.StartAnim(1, StoreController.instance.hardCoinsQty[i].transform.position, hardCoinsQty[i].content, false);
                    StoreController.instance.RefreshSkinPrice();
                }
            }
		}
		// Both scenario pack ids run the same steps. They unlock all ten restaurants and complete
		// the tutorial reward quests for restaurants 1 to 9. Then they refresh quests, menus,
		// locks and skins and close the store.
		switch(_sku){
		case "kawaiikitchen.scenariopack":
			consume = true;
                StaticAnalytics.Got("Market", "all_restaurants", GeneralStats.TotalOrders());
                for (int i = 0; i < 10; i++) {
					// This is checked before the unlock below so that firstScenarioOpen is cleared
					// only on restaurants that were still locked.
					if (!GeneralStats.unlockedRestaurants.prefs[i].content) {
                        GeneralStats.firstScenarioOpen.prefs[i].SetValue(false, false);
					}
					GeneralStats.unlockedRestaurants.prefs[i].SetValue(true, false);
                    // Restaurant 0 is skipped. For i from 1 to 9 the objective is TutorialReward1
                    // plus i and the quest id is i plus 51, so i = 3 gives quest 54.
                    if(i != 0) {
                        QuestController.instance.EvaluateQuests(0, 0, (QuestController.Objective)((int)QuestController.Objective.TutorialReward1 + i));
                        QuestController.QuestTemplate q = QuestController.instance.GetTutorialQuestWithID(i + 51);
                        q.progress.SetValue(1, false);
                    }
                }
                QuestController.instance.LoadQuests();
                QuestController.instance.RefreshMissionsPanel();
                QuestController.instance.PrepareAnim();
                QuestController.instance.DoAnim();
				MainMenuController.instance.EnableButtons();
                GameControl.instance.chef.SetLocked(false);
                GameControl.panelVeilActive = false;
                GameControl.instance.RefreshLockedPanels();
                SkinsController.instance.RefreshPanels();
				MainMenuController.instance.RefreshLocked();
                QuestController.instance.EvaluateAchievements();
				if(StoreController.instance != null) {
					StoreController.instance.Close();
				}

				ProcessPurchaseReceipt(lastPurchase, "ScenarioPack", "Store");
                break;
            case "kawaiikitchen.scenariopackbig":
                consume = true;
                StaticAnalytics.Got("Market", "all_restaurants", GeneralStats.TotalOrders());
                for (int i = 0; i < 10; i++) {
                    if (!GeneralStats.unlockedRestaurants.prefs[i].content) {
                        GeneralStats.firstScenarioOpen.prefs[i].SetValue(false, false);
                    }
                    GeneralStats.unlockedRestaurants.prefs[i].SetValue(true, false);
                    if (i != 0) {
                        QuestController.instance.EvaluateQuests(0, 0, (QuestController.Objective)((int)QuestController.Objective.TutorialReward1 + i));
                        QuestController.QuestTemplate q = QuestController.instance.GetTutorialQuestWithID(i + 51);
                        q.progress.SetValue(1, false);
                    }
                }
                QuestController.instance.LoadQuests();
                QuestController.instance.RefreshMissionsPanel();
                QuestController.instance.PrepareAnim();
                QuestController.instance.DoAnim();
                MainMenuController.instance.EnableButtons();
                GameControl.instance.chef.SetLocked(false);
                GameControl.panelVeilActive = false;
                GameControl.instance.RefreshLockedPanels();
                SkinsController.instance.RefreshPanels();
                MainMenuController.instance.RefreshLocked();
                QuestController.instance.EvaluateAchievements();
                if (StoreController.instance != null) {
                    StoreController.instance.Close();
                }

                ProcessPurchaseReceipt(lastPurchase, "ScenarioPack", "Store");
                break;
            case "kawaiikitchen.collectall":
            consume = true;
            SpecialEventController.instance.CollectAllCallback();

            ProcessPurchaseReceipt(lastPurchase, "CollectAll", "Store");
            break;
		}
		// Rebuilds the store screen after every processed purchase, whether or not the id matched.
		if(StoreController.instance != null) {
			StoreController.instance.Initialize(false);
		}
		return consume;
	}

	/// <summary>
	/// Any exception thrown while granting is swallowed. Complete is returned in every case, so the
	/// store marks the transaction finished whether or not content was granted.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
		lastPurchase = e;
		m_PurchaseInProgress = false;
		bool consume = false;
        
		if (!consume) {
			try {
				consume = consume || ProcessMoney(e.purchasedProduct.definition.id, e);
			} catch {
			}
		}
		// A purchase of any product turns on no-ads.
		if (!Publi.noadsPref.content){ 
			Publi.noadsPref.SetValue(true, false);
		}

        GeneralStats.PossibleNewAchievement();

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Sends the purchase to analytics. The price is converted to hundredths and truncated, so 1.99
    /// becomes 199. The receipt JSON is parsed twice: first for its Payload string, then for that
    /// payload's json and signature.
    /// </summary>
    public void ProcessPurchaseReceipt(PurchaseEventArgs args, string _type, string _location) {
        Product p = args.purchasedProduct;
        
        string receipt = p.receipt;
        string receiptCurrency = p.metadata.isoCurrencyCode;
        int receiptPrice = Decimal.ToInt32(p.metadata.localizedPrice * 100);
        Receipt obj = JsonUtility.FromJson<Receipt>(receipt);
        PayloadAndroid pa = JsonUtility.FromJson<PayloadAndroid>(obj.Payload);

        StaticAnalytics.Purchase(p.definition.id, pa.json, receiptCurrency, _type, receiptPrice, _location, pa.signature);
    }

	/// <summary>
	/// Only clears the in-progress flag; nothing else reacts to the failure here.
	/// </summary>
	public void OnPurchaseFailed(Product item, PurchaseFailureReason r) {
		m_PurchaseInProgress = false;
	}

	public void OnInitializeFailed(InitializationFailureReason error) {
		switch(error){
		case InitializationFailureReason.AppNotKnown:
            break;
		case InitializationFailureReason.PurchasingUnavailable:
			// Ask the user if billing is disabled in device settings.
            break;
		case InitializationFailureReason.NoProductsAvailable:
            break;
		}
	}

	/// <summary>
	/// Does nothing if the store is not initialized or the id is not an available product.
	/// </summary>
	public void TryPurchase(string _s) {
		if(products != null) {
			if(products.ContainsKey(_s)) {
				m_Controller.InitiatePurchase(products[_s]);
			}
		}
	}

	/// <summary>
	/// OnInitialized must have run first, since the Apple extension is assigned only there.
	/// </summary>
	public void RestorePurchases() {
		m_AppleExtensions.RestoreTransactions(OnTransactionsRestored);
    }

    /// <summary>
    /// Pack ids come from the length of hardCoinsQty, so reading it here also fills the
    /// server-config cache.
    /// </summary>
    public void Start() {
		instance = this;
		var module = StandardPurchasingModule.Instance();
		module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
		var builder = ConfigurationBuilder.Instance(module);

		builder.Configure<IMicrosoftConfiguration>().useMockBillingSystem = true;
		builder.Configure<IGooglePlayConfiguration>().SetPublicKey("");

		for (int i = 0; i < hardCoinsQty.Length; i++) {
			builder.AddProduct(hardCoinsPrefix + i, ProductType.Consumable);
		}

		builder.AddProduct("kawaiikitchen.scenariopack", ProductType.NonConsumable);
        builder.AddProduct("kawaiikitchen.scenariopackbig", ProductType.NonConsumable);
        builder.AddProduct("kawaiikitchen.collectall", ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
	}


    /// <summary>
    /// Reads each pack amount from server config once, falling back to the built-in default, and
    /// returns the cached array after that.
    /// </summary>
    public static ServerInt[] hardCoinsQty {
        get {
            if(hardCoinsQty_p == null){
                hardCoinsQty_p = new ServerInt[hardCoinsQty_original.Length];
                for (int i = 0; i < hardCoinsQty_p.Length; i++) {
                    hardCoinsQty_p[i] = ServerConfigs.GetVar("hardCoinsQty_" + i, hardCoinsQty_original[i], ServerConfigs.ProviderType.Any);
                }
            }

            return hardCoinsQty_p;
        }
    }

    /// <summary>
    /// Returns true once a purchase has been started and false if the store is not ready or the
    /// pack is unavailable. The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    public bool BuyHardCoins(int _pack) {
        string d = hardCoinsPrefix + _pack;
		if(products != null) {
			if(products.ContainsKey(d)) {
				TryPurchase(d);
				return true;
			}
		}
		return false;
	}

	public bool Buy(string _sku){
		if(products != null) {
			if(products.ContainsKey(_sku)) {
				TryPurchase(_sku);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the store's localized price text, or an empty string when the store is not ready or
	/// the pack is unavailable.
	/// </summary>
	public string GetHardCoinsPackPrice(int _pack) {
        string d = hardCoinsPrefix + _pack;
		string ret = string.Empty;
		if(products != null) {
			if(products.ContainsKey(d)) {
				ret = products[d].metadata.localizedPriceString;
			}
		}
		return ret;
	}

	public string GetPrice(string _sku){
		string ret = string.Empty;
		if(products != null) {
			if(products.ContainsKey(_sku)) {
				ret = products[_sku].metadata.localizedPriceString;
			}
		}
		return ret;
	}

    private void OnTransactionsRestored(bool success) {
	}

	private void OnDeferred(Product item) {
    }
}
