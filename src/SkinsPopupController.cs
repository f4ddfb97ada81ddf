/*
 * Shows a preview popup for a single chef skin in one of two modes and handles its purchase or
 * unlock action. PrepareForStoreSkin sets up store mode, where a skin id is priced with the fixed
 * hard-currency store price. PrepareForSkin sets up list mode, where a list position is mapped to
 * a skin id whose own price, currency and description decide the layout. Both reuse one preview
 * chef under chefTransform and record the mode in storeSkin and actualSkinPosition, which Button,
 * RefreshText, Next, Prev and GetActualSkin read later. Buying deducts currency, unlocks the skin
 * and, in list mode, equips it on the current chef before closing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinsPopupController : UI_Backable {

    public Text priceText;
    public Image currency;
    public Transform chefTransform;
    public Sprite softCurrency;
    public Sprite hardCurrency;
    public Image littleBackground;
    public Image bigBackground;
    public Text description;
    public GameObject buyButton;
    public GameObject installButton;
    public GameObject popup;
    /// <summary>
    /// Label text that is set only for skins 40, 41 and 55 to 58 in list mode.
    /// </summary>
    public Text freeButtonText;
    /// <summary>
    /// Position in skinPositionDictionary for list mode; PrepareForStoreSkin sets it to -1, which
    /// makes RefreshText do nothing.
    /// </summary>
    int actualSkinPosition = 0;
    /// <summary>
    /// Preview chef instance kept between openings; it is destroyed and rebuilt only when its index
    /// no longer matches the player's current chef.
    /// </summary>
    ChefController chef;
    /// <summary>
    /// When true, Update pulses the buy button's scale; both prepare methods set it only for index
    /// 0.
    /// </summary>
    bool parpadeo = false;

    public ParticleSystem estrellitas; 
    /// <summary>
    /// Emission module of estrellitas, fetched on the first prepare call and flagged by
    /// loadedEstrellitas so later calls reuse it.
    /// </summary>
    ParticleSystem.EmissionModule estrellitasEm;

    bool loadedEstrellitas = false;
    
    /// <summary>
    /// Store mode: index is used directly as the skin id, and the price is always
    /// StoreController.skinPriceQty in hard currency. The star particles stay off, the small
    /// background shows, the description is hidden, and only the buy button is visible.
    /// </summary>
    public void PrepareForStoreSkin (int index) {
        storeSkin = true;
        if (!loadedEstrellitas) {
            loadedEstrellitas = true;
            estrellitasEm = estrellitas.emission;
        }
        estrellitasEm.enabled = false;

        actualSkinPosition = -1;

        // Register runs only when the popup goes from hidden to shown, so repeated prepare calls
        // while it is open don't call it again.
        if (!popup.activeSelf) {
            popup.SetActive (true);
            Register (this);
        }

        if (! GameControl.instance.popupCanvas.activeSelf) {
            GameControl.instance.popupCanvas.SetActive (true);
        }
      
        // A preview built for a different chef is destroyed so the block further down builds one
        // from the current chef's prefab; a matching preview is kept and only reskinned.
        if (chef != null) {
            if (chef.index != GameControl.instance.chef.index) {
                Destroy (chef.gameObject);
                chef = null;
            }
        }


        int skinId = index;

        currency.sprite = hardCurrency;
        littleBackground.enabled = true;
        bigBackground.enabled = false;
        description.enabled = false;
        if (buyButton.activeSelf == false) {
            buyButton.SetActive (true);
        }
        if (installButton.activeSelf == true) {
            installButton.SetActive (false);
        }
        priceText.color = Color.white;
        priceText.text = "" + StoreController.skinPriceQty.content;
        // Red marks a price the player's hard coins can't cover, e.g. a price of 100 with 80 hard
        // coins.
        priceText.color = GeneralStats.hardCoins.content < StoreController.skinPriceQty.content ? Color.red : Color.white;
        





        // The prefab is the chef assigned to the current scenario; the preview goes to the
        // PopupSpriteRenderers layer and sits at the chefTransform anchor with zero local position
        // and unit scale.
        if (chef == null) {
            chef = Instantiate (GameControl.instance.characterPrefabs [GeneralStats.GetChef(GeneralStats.actualScenario.content)]).GetComponent<ChefController> ();
            chef.ActivateFire(false);
            chef.SetLocked (false);
            chef.SetLayer ("PopupSpriteRenderers");
            chef.gameObject.transform.SetParent (chefTransform.transform);   
            chef.transform.localPosition = Vector3.zero;
            chef.transform.localScale = Vector3.one;
        }
        // Every part dictionary is keyed by skin id, so skinId must be present in each of them.
        chef.SetSkin (SkinsController.instance.skinsBodiesDictionary [skinId], 
            SkinsController.instance.skinsArmsDictionary [skinId], 
            SkinsController.instance.skinsBackDictionary [skinId], 
            SkinsController.instance.skinsFrontDictionary [skinId], 
            SkinsController.instance.skinsBehindEyesDictionary [skinId], 
            SkinsController.instance.isKigurumiDictionary [skinId], skinId);
        parpadeo = index == 0;
    }

    /// <summary>
    /// List mode. index is a position in skinPositionDictionary, not a skin id. Every lookup below
    /// goes through the mapped skinId.
    /// </summary>
    public void PrepareForSkin (int index) {

      storeSkin = false;
      
        if (!loadedEstrellitas) {
            loadedEstrellitas = true;
            estrellitasEm = estrellitas.emission;
        }
        estrellitasEm.enabled = false;

        actualSkinPosition = index;
        
        if (!popup.activeSelf) {
            popup.SetActive (true);
            Register (this);
        }

        if (! GameControl.instance.popupCanvas.activeSelf) {
            GameControl.instance.popupCanvas.SetActive (true);
        }
        
        
        if (chef != null) {
            if (chef.index != GameControl.instance.chef.index) {
                Destroy (chef.gameObject);
                chef = null;
            }
        }


        int skinId = SkinsController.instance.skinPositionDictionary [actualSkinPosition];
        // A negative price marks a skin that can't be bought with currency; such skins get the
        // install button or a month description instead of a price.
        bool pago = SkinsController.instance.skinsPricesDictionary [skinId] >= 0;
        //soft currency = true
        bool moneda = SkinsController.instance.priceIsSoftDictionary [skinId];
        int precio = SkinsController.instance.skinsPricesDictionary [skinId];

        bool monthSkin = false;
        int monthSkinIndex = -1;
        // Scans every month slot; if the skin appears more than once, the last matching slot wins,
        // and its index later picks the month name used in the description.
        for (int i = 0; i < SpecialEventController.monthToSkinId.Length; i++) {
            if (SpecialEventController.monthToSkinId [i] == skinId) {
                monthSkin = true;
                monthSkinIndex = i;
            }
        }



        currency.sprite = moneda ? softCurrency : hardCurrency;
        littleBackground.enabled = false;
        bigBackground.enabled = true;
        description.enabled = true;
        if (buyButton.activeSelf == true) {
            buyButton.SetActive (false);
        }
        // The install button shows only for unpriced skins that aren't month skins; the buy button
        // is always hidden in this mode.
        if (installButton.activeSelf != (!pago && !monthSkin)) {
          installButton.SetActive (!pago && !monthSkin);
        }     
        // The price starts white here and RefreshText is what turns it red when the balance is
        // short; for unpriced skins the text is left unchanged.
        priceText.color = Color.white;
        if (pago) {
            priceText.text = "" + precio;
        }
        if (chef == null) {
            chef = Instantiate (GameControl.instance.characterPrefabs [GeneralStats.GetChef(GeneralStats.actualScenario.content)]).GetComponent<ChefController> ();
            chef.ActivateFire(false);
            chef.SetLocked (false);
            chef.SetLayer ("PopupSpriteRenderers");
            chef.gameObject.transform.SetParent (chefTransform.transform);   
            chef.transform.localPosition = Vector3.zero;
            chef.transform.localScale = Vector3.one;
        }
        chef.SetSkin (SkinsController.instance.skinsBodiesDictionary [skinId], 
            SkinsController.instance.skinsArmsDictionary [skinId], 
            SkinsController.instance.skinsBackDictionary [skinId], 
            SkinsController.instance.skinsFrontDictionary [skinId], 
            SkinsController.instance.skinsBehindEyesDictionary [skinId], 
            SkinsController.instance.isKigurumiDictionary [skinId], skinId);

        // Skins 40, 41 and 55 to 58 get their own button label and description from the skin_popup
        // texts; every branch, the default included, turns the star particles on.
        switch (skinId) {
         case 41:
            freeButtonText.text = Localization.GetText ("skin_popup", 0);
            description.text = Localization.GetText ("skin_popup", 1);
            estrellitasEm.enabled = true;
            break;
         case 40:
           freeButtonText.text = Localization.GetText ("skin_popup", 0);
            description.text = Localization.GetText ("skin_popup", 2);
            estrellitasEm.enabled = true;
            break;
         case 55:
          freeButtonText.text = Localization.GetText ("skin_popup", 9);
            description.text = Localization.GetText ("skin_popup", 12);
            estrellitasEm.enabled = true;
            break;
         case 56:
           freeButtonText.text = Localization.GetText ("skin_popup", 8);
            description.text = Localization.GetText ("skin_popup", 13);
            estrellitasEm.enabled = true;
            break;
         case 57:
          freeButtonText.text = Localization.GetText ("skin_popup", 7);
            description.text = Localization.GetText ("skin_popup", 11);
            estrellitasEm.enabled = true;
            break;
         case 58:
           freeButtonText.text = Localization.GetText ("skin_popup", 9);
            description.text = Localization.GetText ("skin_popup", 10);
            estrellitasEm.enabled = true;
            break;
         default:
            // For a month skin, {x} in text 4 is replaced with the month name at monthSkinIndex;
            // any other skin gets text 6.
            if (monthSkin) {
                description.text = Localization.GetText ("skin_popup", 4).Replace ("{x}", Localization.GetText ("months", monthSkinIndex));   
                estrellitasEm.enabled = true;
            } else {
                description.text = Localization.GetText ("skin_popup", 6);   
                estrellitasEm.enabled = true;
            }
            break;
      }
      parpadeo = index == 0;
    }   

    public void RefreshText () {
        // Only list mode has a position; in store mode (-1) nothing changes.
        if (actualSkinPosition >= 0) {
            int skinIndex = SkinsController.instance.skinPositionDictionary [actualSkinPosition];

            bool pago = SkinsController.instance.skinsPricesDictionary [skinIndex] >= 0;
            bool moneda = SkinsController.instance.priceIsSoftDictionary [skinIndex];
            int precio = SkinsController.instance.skinsPricesDictionary [skinIndex];

            priceText.color = Color.white;
            if (pago) {
                priceText.text = "" + precio;
                // Compares the price with the balance of the skin's own currency; e.g. a soft
                // price of 300 shows red with 250 coins and white with 300.
                priceText.color = (SkinsController.instance.priceIsSoftDictionary [skinIndex] 
                                   ? GeneralStats.coins.content 
                                   : GeneralStats.hardCoins.content) < SkinsController.instance.skinsPricesDictionary [skinIndex] 
                    ? Color.red 
                    : Color.white;
            }
        }
    }

    /// <summary>
    /// True after PrepareForStoreSkin and false after PrepareForSkin; Button uses it to pick which
    /// purchase path runs.
    /// </summary>
    bool storeSkin = false;
    /// <summary>
    /// Acts on the skin currently shown. Store mode buys the skin in GeneralStats.storeSkin for the
    /// fixed hard price. List mode buys a priced skin with its own currency, or opens the store
    /// when the balance is short, and for the unpriced special skins opens an external page
    /// instead.
    /// </summary>
    public void Button () {
        MelvovexAudio.WEvent ("button");
        if (storeSkin) {
            // The skin id comes from GeneralStats.storeSkin, not from the index passed to
            // PrepareForStoreSkin. Nothing happens unless it is at least 0, still locked and
            // affordable.
            int index = GeneralStats.storeSkin.content;
            if (index >= 0 && GeneralStats.skinsUnlocked.prefs [index].content == false && GeneralStats.hardCoins.content >= StoreController.skinPriceQty.content) {
                GeneralStats.hardCoins.Add (- StoreController.skinPriceQty.content);
                GeneralStats.skinsUnlocked.prefs [index].SetValue (true, false);
                GeneralStats.newSkinsUnlocked.prefs [index].SetValue (true, false);

                SkinsController.instance.RefreshPanels ();
                GameControl.instance.RefreshNotified ();

                // The popup closes first, and the newly unlocked skin is then shown through
                // QuestController's skin popup.
                Close ();
                QuestController.instance.skinPopup.PrepareForSkin (index, false, null, false);
                MelvovexAudio.WEvent ("wee");
                ConfetiController.instance.Play ();

                QuestController.instance.EvaluateAchievements ();
                QuestController.instance.RefreshAchievementsPanel ();
                GameControl.instance.RefreshNotified ();
                StaticAnalytics.Got ("Skins", "" + index, GeneralStats.TotalOrders ());

                GameControl.instance.RefreshTexts ();
                StoreController.instance.RefreshSkinPanel ();

                StoreController.instance.coinsController.SoftRefresh ();

            }
        } else {
            int skinId = SkinsController.instance.skinPositionDictionary [actualSkinPosition];

            bool pago = SkinsController.instance.skinsPricesDictionary [skinId] >= 0;
            bool moneda = SkinsController.instance.priceIsSoftDictionary [skinId];
            int precio = SkinsController.instance.skinsPricesDictionary [skinId];

            // The branch is chosen by currency, and either one deducts the price, unlocks the
            // skin, records it as equipped and reskins the current chef before closing. Example: a
            // hard price of 500 with 450 hard coins falls through to the store.
            if (pago) {
                if (moneda == true && GeneralStats.coins.content >= precio) {
                    GeneralStats.coins.Add (-precio);
                    GeneralStats.skinsUnlocked.prefs [skinId].SetValue (true, false);
                    GameControl.instance.RefreshCoins ();
                    // skinsEquipped is indexed by chef, so the skin is equipped only on the chef
                    // that is active now.
                    GeneralStats.skinsEquipped.prefs [GameControl.instance.chef.index].SetValue (skinId, false);
                    GameControl.instance.chef.SetSkin (SkinsController.instance.skinsBodiesDictionary [skinId], 
                        SkinsController.instance.skinsArmsDictionary [skinId], 
                        SkinsController.instance.skinsBackDictionary [skinId], 
                        SkinsController.instance.skinsFrontDictionary [skinId], 
                        SkinsController.instance.skinsBehindEyesDictionary [skinId], 
                        SkinsController.instance.isKigurumiDictionary [skinId], skinId);
                    SkinsController.instance.RefreshPanels ();
                    StaticAnalytics.Got ("Skins", "" + skinId, GeneralStats.TotalOrders ());
                    GameControl.instance.RefreshTexts ();
                    Close ();
                    ConfetiController.instance.Play ();
                    GameControl.instance.chef.HappyFace ();
                    MelvovexAudio.WEvent ("wee");
                    QuestController.instance.EvaluateAchievements ();
                    QuestController.instance.RefreshAchievementsPanel ();
                    GameControl.instance.RefreshNotified ();
                } else if (moneda == false && GeneralStats.hardCoins.content >= precio) {
                    GeneralStats.hardCoins.Add (-precio);
                    GeneralStats.skinsUnlocked.prefs [skinId].SetValue (true, false);
                    GameControl.instance.RefreshHardCoins ();
                    GeneralStats.skinsEquipped.prefs [GameControl.instance.chef.index].SetValue (skinId, false);
                    GameControl.instance.chef.SetSkin (SkinsController.instance.skinsBodiesDictionary [skinId], 
                        SkinsController.instance.skinsArmsDictionary [skinId], 
                        SkinsController.instance.skinsBackDictionary [skinId], 
                        SkinsController.instance.skinsFrontDictionary [skinId], 
                        SkinsController.instance.skinsBehindEyesDictionary [skinId], 
                        SkinsController.instance.isKigurumiDictionary [skinId], skinId);
                    SkinsController.instance.RefreshPanels ();
                    StaticAnalytics.Got ("Skins", "" + skinId, GeneralStats.TotalOrders ());
                    GameControl.instance.RefreshTexts ();

                    Close ();
                    ConfetiController.instance.Play ();
                    // Only the hard-currency branch refreshes the main menu's locked state and
                    // buttons.
                    MainMenuController.instance.RefreshLocked (); 
                    MainMenuController.instance.EnableButtons ();
                    GameControl.instance.chef.HappyFace ();
                    MelvovexAudio.WEvent ("wee");
                    QuestController.instance.EvaluateAchievements ();
                    QuestController.instance.RefreshAchievementsPanel ();
                    GameControl.instance.RefreshNotified ();
                } else {
                    // Not enough of the required currency: the store opens instead of a purchase.
                    GameControl.instance.Store ();
                }      
            } else {
                MelvovexAudio.WEvent ("button");
                // 41 and 40 open SocialManager's happyhopUrl and sailorCatsUrl, and 55 to 58 go to
                // social pages through SocialManager.UrlClick; any other unpriced skin, such as a
                // month skin, does nothing here.
                switch (skinId) {
               case 41:
                        Application.OpenURL (SocialManager.happyhopUrl);
                    break;
                case 40:
                        Application.OpenURL (SocialManager.sailorCatsUrl);
                    break;
                case 55:
                  SocialManager.UrlClick ("twitter");
                    break;
                case 56:
                  SocialManager.UrlClick ("youtube");
                    break;
                case 57:
                  SocialManager.UrlClick ("facebook");
                    break;
                case 58:
                  SocialManager.UrlClick ("instagram");
                    break;
               }

            }
        }
    }

    /// <summary>
    /// Equips skin 41 on the current chef and closes with the confetti and sound; it neither
    /// charges currency nor changes skinsUnlocked. SailorCallback does the same for 40, and
    /// RRSSCallback does it for any given skin id.
    /// </summary>
    public void HopCallback () {
        GeneralStats.skinsEquipped.prefs [GameControl.instance.chef.index].SetValue (41, false);
        GameControl.instance.chef.SetSkin (SkinsController.instance.skinsBodiesDictionary [41], 
            SkinsController.instance.skinsArmsDictionary [41], 
            SkinsController.instance.skinsBackDictionary [41], 
            SkinsController.instance.skinsFrontDictionary [41], 
            SkinsController.instance.skinsBehindEyesDictionary [41], 
            SkinsController.instance.isKigurumiDictionary [41], 41);
        SkinsController.instance.RefreshPanels ();
        
        Close ();
        ConfetiController.instance.Play ();
        MainMenuController.instance.RefreshLocked (); 
        MainMenuController.instance.EnableButtons ();
        GameControl.instance.chef.HappyFace ();
        MelvovexAudio.WEvent ("wee");
    }

    /// <summary>
    /// skin must be a key in every skins dictionary used below.
    /// </summary>
    public void RRSSCallback (int skin) {
        GeneralStats.skinsEquipped.prefs [GameControl.instance.chef.index].SetValue (skin, false);
        GameControl.instance.chef.SetSkin (SkinsController.instance.skinsBodiesDictionary [skin], 
            SkinsController.instance.skinsArmsDictionary [skin], 
            SkinsController.instance.skinsBackDictionary [skin], 
            SkinsController.instance.skinsFrontDictionary [skin], 
            SkinsController.instance.skinsBehindEyesDictionary [skin], 
            SkinsController.instance.isKigurumiDictionary [skin], skin);
        SkinsController.instance.RefreshPanels ();
        
        Close ();
        ConfetiController.instance.Play ();
        MainMenuController.instance.RefreshLocked (); 
        MainMenuController.instance.EnableButtons ();
        GameControl.instance.chef.HappyFace ();
        MelvovexAudio.WEvent ("wee");
    }

    public void SailorCallback () {
        GeneralStats.skinsEquipped.prefs [GameControl.instance.chef.index].SetValue (40, false);
        GameControl.instance.chef.SetSkin (SkinsController.instance.skinsBodiesDictionary [40], 
            SkinsController.instance.skinsArmsDictionary [40], 
            SkinsController.instance.skinsBackDictionary [40], 
            SkinsController.instance.skinsFrontDictionary [40], 
            SkinsController.instance.skinsBehindEyesDictionary [40], 
            SkinsController.instance.isKigurumiDictionary [40], 40);
        SkinsController.instance.RefreshPanels ();
        
        Close ();
        ConfetiController.instance.Play ();
        MainMenuController.instance.RefreshLocked (); 
        MainMenuController.instance.EnableButtons ();
        GameControl.instance.chef.HappyFace ();
        MelvovexAudio.WEvent ("wee");
    }

    /// <summary>
    /// Maps the list position back to a skin id, so it only yields a skin in list mode, where
    /// actualSkinPosition is a valid position.
    /// </summary>
    public int GetActualSkin () {
        return SkinsController.instance.skinPositionDictionary [actualSkinPosition];
    }

    public void Close () {
        MelvovexAudio.WEvent ("button"); 
        if (popup.activeSelf) {
            popup.SetActive (false);
        }
        // The popup canvas is hidden every time, even when the popup itself was already hidden.
        GameControl.instance.popupCanvas.SetActive (false);
    }

	/// <summary>
	/// Steps forward through list positions, wrapping with modulo, and stops at the first skin that
	/// is still locked; e.g. with 5 skins at position 4 it checks 0, then 1, and so on. Starting
	/// from a valid position, if no other skin is locked the loop returns to the start after a full
	/// lap, and the popup is rebuilt for that same position.
	/// </summary>
	public void Next () {
		MelvovexAudio.WEvent ("button");
		int nextSkin = actualSkinPosition;

		for (int i = 0; i < SkinsController.instance.skinsIndex.Length; i++) {
			nextSkin = (nextSkin + 1) % SkinsController.instance.skinsIndex.Length;
			int actualSkin = SkinsController.instance.skinPositionDictionary [nextSkin];
			if (GeneralStats.skinsUnlocked.prefs [actualSkin].content == false) {
				actualSkinPosition = nextSkin;
				break;
			}
		}

		PrepareForSkin (actualSkinPosition);
	}

	/// <summary>
	/// Mirror of Next: stepping back from position 0 wraps to skinsIndex.Length - 1 instead of
	/// going negative.
	/// </summary>
	public void Prev () {
		MelvovexAudio.WEvent ("button");
		int prevSkin = actualSkinPosition;

		for (int i = 0; i < SkinsController.instance.skinsIndex.Length; i++) {
			prevSkin = (prevSkin - 1 < 0) ? SkinsController.instance.skinsIndex.Length - 1 : prevSkin - 1;
			int actualSkin = SkinsController.instance.skinPositionDictionary [prevSkin];
			if (GeneralStats.skinsUnlocked.prefs [actualSkin].content == false) {
				actualSkinPosition = prevSkin;
				break;
			}
		}

		PrepareForSkin (actualSkinPosition);
	}



	/// <summary>
	/// PingPong on twice the level time runs from 0 to 1 and back once per second, which Lerp maps
	/// to a scale from 0.9 to 1.1; otherwise the scale is reset to 1 so the pulse can't stop
	/// mid-size.
	/// </summary>
	void Update () {
      if(parpadeo)
	   buyButton.transform.localScale=Vector3.one*Mathf.Lerp(.9f,1.1f,Mathf.PingPong(Time.timeSinceLevelLoad*2f,1.0f));
      else
       buyButton.transform.localScale=Vector3.one;
	}

   /// <summary>
   /// The back action closes the popup and returns true.
   /// </summary>
   public override bool DoBack () {
	  Close ();
      return true;
   }
}
