/*KitchenKids :: NewSkinPopupController */

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup that presents a newly obtained skin or chef with confetti and offers a share that grants
/// one hard coin while the daily share gem is unclaimed. Close then runs the follow-ups that the
/// Prepare call selected.
/// </summary>
public class NewSkinPopupController : UI_Backable {

    public GameObject popup;
    public Transform chefTransform;
    public CoinsController coinsController;
    public Image shareGem;
    public Image shareIcon;
    public Text popupTitle;
    public GameObject shareButton;

    public Image background;
    public Color backgroundColor;

    /// <summary>
    /// Holds a skin index when skin is true and a chef prefab index when it is false. Share and
    /// Close read it with that meaning.
    /// </summary>
    int actualIndex;
    ChefController chef;
    /// <summary>
    /// Selects the skin or chef branch in Share and Close. It is set by whichever Prepare method
    /// ran last.
    /// </summary>
    bool skin;
    /// <summary>
    /// When true, Close suppresses the rate-us prompt and starts GameControl's animation.
    /// </summary>
    bool startAnim;
    /// <summary>
    /// When true, the popup background is fully transparent and Close asks the chest animator to
    /// close its own background.
    /// </summary>
    bool avoidBackground;

    void Start () {
        
    }

    private void OnEnable() {
        // Prepares the popup's own coin controller on the popup sorting layer each time the object
        // is enabled.
        coinsController.Initialize("PopupSpriteRenderers", 2000);
    }

    public void PrepareForSkin(int index, bool _startAnim = false, System.Action _endAction = null, bool _avoidBackground = false) {

        startAnim = _startAnim;
        avoidBackground = _avoidBackground;
        skin = true;
        ConfetiController.instance.Play();
        actualIndex = index;

        // Registers with the back stack only when the popup was hidden. Calling this again while
        // it is open therefore does not add a second entry.
        if (!popup.activeSelf) {
            popup.SetActive(true);
            UI_Backable.Register(this);
        }
        if (!GameControl.instance.popupCanvas.activeSelf) {
            GameControl.instance.popupCanvas.SetActive(true);
        }

        // The old preview is destroyed and nulled, so the instantiation below always runs.
        if (chef != null) {
            Destroy(chef.gameObject);
            chef = null;
        }

        // Color(1,1,1,0) has zero alpha, which makes the background invisible without disabling
        // it.
        background.color = !avoidBackground ? backgroundColor : new Color(1, 1, 1, 0);

        bool priceIsHard = SkinsController.instance.skinsPricesDictionary[index] >= 0;
        bool priceIsSoft = SkinsController.instance.priceIsSoftDictionary[index];
        int price = SkinsController.instance.skinsPricesDictionary[index];

        if (chef == null) {
            // The base character comes from the current scenario's chef, not from the skin index.
            // The skin is then applied on top of it.
            chef = GameObject.Instantiate(GameControl.instance.characterPrefabs[GeneralStats.GetChef(GeneralStats.actualScenario.content)]).GetComponent<ChefController>();
            chef.ActivateFire(false);
            chef.SetLocked(false);
            chef.SetLayer("PopupSpriteRenderers");
            chef.gameObject.transform.SetParent(chefTransform.transform);
            chef.transform.localPosition = Vector3.zero;
            chef.transform.localScale = Vector3.one;
        }

        // Every skin part is looked up by the same index in parallel dictionaries, so each of them
        // must contain an entry for this index.
        chef.SetSkin(SkinsController.instance.skinsBodiesDictionary[index], SkinsController.instance.skinsArmsDictionary[index], SkinsController.instance.skinsBackDictionary[index], SkinsController.instance.skinsFrontDictionary[index], SkinsController.instance.skinsBehindEyesDictionary[index], SkinsController.instance.isKigurumiDictionary[index], index);

        chef.HappyFace();

        // Hides the main coin counter while the popup is open. Close turns it back on.
        GameControl.instance.coinsController.gameObject.SetActive(false);
        popupTitle.text = Localization.GetText("new_skin_popup", 0);
        // The gem icon and the popup coin controller appear only while the daily share gem is
        // still unclaimed, and Update pulses the share button only in that case.
        shareGem.enabled = !GeneralStats.dailyShareGemClaimed.content;
        coinsController.gameObject.SetActive(!GeneralStats.dailyShareGemClaimed.content);
        endAction = _endAction;
    }

    public void Share() {

        if (skin) {

            AlternateShare.instance.PrepareForSkin(actualIndex, ShareCallback, false);
            StaticAnalytics.Share("Skin", actualIndex.ToString(), !GeneralStats.dailyShareGemClaimed.content);

        } else {

            AlternateShare.instance.PrepareForChef(actualIndex, ShareCallback);
            StaticAnalytics.Share("Character", actualIndex.ToString(), !GeneralStats.dailyShareGemClaimed.content);
            // Integer division maps a chef index to its restaurant. For example, with 4 chefs per
            // restaurant, index 9 gives 9 / 4 = 2. When that matches the newly unlocked scenario,
            // a Restaurant share event is also sent.
            if (MainMenuController.newScenario == actualIndex / GeneralStats.chefsPerRestaurant) {
                StaticAnalytics.Share("Restaurant", (actualIndex / GeneralStats.chefsPerRestaurant).ToString(), !GeneralStats.dailyShareGemClaimed.content);
            }
        }

    }

    /// <summary>
    /// Invoked by the share flow when it finishes. The flag is set before the coin is added, so
    /// repeated callbacks grant at most one coin until the flag is false again.
    /// </summary>
    public void ShareCallback() {
        if (!GeneralStats.dailyShareGemClaimed.content) {
            GeneralStats.dailyShareGemClaimed.SetValue(true);
            coinsController.StartAnim(1, shareGem.transform.position, 1, true);
            GeneralStats.AddHardCoins(1);
            GameControl.instance.RefreshHardCoins();
            shareGem.enabled = false;
        }
    }

    /// <summary>
    /// This follow-up is supplied by the last Prepare call and invoked by Close. A null value for a
    /// chef popup sends Close to the game-over controller instead.
    /// </summary>
    System.Action endAction;

    /// <summary>
    /// Unlike PrepareForSkin, this does not register with the back stack. It clears startAnim and
    /// avoidBackground, so Close does not repeat what an earlier skin popup asked for.
    /// </summary>
    public void PrepareForChef(int chefIndex, System.Action _endAction = null) {
        startAnim = false;
        avoidBackground = false;
        skin = false;
        ConfetiController.instance.Play();
        actualIndex = chefIndex;

        if (!popup.activeSelf) {
            popup.SetActive(true);
        }
        if (!GameControl.instance.popupCanvas.activeSelf) {
            GameControl.instance.popupCanvas.SetActive(true);
        }

        if (chef != null) {
            Destroy(chef.gameObject);
            chef = null;
        }

        if (chef == null) {
            chef = GameObject.Instantiate(GameControl.instance.characterPrefabs[chefIndex]).GetComponent<ChefController>();
            chef.ActivateFire(false);
            chef.SetLocked(false);
            chef.SetLayer("PopupSpriteRenderers");
            chef.gameObject.transform.SetParent(chefTransform.transform);
            chef.transform.localPosition = Vector3.zero;
            chef.transform.localScale = Vector3.one;
        }

        GameControl.instance.coinsController.gameObject.SetActive(false);
        popupTitle.text = Localization.GetText("new_skin_popup", 1);
        chef.HappyFace();

        shareGem.enabled = !GeneralStats.dailyShareGemClaimed.content;
        coinsController.gameObject.SetActive(!GeneralStats.dailyShareGemClaimed.content);
        endAction = _endAction;
    }

    public void Close() {
        MelvovexAudio.WEvent("button", 0, 1, 1);
        if (popup.activeSelf) {
            popup.SetActive(false);
        }
        GameControl.instance.popupCanvas.SetActive(false);
        GameControl.instance.coinsController.gameObject.SetActive(true);

        // p picks rate-us variant 0 (A) or 1 (B). In states -1 to 1 a variant is drawn once with
        // Random.Range(0, 2), which yields 0 or 1, and is then persisted. State 2 forces 0, state
        // 3 forces 1, and any other state leaves 0.
        int p = 0;
        switch (GeneralStats.rateUsPopupState.content) {
            case -1:
            case 0:
            case 1:
                if (GeneralStats.rateUsPopupPanel.content < 0) 
                    GeneralStats.rateUsPopupPanel.SetValue(Random.Range(0, 2));
                p = GeneralStats.rateUsPopupPanel.content;
                break;
            case 2: p = 0; break;
            case 3: p = 1; break;
        }
        
        if (skin) {
            // Variant 0 needs at least 1 claimed chest and variant 1 needs at least 2. Rate-us
            // must also be enabled and not yet shown, and the skin index must not be 40, 41 or 42.
            if (GeneralStats.claimedChests.content >= (p == 0 ? 1 : 2) && GeneralStats.showRateUs.content && !GeneralStats.rateUsShowed.content && actualIndex != 40 && actualIndex != 41 && actualIndex != 42) {
                // Skips the prompt while the store is open. A missing store instance counts as
                // closed.
                if (StoreController.instance == null || !StoreController.instance.gameObject.activeSelf) {
                    if (!startAnim) {
                        SkinsController.instance.rateUsPopup.Prepare(true, "newSkin");

                        // Counts every prompt shown, but reports the view to analytics only in
                        // state 1, tagged with A or B from p.
                        GeneralStats.rateUsPopupShowed.SetValue(GeneralStats.rateUsPopupShowed.content + 1);
                        if (GeneralStats.rateUsPopupState.content == 1) StaticAnalytics_GameAnalytics.SendGameAnalytics("RatePopup:Visto" + (p == 0 ? "A" : "B"), GeneralStats.rateUsPopupShowed.content);
                    }
                }
            }
        }
        // The follow-ups run in this order: the game-over notice for a chef popup without
        // endAction, then the start animation, then endAction, then the chest background.
        if (!skin && endAction == null) ClienchefsGameOverController.instance.ClosedChefPopup();
        if (startAnim) GameControl.instance.StartAnim();
        if (endAction != null) endAction();
        if (avoidBackground) QuestController.instance.chestAnimator.CloseBackground();
    }

    private void Update() {
        // PingPong(t * 2, 1) goes from 0 to 1 and back once per second, so the scale swings
        // between 0.9 and 1.1. At t = 0.25 the value is 0.5 and the scale is 1.0. Without the gem
        // the scale stays at 1.
        shareButton.transform.localScale = Vector3.one * (shareGem.enabled ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1)) : 1);
    }

    /// <summary>
    /// Back navigation closes the popup and returns true.
    /// </summary>
    public override bool DoBack() {
        Close();
        return true;
    }
}
