/*
 * Drives one skin slot in the skin menu. SetSkin stores the ID and loads the slot's sprites from
 * SkinsController's dictionaries, so those dictionaries must be built first. RefreshState repaints
 * the slot as unlocked or locked and reports whether the current chef wears it, while RefreshText
 * updates only the price label. Button either equips an unlocked skin and has SkinsController
 * refresh every panel, or opens a popup. The seasonal and parpadeo fields carry results of
 * RefreshState into RefreshText and Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinPanel : MonoBehaviour
{
    public SpriteRenderer body, back, front, behindEyes;

    public SpriteRenderer[] hands;

    public int skinID;

    public Color skinLockedColor;

    public SpriteRenderer maniqui;

    public Color maniquiNormalColor, maniquiLockedColor;

    public Image background;

    public Sprite normalBackground, lockedBackground;

    public Image tick, greenEdge;

    public Image buttonBackground;

    public Sprite buttonBackgroundMoney, buttonBackgroundFree;

    public Text price;

    public GameObject currency;

    public Image currencyImage;

    public Sprite currencyNormal, currencyHard;

    public GameObject buttonCanvas;

    public GameObject button;

    public Image lockImage;

    public Image notifImage;

    public HorizontalLayoutGroup buttonLayout;

    public CanvasGroup canvasGroup;

    /// <summary>
    /// Set only when skin 0 is shown locked; while true, Update pulses the button background's
    /// scale.
    /// </summary>
    bool parpadeo;

    /// <summary>
    /// Holds skinID when it appears in SpecialEventController.monthToSkinId, else -1; RefreshState
    /// sets it and RefreshText reads it to pick the label.
    /// </summary>
    int seasonal = -1;

    public void SetSkin(int id)
    {
        skinID = id;
        Refresh();
    }

    /// <summary>
    /// Only unlocked skins get their notification toggled; a locked skin keeps the notifImage state
    /// that RefreshState left, which is off.
    /// </summary>
    public void RefreshNew()
    {
        if (!gameObject.activeSelf)
            return;

        if (GeneralStats.skinsUnlocked.prefs[skinID].content)
        {
            notifImage.enabled = GeneralStats.newSkinsUnlocked.prefs[skinID].content;
        }
    }

    /// <summary>
    /// Returns true only when the skin is unlocked and is the one stored as equipped for the
    /// current chef index. Inactive panels return false without repainting, so RefreshPanels never
    /// picks them as the equipped slot.
    /// </summary>
    public bool RefreshState()
    {
        if (!gameObject.activeSelf)
            return false;

        if (GeneralStats.skinsUnlocked.prefs[skinID].content)
        {
            maniqui.color = maniquiNormalColor;
            background.sprite = normalBackground;
            body.color = Color.white;
            back.color = Color.white;
            front.color = Color.white;
            foreach (SpriteRenderer s in hands)
            {
                s.color = Color.white;
            }

            bool equipped = GeneralStats.skinsEquipped.prefs[GameControl.instance.chef.index].content == skinID;

            tick.enabled = equipped;
            greenEdge.enabled = equipped;

            if (!buttonCanvas.activeSelf)
                buttonCanvas.SetActive(true);

            if (button.activeSelf)
                button.SetActive(false);

            lockImage.enabled = false;

            notifImage.enabled = GeneralStats.newSkinsUnlocked.prefs[skinID].content;

            parpadeo = false;

            canvasGroup.interactable = true;

            return equipped;
        }

        maniqui.color = maniquiLockedColor;
        background.sprite = lockedBackground;
        body.color = skinLockedColor;
        back.color = skinLockedColor;
        front.color = skinLockedColor;

        foreach (SpriteRenderer s in hands)
        {
            s.color = skinLockedColor;
        }

        tick.enabled = false;
        greenEdge.enabled = false;
        notifImage.enabled = false;

        // A non-negative price means the skin is bought with currency; a negative price shows the
        // free-button sprite and a text label instead of a number.
        bool buyWithMoney = SkinsController.instance.skinsPricesDictionary[skinID] >= 0;

        buttonBackground.sprite = buyWithMoney ? buttonBackgroundMoney : buttonBackgroundFree;

        seasonal = -1;

        foreach (int e in SpecialEventController.monthToSkinId)
        {
            if (e == skinID)
                seasonal = e;
        }

        price.text = buyWithMoney ? string.Empty + SkinsController.instance.skinsPricesDictionary[skinID] : seasonal >= 0 ? Localization.GetText("skin_popup", 5) : Localization.GetText("skin_popup", 3);
        // The price turns red when the chosen balance is below the price, e.g. 200 soft coins
        // against a price of 250. With a negative price, any non-negative balance stays white.
        price.color = (SkinsController.instance.priceIsSoftDictionary[skinID] ? GeneralStats.coins.content : GeneralStats.hardCoins.content) >= SkinsController.instance.skinsPricesDictionary[skinID] ? Color.white : Color.red;

        if (currency.activeSelf != buyWithMoney)
            currency.SetActive(buyWithMoney);

        if (button.activeSelf != !buyWithMoney)
            button.SetActive(!buyWithMoney);

        canvasGroup.interactable = true;

        lockImage.enabled = true;

        price.alignment = buyWithMoney ? TextAnchor.MiddleRight : TextAnchor.MiddleCenter;
        buttonLayout.padding.left = buyWithMoney ? 6 : 0;

        currencyImage.sprite = SkinsController.instance.priceIsSoftDictionary[skinID] ? currencyNormal : currencyHard;

        if (!buttonCanvas.activeSelf)
            buttonCanvas.SetActive(true);

        // Skin 0 is the only locked skin that starts the pulse; other locked skins leave parpadeo
        // as earlier calls set it.
        if (skinID == 0)
            parpadeo = true;

        return false;
    }

    /// <summary>
    /// Updates only the button sprite and the price text and color. It relies on seasonal from the
    /// last RefreshState and leaves the currency icon, lock and button visibility alone.
    /// </summary>
    public void RefreshText()
    {
        if (skinID >= 0)
        {
            bool buyWithMoney = SkinsController.instance.skinsPricesDictionary[skinID] >= 0;

            buttonBackground.sprite = buyWithMoney ? buttonBackgroundMoney : buttonBackgroundFree;

            price.text = buyWithMoney ? string.Empty + SkinsController.instance.skinsPricesDictionary[skinID] : seasonal >= 0 ? Localization.GetText("skin_popup", 5) : Localization.GetText("skin_popup", 3);
            price.color = (SkinsController.instance.priceIsSoftDictionary[skinID] ? GeneralStats.coins.content : GeneralStats.hardCoins.content) >= SkinsController.instance.skinsPricesDictionary[skinID] ? Color.white : Color.red;
        }
    }

    /// <summary>
    /// Both hands get the same arm sprite, so hands needs at least two entries; each lookup throws
    /// KeyNotFoundException if skinID is not a dictionary key.
    /// </summary>
    public void Refresh()
    {
        body.sprite = SkinsController.instance.skinsBodiesDictionary[skinID];
        back.sprite = SkinsController.instance.skinsBackDictionary[skinID];
        front.sprite = SkinsController.instance.skinsFrontDictionary[skinID];
        behindEyes.sprite = SkinsController.instance.skinsBehindEyesDictionary[skinID];

        hands[0].sprite = SkinsController.instance.skinsArmsDictionary[skinID];
        hands[1].sprite = SkinsController.instance.skinsArmsDictionary[skinID];
    }

    public void Button()
    {
        MelvovexAudio.WEvent("button", 0f, 1f, 1f);

        // Apart from the click sound, nothing happens unless the main menu reports its bottom
        // panel ready.
        if (MainMenuController.instance.ReadyBottomPanel())
        {
            if (GeneralStats.skinsUnlocked.prefs[skinID].content)
            {
                // Equipping clears the skin's new flag and stores it for the current chef index
                // before applying the sprites. RefreshPanels then repaints every slot and scrolls
                // to the equipped one.
                GeneralStats.newSkinsUnlocked.prefs[skinID].SetValue(false, false);

                GeneralStats.skinsEquipped.prefs[GameControl.instance.chef.index].SetValue(skinID, false);

                GameControl.instance.chef.SetSkin(
                 SkinsController.instance.skinsBodiesDictionary[skinID],
                 SkinsController.instance.skinsArmsDictionary[skinID],
                 SkinsController.instance.skinsBackDictionary[skinID],
                 SkinsController.instance.skinsFrontDictionary[skinID],
                 SkinsController.instance.skinsBehindEyesDictionary[skinID],
                 SkinsController.instance.isKigurumiDictionary[skinID],
                 skinID);

                SkinsController.instance.RefreshPanels();
            }
            else
            {
                bool buyWithMoney = SkinsController.instance.skinsPricesDictionary[skinID] >= 0;

                if (!buyWithMoney)
                {
                    MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
                    if (skinID == 42)
                    {
                        SkinsController.instance.rateUsPopup.Prepare(false, "rateSkin");
                    }
                    else
                    {
                        // The popup gets skinPosition at this skin's array index, so skinID must
                        // appear in skinsIndex.
                        SkinsController.instance.popup.PrepareForSkin(SkinsController.instance.skinPosition[SkinsController.instance.FindIndexForID(skinID)]);
                    }
                }
                else
                {
                    MelvovexAudio.WEvent("popup", 0f, 1f, 1f);
                    SkinsController.instance.popup.PrepareForSkin(SkinsController.instance.skinPosition[SkinsController.instance.FindIndexForID(skinID)]);
                }
            }
        }
    }

    private void Update()
    {
        // PingPong(t * 2, 1) goes from 0 to 1 and back once per second, so the scale runs between
        // 0.9 and 1.1: it is 1.0 at 0.25 s and 1.1 at 0.5 s.
        buttonBackground.transform.localScale = Vector3.one * (parpadeo ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1)) : 1);
    }
}
