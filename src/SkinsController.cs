/*
 * Keeps parallel per-skin arrays set in the Inspector, turns them into dictionaries keyed by skin
 * ID, and drives every SkinPanel on the menu pages. Awake publishes the instance that panels read.
 * Initialize must build the dictionaries before refreshing, because panels read sprites and prices
 * from them. RefreshPanels and CheckNew find a panel as page * 8 + panel and scroll the swiper to
 * its page.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class SkinsController : MonoBehaviour
{
    public static SkinsController instance;

    public int[] skinsIndex;

    public Sprite[] skinsBodies;

    public Sprite[] skinsBack;

    public Sprite[] skinsFront;

    public Sprite[] skinsBehindEyes;

    public Sprite[] skinsArms;

    public bool[] isKigurumi;

    public int[] skinsPrices;

    public bool[] priceIsSoft;

    /// <summary>
    /// Menu position of each skin, parallel to skinsIndex; PrepareDictionaries turns it into a
    /// position-to-ID map.
    /// </summary>
    public int[] skinPosition;

    public SkinMenuPage[] menuPages;

    public SkinsPopupController popup;

    public ScreenSwipe pagesController;

    public RateUsPoupup rateUsPopup;

    //Diccionarios
    public Dictionary<int, Sprite> skinsBodiesDictionary;

    public Dictionary<int, Sprite> skinsArmsDictionary;

    public Dictionary<int, Sprite> skinsBackDictionary;

    public Dictionary<int, Sprite> skinsFrontDictionary;

    public Dictionary<int, Sprite> skinsBehindEyesDictionary;

    public Dictionary<int, bool> isKigurumiDictionary;

    public Dictionary<int, int> skinsPricesDictionary;

    public Dictionary<int, bool> priceIsSoftDictionary;

    public Dictionary<int, int> skinPositionDictionary;

    public bool refreshPanels;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Builds all dictionaries once, guarded by the bodies dictionary being null. Each array must
    /// be at least as long as skinsIndex, and Add throws on a repeated skin ID or position.
    /// </summary>
    public void PrepareDictionaries()
    {
        if (skinsBodiesDictionary == null)
        {
            skinsBodiesDictionary = new Dictionary<int, Sprite>(skinsIndex.Length);
            skinsBackDictionary = new Dictionary<int, Sprite>(skinsIndex.Length);
            skinsFrontDictionary = new Dictionary<int, Sprite>(skinsIndex.Length);
            skinsBehindEyesDictionary = new Dictionary<int, Sprite>(skinsIndex.Length);
            skinsArmsDictionary = new Dictionary<int, Sprite>(skinsIndex.Length);
            skinsPricesDictionary = new Dictionary<int, int>(skinsIndex.Length);
            priceIsSoftDictionary = new Dictionary<int, bool>(skinsIndex.Length);
            isKigurumiDictionary = new Dictionary<int, bool>(skinsIndex.Length);
            skinPositionDictionary = new Dictionary<int, int>(skinsIndex.Length);

            for (int i = 0; i < skinsIndex.Length; i++)
            {
                skinsBodiesDictionary.Add(skinsIndex[i], skinsBodies[i]);
                skinsBackDictionary.Add(skinsIndex[i], skinsBack[i]);
                skinsFrontDictionary.Add(skinsIndex[i], skinsFront[i]);
                skinsBehindEyesDictionary.Add(skinsIndex[i], skinsBehindEyes[i]);
                skinsArmsDictionary.Add(skinsIndex[i], skinsArms[i]);
                skinsPricesDictionary.Add(skinsIndex[i], skinsPrices[i]);
                priceIsSoftDictionary.Add(skinsIndex[i], priceIsSoft[i]);
                isKigurumiDictionary.Add(skinsIndex[i], isKigurumi[i]);
                // Keyed the other way round. For example, skinPosition[3] = 9 and skinsIndex[3] =
                // 12 map position 9 to skin 12.
                skinPositionDictionary.Add(skinPosition[i], skinsIndex[i]);
            }
        }
    }

    public void Initialize()
    {
        PrepareDictionaries();
        RefreshPanels();
    }

    public void RefreshPanelsText()
    {
        popup.RefreshText();

        for (int page = 0; page < menuPages.Length; page++)
        {
            for (int panel = 0; panel < menuPages[page].panels.Length; panel++)
            {
                menuPages[page].panels[panel].RefreshText();
            }
        }
    }

    public void RefreshPanelsNewState()
    {
        for (int page = 0; page < menuPages.Length; page++)
        {
            for (int panel = 0; panel < menuPages[page].panels.Length; panel++)
            {
                menuPages[page].panels[panel].RefreshNew();
            }
        }
    }

    /// <summary>
    /// Assumes 8 panels per page, and the last equipped panel found wins. With none equipped the
    /// index stays -1, and -1 / 8 is 0 in integer division, so the swiper goes to the first page.
    /// </summary>
    public int RefreshPanels()
    {
        int equippedSkinIndex = -1;

        for (int page = 0; page < menuPages.Length; page++)
        {
            for (int panel = 0; panel < menuPages[page].panels.Length; panel++)
            {
                if (menuPages[page].panels[panel].RefreshState())
                {
                    equippedSkinIndex = page * 8 + panel;
                }
            }
        }

        pagesController.GoToScreen(equippedSkinIndex / 8);

        return equippedSkinIndex;
    }

    public void CheckNew()
    {
        int newSkinIndex = -1;

        // The newSkinIndex == -1 test in both loop conditions stops at the first active panel, in
        // page then panel order, whose skin is flagged new. If none is found, the page stays put.
        for (int page = 0; newSkinIndex == -1 && page < menuPages.Length; page++)
        {
            for (int panel = 0; newSkinIndex == -1 && panel < menuPages[page].panels.Length; panel++)
            {
                if (menuPages[page].panels[panel].gameObject.activeSelf && menuPages[page].panels[panel].skinID >= 0 && GeneralStats.newSkinsUnlocked.prefs[menuPages[page].panels[panel].skinID].content)
                {
                    newSkinIndex = page * 8 + panel;
                }
            }
        }

        if (newSkinIndex != -1)
        {
            pagesController.GoToScreen(newSkinIndex / 8);
        }
    }

    public int FindIndexForID(int id)
    {
        for (int i = 0; i < skinsIndex.Length; i++)
        {
            if (skinsIndex[i] == id)
            {
                return i;
            }
        }
        return -1;
    }

    void Update()
    {
        if (refreshPanels)
        {
            PrepareDictionaries();
            // Runs in the editor through ExecuteInEditMode when refreshPanels is set, treating
            // each loop index as a position looked up in skinPositionDictionary.
            for (int i = 0; i < skinsBodies.Length; i++)
            {
                if (instance == null)
                {
                    instance = this;
                }
                // Page 0 shows its nullPanel and hides its last panel, so page 0 holds only seven
                // skins.
                if (i == 0)
                {
                    menuPages[i].nullPanel.SetActive(true);
                    menuPages[i].panels[menuPages[i].panels.Length - 1].gameObject.SetActive(false);
                }
                Debug.Log(i);
                // Positions 0 to 6 fill page 0, position 7 goes to page 1 panel 0, and later
                // positions shift by one: 8 lands on page 1 panel 1, and 15 on page 2 panel 0.
                menuPages[i == 7 ? 1 : i < 7 ? 0 : (i + 1) / 8].panels[i == 7 ? 0 : i < 7 ? i : (i + 1) % 8].SetSkin(skinPositionDictionary[i]);
            }
            refreshPanels = false;
        }
    }

    /// <summary>
    /// Stores -1 as the current chef's skin and clears its sprites, so the following RefreshPanels
    /// finds no equipped panel and returns to the first page.
    /// </summary>
    public void RemoveSkin()
    {
        MelvovexAudio.WEvent("button", 0f, 1f, 1f);

        GeneralStats.skinsEquipped.prefs[GameControl.instance.chef.index].SetValue(-1, false);

        GameControl.instance.chef.SetSkin(null, null, null, null, null, false, -1);

        RefreshPanels();
    }
}
