/*
 * Acts as the scene-wide controller, reached through the static instance set in Awake, for the
 * menu and the play session. Start brings up saved data, services and menus in a fixed order. The
 * status property and HUD repositioning switch between main, playing and game over. The menu's
 * panel container slides between skins, chefs, quests, upgrades and achievements, keyed by the
 * static activePanel, while RefreshNotified keeps the button badges in step with GeneralStats. A
 * SaveCentral merge only raises a flag, and Update applies it while in main status by reloading
 * quests, scenario and panels. Rewards for outside actions are granted in CheckUnlocks, which runs
 * at start, after Octahedron actions and when focus returns.
 */
using System.Collections.Generic;
using UnityEngine;
using Belnoren;
using UnityEngine.UI;
using System;

/// <summary>
/// Registered with UI_Backable in Awake, so an Escape press in LateUpdate reaches DoBack through
/// UI_Backable.PerformBack.
/// </summary>
public class GameControl: UI_Backable
{
    public Text sequenceIndicator;
    public Text sequenceDone;

    public Transform extraPos;
    public GameObject ingredient;
    public float separation;

    /// <summary>
    /// These two are swapped rather than toggled: the active one is put at anchored position zero
    /// and the other is parked at world position (20, 20, 0), as StartGame, EndGame and HardLeave
    /// do.
    /// </summary>
    public RectTransform ingameHUD;
    public RectTransform mainHUD;

    public Text puntuacionText;
    public GameObject[] scenarios;

    public RectTransform panelsContainer;

    /// <summary>
    /// Update writes the world y of topLine and bottomLine into this material's _Linetop and
    /// _Linebottom floats, only on frames where topLine has moved.
    /// </summary>
    public Material hardcodeMaskMaterial;

    public Transform topLine;
    public Transform bottomLine;

    public StoreController store;
    public OptionsPanel optionsMenu;
    public GameObject eventSystem;
    public GameObject popupCanvas;
    public GameObject storeButton;
    public Image storeNotification;

    public IngameCurtainController curtain;
    public Text lvl;
    public Image lvlBar;
    public GameObject lvlBarObject;

    public Text record;

    private GUIStyle customButton;
    public Sprite shareIconIOS;

    public GameObject exitPopup;
    public Transform exitPopupContainer;
    private ExitPopup exitPopupInstance;

    public ChefPopup chefPopup;

    public ClienchefsGameOverController clienchefsPanel;

    public SpecialEventController specialEvent;
    public GameObject sailorCatsPopup;
    public GameObject sailorcatsDownloadButton;

    /// <summary>
    /// Cache behind the chef property; it may be replaced on any read, so hold the property rather
    /// than a copy of this field.
    /// </summary>
    private ChefController chef_p;
    /// <summary>
    /// The getter re-fetches the selected chef from MainMenuController whenever the cache is null
    /// or MainMenuController.unknownChef is set, so while that flag is on a value given to the
    /// setter is dropped on the next read.
    /// </summary>
    public ChefController chef {
        get {
            if (chef_p == null || MainMenuController.unknownChef) {
                chef_p = MainMenuController.instance.ActualSelectedChef();
            }
            return chef_p;
        }
        set {
            chef_p = value;
        }
    }

    #region Status

    /// <summary>
    /// Numeric values are fixed explicitly; status drives which per-frame work Update does and
    /// whether Octahedron actions are allowed.
    /// </summary>
    public enum GameStatus {
        main = 0,
        playing = 1,
        gameOver = 2,
    }
    private GameStatus m_status = GameStatus.main;
    public GameStatus status {
        get {
            return m_status;
        }
        // Every assignment, even of the same value, re-derives Octahedron.allowed, which is true
        // only in main; writing m_status directly would skip that.
        set {
            m_status = value;
            Octahedron.allowed = m_status == GameStatus.main;
        }
    }

    #endregion

    #region Debug

    private PrefInt debug_m_size = null;
    /// <summary>
    /// Created on first access with the key, merge type and default shown, so nothing touches the
    /// pref until something reads this property.
    /// </summary>
    public PrefInt debug_size {
        get {
            if (debug_m_size == null) {
                debug_m_size = new PrefInt("debug_size", Pref.MergeType.Greater, 16, true);
            }
            return debug_m_size;
        }
    }

    private GameObject blocker;
    private bool active;
    private int pagina;
    private float tuner;
    private bool explanation;
    private bool debugForceRepeat;

    #endregion

    /// <summary>
    /// Awake runs before any Start, so the static instance is set before Start and other scripts go
    /// through GameControl.instance.
    /// </summary>
    private void Awake() {
        GameControl.instance = this;
        UI_Backable.Register(this);
    }


    /// <summary>
    /// Gives a random number inside an interval, provided that it is not included in a input Set of other numbers.
    /// The method also allows the definition of a probability array
    /// </summary>
    /// <returns>The me a number.</returns>
    /// <param name="from">From.</param>
    /// <param name="to">To.</param>
    /// <param name="excluded">Excluded.</param>
    /// <param name="_probs">_probs.</param>
    public static int GiveMeANumber(int from, int to, HashSet<int> excluded, params float[] _probs) {
        // This returns a value in [from, to] that is not in excluded, picked with weights. It
        // returns int.MinValue when every value is excluded or when _probs is given with a length
        // other than to - from + 1. No weights at all (an empty array) means equal weights.
        if (_probs != null && _probs.Length == 0) _probs = null;
        // The candidate values and their weights are kept in two parallel lists, and index k in
        // one matches index k in the other.
        List<int> possible = new List<int>(32);
        List<float> possible_probs = new List<float>(32);

        // The check runs after an empty array is turned into null, so only a non-empty array of
        // the wrong length fails.
        if(_probs!=null && _probs.Length != (to - from + 1)) {
            Debug.LogError("mismatch between pobabilities and numbers qty");
            return int.MinValue;
        }

        for (int i = from; i <= to; i++) {
            // A weight is taken by its offset from "from", so skipping excluded values keeps each
            // value paired with its own weight. Example: from 2, to 5, excluded {3}, weights {1,
            // 0, 2, 1} give values [2, 4, 5] with weights [1, 2, 1].
            if (!excluded.Contains(i)) {
                possible.Add(i);
                if (_probs != null) {
                    possible_probs.Add(_probs[i - from]);
                } else {
                    possible_probs.Add(1f);
                }
            }
        }
        if (possible.Count > 0) {
            float sum = 0f;
            for (int i = 0; i < possible_probs.Count; i++) {
                sum += possible_probs[i];
            }
            int index = -1;
            // The float overload of Random.Range includes both ends. Continuing the example, the
            // sum is 4, and a point of 2.5 passes cumulative 1 and then reaches 3 at index 1, so
            // the result is 4.
            float point = UnityEngine.Random.Range(0f, sum);
            float cumulative = 0f;
            // The loop stops at the first entry whose running total reaches the point. Only values
            // with a positive weight widen the window that can be picked.
            for (int i = 0; i < possible_probs.Count && index < 0; i++) {
                cumulative += possible_probs[i];
                if (point <= cumulative) {
                    index = i;
                }
            }
            return possible[index];
        } else {
            return int.MinValue;
        }
    }

    public GameObject[] firstTimeDisable;
    public GameObject firstTimePlayButton;
    private bool firstTimeActive = false;

    /// <summary>
    /// Hides every object in firstTimeDisable, tells the main menu to enter its first-time mode,
    /// blocks drag input and shows the dedicated play button, which Update then pulses.
    /// </summary>
    private void PrepareForFirstTime() {
        firstTimeActive = true;
        for (int i = 0; i < firstTimeDisable.Length; i++) {
            firstTimeDisable[i].SetActive(false);
        }
        MainMenuController.instance.SetFirstTime();

        DragController.blockInteraction = true;

        firstTimePlayButton.SetActive(true);
    }

    /// <summary>
    /// Undoes PrepareForFirstTime in reverse, but only when firstTimeActive is set, so EnterMain
    /// can call it every time without effect.
    /// </summary>
    private void ResetFirstTime() {
        if (firstTimeActive) {
            firstTimeActive = false;
            for (int i = 0; i < firstTimeDisable.Length; i++) {
                firstTimeDisable[i].SetActive(true);
            }
            MainMenuController.instance.CancelFirstTime();

            DragController.blockInteraction = false;

            firstTimePlayButton.SetActive(false);
        }
    }

    /// <summary>
    /// Set by the SaveCentral.onMerge handler registered in Start. Update clears it only while
    /// status is main, so a merge that arrives during play is applied after returning to the menu.
    /// </summary>
    private bool refreshed = false;

    private void RefreshRecord() {
        // Label is the localized entry 4 of the "main_menu" table, then a space, then the total
        // record.
        record.text = Localization.GetText("main_menu", 4) + " " + GeneralStats.totalRecord.content;
    }

    /// <summary>
    /// Resets the main HUD and achievement scroll, then refreshes badges, menu, texts, record,
    /// first-time state and level bar. Once orders exist, status returns to main; before the first
    /// completed order status is left as it was.
    /// </summary>
    private void EnterMain(bool avoidMenu = false) {
        mainHUD.anchoredPosition = Vector3.zero;
        achievementsScroller.localPosition = new Vector3(achievementsScroller.localPosition.x, 0f, achievementsScroller.localPosition.z);
        RefreshNotified();
        MainMenuController.instance.ResetPos();
        MainMenuController.instance.RefreshLocked();
        instance.RefreshTexts();

        RefreshRecord();

        ResetFirstTime();
        RefreshLvl();
        // Without avoidMenu it goes through Quests(true), which plays the button event and either
        // slides to the quests panel or runs its animation in place. With avoidMenu it snaps
        // straight to panel 0.
        if (!avoidMenu) {
            Quests(true);
        } else {
            if (activePanel == -2) {
                SkinsController.instance.pagesController.CleanNewLastPanel();
            }
            activePanel = 0;
            // Stopping tweens on this object first keeps a slide that is still running from
            // overwriting the snapped position on its next update.
            iTween.Stop(gameObject);
            SetPanelContainerAnchoredPosition(0);
        }

        if (GeneralStats.ordersCompleted.content > 0) {
            status = GameStatus.main;
        }
    }

    public void RefreshHardCoins() {
        coinsController.SoftRefresh();
    }

    public void RefreshCoins() {
        coinsController.SoftRefresh();
    }

    /// <summary>
    /// Handles Back in priority order: the sailor popup, then pausing during play, then backing out
    /// of the pause menu, then the exit popup. The exit popup is created once and reused while the
    /// reference is non-null. It always returns false.
    /// </summary>
    public override bool DoBack() {
        if (sailorCatsPopup.activeSelf) {
            SailorCatsBack();
        } else if (status == GameStatus.playing && !Cooking.instance.pause.gameObject.activeSelf) {
            Cooking.instance.Pause();
        } else if (status == GameStatus.playing && Cooking.instance.pause.gameObject.activeSelf) {
            Cooking.instance.pause.Back();
        } else {
            if (exitPopupInstance == null) {
                exitPopupInstance = Instantiate(exitPopup, exitPopupContainer).GetComponent<ExitPopup>();
            }
        }
        return false;
    }

    // Use this for initialization
    void Start()
	{
        // Start runs the startup sequence. Several later steps read state set earlier: the
        // scenario is changed only after GeneralStats.UpdateData, and EnterMain runs after quests
        // and the store are set up.
        Application.targetFrameRate = 60;

        // Once the consent text is read, a player who has not answered yet is asked if it asks.
        Legal.RefreshConsent(() => {
            if (!Legal.hideConsent && !Legal.Initialize()) {
                Beacon.instance.ShowConsent();
            }
        }, gameObject);

        // The merge handler only raises a flag. The heavy reload runs in Update on the main thread
        // and only while status is main.
        SaveCentral.onMerge += (SaveCentral.SyncState _syncState) => {
            refreshed = true;
        };
        // The handler is attached before SaveCentral.Initialize, so a merge raised from inside
        // Initialize would still set the flag.
        SaveCentral.Initialize();
		ServerConfigs.Initialize();
        GCenter.Enter();

        store.SoftInit();

        Octahedron.Initialize();

        PubliNetwork[] networks = new PubliNetwork[] { Publi_IronSource.instance };
        Publi.Initialize(networks);

        Localization.Initialize();

        Beacon.ReadFirebaseWS("https://functions.example/rate", (res) => {
            int response = 0;
            // A response that is not an integer leaves rateUsPopupState unchanged. The callback
            // may arrive after startup, because it waits on a web request.
            if(int.TryParse(res, out response)) {
                GeneralStats.rateUsPopupState.SetValue(response);
            }
        }, null, 3f);

        StaticAnalytics.Initialize();
        // Music is either full or muted, mapped from the boolean option to 1 or 0.
        MelvovexAudio.musicVolume = Options.music.content ? 1f : 0f;
        MelvovexAudio.WEvent("app_start");

        // The first restaurant is forced unlocked on every launch, so prefs[0] is always true
        // after this point.
        if (!GeneralStats.unlockedRestaurants.prefs[0].content) {
            GeneralStats.unlockedRestaurants.prefs[0].SetValue(true);
        }

        SetPanelContainerAnchoredPosition(0);

        SkinsController.instance.PrepareDictionaries();
        MainMenuController.instance.Initialize();

        SkinsController.instance.Initialize();
        GeneralStats.UpdateData();
        // The saved index is used directly as an index into scenarios, so it has to be below
        // scenarios.Length.
        ChangeScenario(GeneralStats.actualScenario.content);

        QuestController.instance.Initialize();
        QuestController.instance.RefreshAchievementsPanel(true);
        // Check Daily Store
        store.CheckDailyStore(false);

        // Passing true skips the quest panel slide and animation at launch and snaps to panel 0.
        EnterMain(true);

        // Both in-game HUD and game over panel start parked at (20, 20, 0), and the game object is
        // hidden until StartGame.
        ingameHUD.position = new Vector3(20f, 20f, 0f);
        gameOverPanel.transform.position = new Vector3(20f, 20f, 0f);
        Cooking.instance.game.SetActive(false);
        coinsController.Initialize("InGameInterface");

        chef.ActivateFire(false);

        // Runs after every Octahedron action, whether or not it succeeded, so rewards granted by
        // the action are applied at once.
        Octahedron.actionEnd += (bool success) => {
            CheckUnlocks();
        };

        // Server Sync.
        Octahedron.CheckUnlocks(() => {
            instance.CheckUnlocks();
        });

        UpgradesPanelController.instance.Refresh();

        instance.CheckUnlocks();

        Debug.Log(ControlString());

        // Start enables interaction itself only when no Curtain instance exists.
        if(Curtain.instance == null) {
            AllowInteraction();
        }

        MainMenuController.avoidSFX = false;
        NotificationsManager.Initialize();
    }

    public void RefreshLocalizedTexts() {
        RefreshRecord();
        UpgradesPanelController.instance.RefreshLocalizedTexts();
        SkinsController.instance.RefreshPanelsText();
    }

    /// <summary>
    /// Calls Update once by hand before starting, so that frame's work (XP bar, merge handling,
    /// layout sync) runs before GoPlay.
    /// </summary>
    public void FirstTime() {
        Update();
        GoPlay();
    }

    public void EnableEventSystem() {
        eventSystem.SetActive(true);
    }

    /// <summary>
    /// The event system comes on half a second later through Invoke by method name, so renaming
    /// EnableEventSystem silently stops it. Before any completed order the menu animation starts at
    /// once.
    /// </summary>
    public void AllowInteraction() {
        Invoke("EnableEventSystem", 0.5f);
        if (GeneralStats.ordersCompleted.content <= 0) {
            StartAnim();
        } else {
            if (status == GameStatus.main) {
                // In main status with orders done and skin 40 still locked, the sailor popup is
                // shown, logged once per opening. Otherwise the special event gets the first
                // chance, and the menu animation starts only if the event does not initialize.
                if (GeneralStats.ordersCompleted.content > 0 && !GeneralStats.skinsUnlocked.prefs[40].content) {
                    if (!sailorCatsPopup.activeSelf) {
                        StaticAnalytics.ShowSailor();
                        sailorCatsPopup.SetActive(true);
                    }
                } else {
                    if (!specialEvent.Initialize()) {
                        StartAnim();
                    }
                }
            }
        }
    }

    public void SailorCatsDownload() {
        StaticAnalytics.TapSailor();
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.sailorcats");
    }

    /// <summary>
    /// Closes the popup only if it is open, then takes the same special-event-or-menu-animation
    /// path as AllowInteraction, so Back and the close button behave alike.
    /// </summary>
    public void SailorCatsBack() {
        if (sailorCatsPopup.activeSelf) {
            StaticAnalytics.CloseSailor();
            sailorCatsPopup.SetActive(false);
        }
        if(!specialEvent.Initialize()) {
            StartAnim();
        }
    }

    [HideInInspector]
    public ScenarioContoller actualScenario;

    /// <summary>
    /// Replaces the instantiated scenario prefab only when the index differs, destroying the old
    /// one first. Calling it again with the same index just refreshes curtain, veil, quests and
    /// level bar.
    /// </summary>
    public void ChangeScenario(int scenarioIndex) {
        if (actualScenario == null || scenarioIndex != actualScenario.index) {
            if (actualScenario != null) {
                Destroy(actualScenario.gameObject);
            }
            actualScenario = Instantiate(scenarios[scenarioIndex]).GetComponent<ScenarioContoller>();
        }

        chef.ActivateFire(false);

        // Unlock and first-open state are read by chef.index, the chef resolved from
        // MainMenuController, not by scenarioIndex.
        panelVeilActive = !GeneralStats.unlockedRestaurants.prefs[chef.index].content;
        RefreshLockedPanels();
        if (GeneralStats.unlockedRestaurants.prefs[chef.index].content) {
            // The curtain is opened and then, on the restaurant's first visit, closed again so
            // StartAnim can play the opening with confetti. Saving firstScenarioOpen makes that
            // happen only once per restaurant.
            curtain.SetOpen();
            if (!GeneralStats.firstScenarioOpen.prefs[chef.index].content) {
                curtain.SetClosed();

                curtain.StartAnim();
                ConfetiController.instance.Play();
                MelvovexAudio.WEvent("wee");
                GeneralStats.firstScenarioOpen.prefs[chef.index].SetValue(true);
                chef.HappyFace();
            }
            ChefsUI.RefreshAll(GeneralStats.actualScenario.content);
            QuestController.instance.LoadQuests();
            ShowXPBar();
        } else {
            // For a locked restaurant the level bar is hidden and the curtain stays closed. The
            // veil tween started by RefreshLockedPanels covers the panels.
            if (lvlBarObject.activeSelf) {
                lvlBarObject.SetActive(false);
            }
            curtain.SetClosed();
        }
        RefreshLvl();
        SkinsController.instance.RefreshPanels();
    }

    public void RefreshLvl() {
        // The bar object is shown exactly when the current chef's restaurant is unlocked, and
        // SetActive is called only on a change.
        if(lvlBarObject.activeSelf != GeneralStats.unlockedRestaurants.prefs[chef.index].content) {
            lvlBarObject.SetActive(GeneralStats.unlockedRestaurants.prefs[chef.index].content);
        }

        // The shown level is zonesLevel + 1, capped at lvlXP.Length. The fill is current XP over
        // the XP needed at that level, or full once the level reaches the table length. Example:
        // table length 10, level 3, XP 50 and lvlXP[3] 200 give "4" and 0.25; level 10 gives "10"
        // and 1.
        lvl.text = "" + Mathf.Min(GeneralStats.zonesLevel.prefs[GeneralStats.actualScenario.content].content + 1, GeneralStats.lvlXP.Length);
        lvlBar.fillAmount = (GeneralStats.zonesLevel.prefs[GeneralStats.actualScenario.content].content < GeneralStats.lvlXP.Length) ?
                            (float)GeneralStats.zonesActualXP.prefs[GeneralStats.actualScenario.content].content / (float)GeneralStats.lvlXP[Mathf.Min(GeneralStats.lvlXP.Length - 1, GeneralStats.zonesLevel.prefs[GeneralStats.actualScenario.content].content)].content :
                            1;
    }

    public void NextScenario() {
        // Wraps forward, so with 10 scenarios index 9 goes to 0. PrevScenario wraps 0 back to 9.
        GeneralStats.actualScenario.SetValue((GeneralStats.actualScenario.content + 1) % scenarios.Length);
        ChangeScenario(GeneralStats.actualScenario.content);
    }

    public void PrevScenario() {
        GeneralStats.actualScenario.SetValue((GeneralStats.actualScenario.content - 1 < 0) ? scenarios.Length - 1 : GeneralStats.actualScenario.content - 1);
        ChangeScenario(GeneralStats.actualScenario.content);
    }

    /// <summary>
    /// Builds the debug line that Start logs: app version, then the Octahedron id or "??". If
    /// GCenter's id differs from the saved gc_id both are listed, each as "???" when empty;
    /// otherwise only the saved one is.
    /// </summary>
    private string ControlString() {
        string str = Application.version + " | ";

        if (string.IsNullOrEmpty(Octahedron.id.content)) {
            str += "??\n";
        } else {
            str += Octahedron.id.content + "\n";
        }

        if (GCenter.id != Octahedron.gc_id.content) {
            if (string.IsNullOrEmpty(GCenter.id)) {
                str += "???\n";
            } else {
                str += GCenter.id + "\n";
            }

            if (string.IsNullOrEmpty(Octahedron.gc_id.content)) {
                str += "???\n";
            } else {
                str += Octahedron.gc_id.content + "\n";
            }
        } else {
            if (string.IsNullOrEmpty(Octahedron.gc_id.content)) {
                str += "???\n";
            } else {
                str += Octahedron.gc_id.content + "\n";
            }
        }

        return str;
    }

    private string explanationText = string.Empty;

    /// <summary>
    /// Swaps the HUDs, starts the cooking session and sets status to playing, which turns
    /// Octahedron.allowed off, before the game object is made active.
    /// </summary>
    void StartGame() {
        debugRest.text = "t_sumado: 0";
        MelvovexAudio.WEvent("ingame");
        ingameHUD.anchoredPosition = Vector3.zero;
        mainHUD.position = new Vector3(20f, 20f, 0f);
        Cooking.instance.StartGame();
        status = GameStatus.playing;
        Cooking.instance.game.SetActive(true);
    }

    public Text debugTotal;
    public Text debugRest;
    public Text debugRound;
    public Text debugIngredients;

    public CoinsController coinsController;

    public Image[] menuNotifications;

    public Image[] menuButtonsBackground;
    public Image[] menuButtonsIcons;
    public Sprite menuButtonBackgroundNormal;
    public Sprite menuButtonBackgroundSelected;
    public Color menuButtonsIconColorNormal;
    public Color menuButtonsIconColorSelected;

    /// <summary>
    /// Static, so once the upgrades panel has been shown the upgrade badge stays off for the rest
    /// of the app session; nothing here sets it back to false.
    /// </summary>
    public static bool upgradeNotified = false;
    /// <summary>
    /// Panel ids are -2 skins, -1 chefs, 0 quests, 1 upgrades and 2 achievements. Each badge is
    /// cleared first and then lit only if its panel is not the one showing.
    /// </summary>
    public void RefreshNotified() {
        // Skins
        menuNotifications[0].enabled = false;
        if (activePanel != -2) {
            for (int i = 0; i < GeneralStats.newSkinsUnlocked.prefs.Length; i++) {
                if (GeneralStats.newSkinsUnlocked.prefs[i].content) {
                    menuNotifications[0].enabled = true;
                    break;
                }
            }
        }
        // Chefs
        menuNotifications[1].enabled = false;
        if (activePanel != -1) {
            for (int i = 0; i < GeneralStats.chefsPerRestaurant; i++) {
                // Each restaurant's chefs occupy a block of chefsPerRestaurant entries. With 3 per
                // restaurant, scenario 2 checks indices 6, 7 and 8.
                if (GeneralStats.chefs[GeneralStats.actualScenario.content * GeneralStats.chefsPerRestaurant + i].NewChef()) {
                    menuNotifications[1].enabled = true;
                }
            }
        }
        // Missions
        menuNotifications[2].enabled = false;
        // Starts true and is cleared by any unclaimed quest, so the chest badge lights only when
        // every active quest is claimed but the chest is not.
        bool finalChestNotified = true;
        if (activePanel != 0) {
            for (int i = 0; i < QuestController.instance.activeQuests.Length; i++) {
                if (QuestController.instance.activeQuests[i].progress.content >= QuestController.instance.activeQuests[i].qty && !QuestController.instance.activeQuests[i].claimed.content) {
                    menuNotifications[2].enabled = true;
                }
                if (!QuestController.instance.activeQuests[i].claimed.content) {
                    finalChestNotified = false;
                }
            }
        }
        if (activePanel != 0 && finalChestNotified && !GeneralStats.chestClaimed.content) {
            menuNotifications[2].enabled = true;
        }

        // Upgrades
        menuNotifications[3].enabled = false;
        if (activePanel != 1) {
            if (!upgradeNotified) {
                // Each upgrade track lights the badge when a next level exists and its price is
                // within the coins. Example: level 2, five prices, price[3] 300 and 350 coins
                // light it.
                if (GeneralStats.timeUpgradeLvl.content + 1 < GeneralStats.timeUpgradesPrice.Length && GeneralStats.timeUpgradesPrice[GeneralStats.timeUpgradeLvl.content + 1].content <= GeneralStats.coins.content) {
                    menuNotifications[3].enabled = true;
                }
                if (GeneralStats.tipsUpgradeLvl.content + 1 < GeneralStats.tipsUpgradesPrice.Length && GeneralStats.tipsUpgradesPrice[GeneralStats.tipsUpgradeLvl.content + 1].content <= GeneralStats.coins.content) {
                    menuNotifications[3].enabled = true;
                }
                if (GeneralStats.gemsUpgradeLvl.content + 1 < GeneralStats.gemsUpgradesPrice.Length && GeneralStats.gemsUpgradesPrice[GeneralStats.gemsUpgradeLvl.content + 1].content <= GeneralStats.coins.content) {
                    menuNotifications[3].enabled = true;
                }

            }
        } else {
            upgradeNotified = true;
        }

        // Achievements
        menuNotifications[4].enabled = false;
        if (activePanel != 2) {
            for (int i = 0; i < QuestController.achievements.Count; i++) {
                // claimedStatus counts claimed tiers. The check below 3 keeps the qty lookup in
                // range, and the badge lights when progression reaches the next unclaimed tier's
                // amount.
                if (QuestController.achievements[i].claimedStatus.content < 3 && QuestController.achievements[i].progression.content >= QuestController.achievements[i].qty[QuestController.achievements[i].claimedStatus.content]) {
                    menuNotifications[4].enabled = true;
                }
            }
        }

        // Selected
        for (int i = 0; i < menuButtonsBackground.Length; i++) {
            // Button i stands for panel i - 2, so button 0 is skins and button 4 is achievements;
            // only the active panel's button gets the selected sprite and icon color.
            menuButtonsBackground[i].sprite = (activePanel == i - 2) ? menuButtonBackgroundSelected : menuButtonBackgroundNormal;
            menuButtonsIcons[i].color = (activePanel == i - 2) ? menuButtonsIconColorSelected : menuButtonsIconColorNormal;
        }

        // Store
        storeNotification.enabled = GeneralStats.packBAvailable.content;
    }

    private bool pause = false;
    public Text logText;

    public GameOverUI gameOverPanel;
    public GameObject logGO;

    /// <summary>
    /// Hides the game and in-game HUD and refreshes coins, but leaves status, the main HUD and the
    /// game over panel for the game over flow.
    /// </summary>
    public void EndGame() {
        Cooking.instance.game.SetActive(false);
        ingameHUD.position = new Vector3(20f, 20f, 0f);

        RefreshCoins();
        RefreshHardCoins();
    }

    /// <summary>
    /// Full return from a session: refreshes coins, missions and achievements, parks the game over
    /// panel, and snaps the container to x 0. activePanel is not reset, so EnterMain slides to the
    /// quests panel if another panel was last active.
    /// </summary>
    public void HardLeave() {
        Cooking.instance.game.SetActive(false);
        ingameHUD.position = new Vector3(20f, 20f, 0f);
        RefreshCoins();
        RefreshHardCoins();
        QuestController.instance.RefreshMissionsPanel();
        QuestController.instance.RefreshAchievementsPanel(true);
        gameOverPanel.transform.position = new Vector3(20f, 20f, 0f);

        SetPanelContainerAnchoredPosition(0);
        EnterMain();
    }

    public void ExitGameOver() {
        gameOverPanel.transform.position = new Vector3(20f, 20f, 0f);
        clienchefsPanel.EnterPanel();
    }

    /// <summary>
    /// activePanel is set to 0 before EnterMain, so Quests there finds panel 0 and runs the quest
    /// animation in place instead of tweening.
    /// </summary>
    public void ExitClienchefsPanel() {
        clienchefsPanel.gameObject.SetActive(false);
        if (activePanel == -2) {
            SkinsController.instance.pagesController.CleanNewLastPanel();
        }
        activePanel = 0;
        iTween.Stop(gameObject);
        SetPanelContainerAnchoredPosition(0);
        EnterMain();
    }

    private void GoPlay() {
        // The play-press analytics event is sent only before the first completed order.
        if (GeneralStats.ordersCompleted.content <= 0) {
            StaticAnalytics.PressedPlay((int)StaticAnalytics.GetTime());
        }
        GeneralStats.firstScenarioGame.prefs[GeneralStats.actualScenario.content].SetValue(true);
        MainMenuController.instance.PrepareForPlay();
        StartGame();
    }

    /// <summary>
    /// Play needs the menu to be ready, or no completed orders, and its animation finished. An
    /// unlocked restaurant starts play, a locked one is bought with hard coins if the balance
    /// covers its price, and otherwise the store opens.
    /// </summary>
    public void PlayButton() {
        MelvovexAudio.WEvent("button");
        if (MainMenuController.instance.Ready() || GeneralStats.ordersCompleted.content <= 0) {
            if (MainMenuController.finishedAnimation) {
                if (GeneralStats.unlockedRestaurants.prefs[chef.index].content) {
                    GoPlay();
                } else {
                    if (GeneralStats.hardCoins.content >= GeneralStats.scenarioPrices[chef.index].content) {
                        // newScenario records the restaurant just bought; Share and ShareCallback
                        // use it for the one-time daily share reward.
                        MainMenuController.newScenario = chef.index;
                        GeneralStats.unlockedRestaurants.prefs[chef.index].SetValue(true);
                        MainMenuController.instance.EnableButtons();
                        chef.SetLocked(false);
                        GeneralStats.hardCoins.Add(-GeneralStats.scenarioPrices[chef.index].content);
                        // Recomputed after the unlock is saved, so it becomes false and
                        // RefreshLockedPanels slides the veil away.
                        panelVeilActive = !GeneralStats.unlockedRestaurants.prefs[chef.index].content;
                        RefreshLockedPanels();
                        instance.RefreshCoins();
                        SkinsController.instance.RefreshPanels();
                        QuestController.instance.LoadQuests();
                        MainMenuController.instance.RefreshLocked();
                        RefreshTexts();

                        ConfetiController.instance.Play();
                        MelvovexAudio.WEvent("wee");
                        GeneralStats.firstScenarioOpen.prefs[chef.index].SetValue(true);
                        chef.HappyFace();

                        // ACHIEVEMENTS
                        QuestController.instance.EvaluateAchievements();
                        QuestController.instance.RefreshAchievementsPanel(true);

                        int result = 0;
                        // Counts unlocked restaurants, this purchase included, for the unlock
                        // analytics event.
                        for (int i = 0; i < GeneralStats.unlockedRestaurants.prefs.Length; i++) {
                            if (GeneralStats.unlockedRestaurants.prefs[i].content) {
                                result++;
                            }
                        }
                        StaticAnalytics.CharUnlock(result, chef.index);

                        // Only the first active quest is checked for a restaurant-unlock
                        // objective, and it is evaluated right away so the purchase counts toward
                        // it.
                        if (QuestController.instance.activeQuests[0].objective == QuestController.Objective.RestaurantArtic || QuestController.instance.activeQuests[0].objective == QuestController.Objective.RestaurantJapanese ||
                            QuestController.instance.activeQuests[0].objective == QuestController.Objective.RestaurantJungle || QuestController.instance.activeQuests[0].objective == QuestController.Objective.RestaurantChinese ||
                            QuestController.instance.activeQuests[0].objective == QuestController.Objective.RestaurantGerman || QuestController.instance.activeQuests[0].objective == QuestController.Objective.RestaurantUnicorn ||
                            QuestController.instance.activeQuests[0].objective == QuestController.Objective.RestaurantMexican || QuestController.instance.activeQuests[0].objective == QuestController.Objective.RestaurantSpanish ||
                            QuestController.instance.activeQuests[0].objective == QuestController.Objective.RestaurantVeggie) {
                            QuestController.instance.EvaluateQuests(0, 0, QuestController.instance.activeQuests[0].objective);
                        }
                        ChefsUI.RefreshAll(GeneralStats.actualScenario.content);
                        QuestController.instance.RefreshMissionsPanel();
                        QuestController.instance.PrepareAnim();
                        QuestController.instance.DoAnim();

                        RefreshLvl();
                        curtain.StartAnim();
                    } else {
                        Store();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Toggles a debug pause that freezes time scale and shows the log. A log over 6000 characters
    /// keeps only its last 5000; for example 6200 characters drop the first 1200.
    /// </summary>
    public void Pause() {
        pause = !pause;
        if (pause) {
            if (log.Length > 6000) {
                log = log.Substring(log.Length - 5000);
            }
            logText.text = log;
            Time.timeScale = 0f;
            logGO.SetActive(true);
        } else {
            Time.timeScale = 1f;
            logGO.SetActive(false);
        }
    }

    public void Share() {
        // Prepares the share image for the current chef's equipped skin; ShareCallback runs when
        // sharing completes.
        AlternateShare.instance.PrepareForSkin(GeneralStats.skinsEquipped.prefs[chef.index].content, () => {
            ShareCallback();
        }, true);

        StaticAnalytics.Share("Character", GeneralStats.chefsEquipped.prefs[chef.index].content.ToString(), !GeneralStats.dailyShareGemClaimed.content);
        if(MainMenuController.newScenario == chef.index) {
            StaticAnalytics.Share("Restaurant", chef.index.ToString(), !GeneralStats.dailyShareGemClaimed.content);
        }
    }

    /// <summary>
    /// Pays one hard coin only when the shared restaurant is the one just bought and today's share
    /// gem is unclaimed. Resetting newScenario to -1 keeps it from paying twice.
    /// </summary>
    public void ShareCallback() {
        if (MainMenuController.newScenario == chef.index && !GeneralStats.dailyShareGemClaimed.content) {
            GeneralStats.dailyShareGemClaimed.SetValue(true);
            MainMenuController.newScenario = -1;
            coinsController.StartAnim(1, MainMenuController.instance.shareGem.transform.position, 1, true);
            GeneralStats.AddHardCoins(1);
            MainMenuController.instance.EnableButtons();
        }
    }

    public void Leaderboard() {
        GCenter.ShowLeaderboard();
    }

    public GameObject questsPanel;
    public RectTransform questsPanelRect;
    public GameObject achievementsPanel;
    public RectTransform achievementsPanelRect;
    public Transform achievementsScroller;
    public ScrollRect achievementsScrollRect;
    public GameObject skinsPanel;
    public GameObject newUpgradesPanel;
    public GameObject chefsPanel;
    public RectTransform skinsPanelRect;
    public GameObject[] characterPrefabs;

    public RectTransform[] lockedPanelVeils;
    /// <summary>
    /// Static id of the panel the container shows, -2 to 2, matching the badge and button mapping
    /// in RefreshNotified.
    /// </summary>
    public static int activePanel = 0;
    /// <summary>
    /// True while the current chef's restaurant is locked; RefreshLockedPanels reads it to drop or
    /// raise the veils.
    /// </summary>
    internal static bool panelVeilActive = false;

    // Quit detection variable
    private long focusLostTime;

    private static Action<string> ir;

    /// <summary>
    /// Makes StartAnim run MainMenuController's animation at most once per lifetime of this object.
    /// </summary>
    bool animDone = false;

    private static Action it;

    public void Achievements() {
        MelvovexAudio.WEvent("button");
        QuestController.instance.RefreshAchievementsPanel(true);
        if (activePanel != 2) {
            iTween.Stop(gameObject);
            // The target is the negated local x of the panel, so that panel ends up at the
            // container's origin after the 0.2 second slide.
            TweenPanelsContainer(panelsContainer.transform.localPosition.x, -achievementsPanel.transform.localPosition.x, 0.2f, iTween.EaseType.easeInOutCubic);
        }
        if (activePanel == -2) {
            SkinsController.instance.pagesController.CleanNewLastPanel();
        }
        activePanel = 2;
        achievementsScroller.localPosition = new Vector3(achievementsScroller.localPosition.x, 0f, achievementsScroller.localPosition.z);
        // The scroll is reset to the top and its velocity zeroed, so leftover inertia does not
        // move it after the panel appears.
        achievementsScrollRect.velocity = Vector2.zero;
        RefreshNotified();
    }

    public void RefreshTexts() {
        MainMenuController.instance.EnableButtons();
        SkinsController.instance.RefreshPanelsText();
        QuestController.instance.RefreshCoinTexts();
        UpgradesPanelController.instance.RefreshTexts();
    }

    /// <summary>
    /// PrepareAnim runs first so DoAnim has something to play. When a slide is needed DoAnims runs
    /// as the tween's oncomplete, otherwise at once. The avoidSound parameter is not read here.
    /// </summary>
    public void Quests(bool avoidSound = false) {
        MelvovexAudio.WEvent("button");
        QuestController.instance.PrepareAnim();
        if (activePanel != 0) {
            iTween.Stop(gameObject);
            TweenPanelsContainer(panelsContainer.transform.localPosition.x, -questsPanel.transform.localPosition.x, 0.2f, iTween.EaseType.easeInOutCubic, "DoAnims");
        } else {
            DoAnims();
        }
        if(activePanel == -2) {
            SkinsController.instance.pagesController.CleanNewLastPanel();
        }
        activePanel = 0;
        RefreshNotified();
    }

    public void DoAnims() {
        QuestController.instance.DoAnim();
    }

    /// <summary>
    /// Entering skins needs no CleanNewLastPanel; CheckNew runs on arrival and RefreshNotified
    /// keeps the skin badge off while this panel shows.
    /// </summary>
    public void Skins() {
        MelvovexAudio.WEvent("button");
        if (activePanel != -2) {
            iTween.Stop(gameObject);
            TweenPanelsContainer(panelsContainer.transform.localPosition.x, -skinsPanel.transform.localPosition.x, 0.2f, iTween.EaseType.easeInOutCubic);
        }
        activePanel = -2;
        SkinsController.instance.CheckNew();
        RefreshNotified();
    }

    public void Upgrades() {
        MelvovexAudio.WEvent("button");
        if (activePanel == -2) {
            SkinsController.instance.pagesController.CleanNewLastPanel();
        }
        if (activePanel != 1) {
            iTween.Stop(gameObject);
            TweenPanelsContainer(panelsContainer.transform.localPosition.x, -newUpgradesPanel.transform.localPosition.x, 0.2f, iTween.EaseType.easeInOutCubic);
        }
        activePanel = 1;
        RefreshNotified();
    }

    public void Chefs() {
        MelvovexAudio.WEvent("button");
        if (activePanel == -2) {
            SkinsController.instance.pagesController.CleanNewLastPanel();
        }
        if (activePanel != -1) {
            iTween.Stop(gameObject);
            TweenPanelsContainer(panelsContainer.transform.localPosition.x, -chefsPanel.transform.localPosition.x, 0.2f, iTween.EaseType.easeInOutCubic);
        }
        activePanel = -1;
        RefreshNotified();
    }

    public void Store() {
        MelvovexAudio.WEvent("button");
        MelvovexAudio.WEvent("popup");

        store.gameObject.SetActive(true);

        store.Initialize();
        store.DoOpen();
    }

    public void OptionsMenu() {
        MelvovexAudio.WEvent("button");
        MelvovexAudio.WEvent("popup");

        optionsMenu.gameObject.SetActive(true);
        optionsMenu.Opened();
    }

    /// <summary>
    /// Only x changes; the container keeps its anchored y.
    /// </summary>
    private void SetPanelContainerAnchoredPosition(float xPos) {
        panelsContainer.anchoredPosition = new Vector2(xPos, panelsContainer.anchoredPosition.y);
    }

    private void SetLockedPanelsVeilAnchoredPosition(float yPos) {
        for (int i = 0; i < lockedPanelVeils.Length; i++) {
            lockedPanelVeils[i].anchoredPosition = new Vector3(lockedPanelVeils[i].anchoredPosition.x, yPos, 0f);
        }
    }

    /// <summary>
    /// The tween lives on this game object, which is why callers stop it with
    /// iTween.Stop(gameObject). The oncomplete is a method name called on this object, and it falls
    /// back to the empty Null method when none is given.
    /// </summary>
    private void TweenPanelsContainer(float from, float to, float time, iTween.EaseType easeType, string onEnd = null) {
        iTween.ValueTo(gameObject, iTween.Hash("from", from,
                                                "to", to,
                                                "easeType", easeType,
                                                "time", time,
                                                "onupdate", (System.Action<float>)((float x) => {
                                                    SetPanelContainerAnchoredPosition(x);
                                                }),
                                                "oncomplete", (onEnd != null) ? onEnd : "Null"));
    }

    /// <summary>
    /// The value tween is attached to the first veil's object, but each update moves every veil to
    /// the same y.
    /// </summary>
    private void TweenLockedPanelsVeil(float from, float to, float time, iTween.EaseType easeType) {
        iTween.ValueTo(lockedPanelVeils[0].gameObject, iTween.Hash("from", from,
                                                        "to", to,
                                                        "easeType", easeType,
                                                        "time", time,
                                                        "onupdate", (System.Action<float>)((float y) => {
                                                            SetLockedPanelsVeilAnchoredPosition(y);
                                                        })));
    }

    /// <summary>
    /// Default oncomplete target of TweenPanelsContainer; it must stay while that default name is
    /// used.
    /// </summary>
    public void Null() {

    }

    private void OnApplicationFocus(bool focus) {
        // Losing focus flags SocialManager.leftApp. The else branch records the time both on
        // losing focus and on regaining it while the event system is still off.
        if (!focus) {
            SocialManager.leftApp = true;
        }
        if (focus && eventSystem.activeSelf) {
            // If away more than 150 seconds, unlocks are checked with the server first and then
            // locally. Example: lost at 1000 and back at 1200 is 200 seconds, so the server is
            // asked. Shorter absences only check local flags.
            if (Tools.NowSeconds() - focusLostTime > 150) {
                Octahedron.CheckUnlocks(() => {
                    CheckUnlocks();
                });
            } else {
                CheckUnlocks();
            }
        } else {
            focusLostTime = Tools.NowSeconds();
        }
    }

    /// <summary>
    /// Seven blocks, one per outside action, each granting a fixed skin. A block runs only when its
    /// flag is set and the skin is still locked, so repeated calls grant each reward once.
    /// </summary>
    public void CheckUnlocks() {
        if (GeneralStats.wasHopInstalled.content && !GeneralStats.skinsUnlocked.prefs[41].content) {
            GeneralStats.skinsUnlocked.prefs[41].SetValue(true);
            GeneralStats.newSkinsUnlocked.prefs[41].SetValue(true);
            StaticAnalytics.Got("Skins", "" + 41, GeneralStats.TotalOrders());
            StaticAnalytics.Milestones("Hop", GeneralStats.TotalOrders());
            QuestController.instance.EvaluateAchievements();
            QuestController.instance.RefreshAchievementsPanel(true);

            SkinsController.instance.RefreshPanels();
            instance.RefreshNotified();

            // If the skin popup is already showing this skin, the new mark is cleared and the
            // popup's callback updates it in place, so no badge remains for a skin the player is
            // looking at.
            if (SkinsController.instance.popup.gameObject.activeSelf && SkinsController.instance.popup.GetActualSkin() == 41) {
                GeneralStats.newSkinsUnlocked.prefs[41].SetValue(false);
                SkinsController.instance.popup.HopCallback();
            }
        }
        if (GeneralStats.wasSailorInstalled.content && !GeneralStats.skinsUnlocked.prefs[40].content) {
            GeneralStats.skinsUnlocked.prefs[40].SetValue(true);
            GeneralStats.newSkinsUnlocked.prefs[40].SetValue(true);
            StaticAnalytics.Got("Skins", "" + 40, GeneralStats.TotalOrders());
            StaticAnalytics.Milestones("Sailor", GeneralStats.TotalOrders());
            QuestController.instance.EvaluateAchievements();
            QuestController.instance.RefreshAchievementsPanel(true);

            SkinsController.instance.RefreshPanels();
            instance.RefreshNotified();

            if (SkinsController.instance.popup.gameObject.activeSelf && SkinsController.instance.popup.GetActualSkin() == 40) {
                GeneralStats.newSkinsUnlocked.prefs[40].SetValue(false);
                SkinsController.instance.popup.SailorCallback();
            } else if (sailorCatsPopup.activeSelf) {
                MelvovexAudio.WEvent("wee");
                ConfetiController.instance.Play();
                QuestController.instance.skinPopup.PrepareForSkin(40);
            }
        }
        if (GeneralStats.wasRateMade.content && !GeneralStats.skinsUnlocked.prefs[42].content) {
            GeneralStats.skinsUnlocked.prefs[42].SetValue(true);
            GeneralStats.newSkinsUnlocked.prefs[42].SetValue(true);
            StaticAnalytics.Milestones("Rated", GeneralStats.TotalOrders());
            StaticAnalytics.Got("Skins", "" + 42, GeneralStats.TotalOrders());
            QuestController.instance.EvaluateAchievements();
            QuestController.instance.RefreshAchievementsPanel(true);

            SkinsController.instance.RefreshPanels();
            instance.RefreshNotified();
            // The rate popup is not matched by skin id; any open rate popup is treated as showing
            // this reward.
            if (SkinsController.instance.rateUsPopup.gameObject.activeSelf) {
                GeneralStats.newSkinsUnlocked.prefs[42].SetValue(false);
                SkinsController.instance.rateUsPopup.Callback();
            }
        }

        if (GeneralStats.wasTwitterLiked.content && !GeneralStats.skinsUnlocked.prefs[55].content) {
            GeneralStats.skinsUnlocked.prefs[55].SetValue(true);
            GeneralStats.newSkinsUnlocked.prefs[55].SetValue(true);
            StaticAnalytics.Got("Skins", "" + 55, GeneralStats.TotalOrders());
            StaticAnalytics.Milestones("Twitter", GeneralStats.TotalOrders());
            QuestController.instance.EvaluateAchievements();
            QuestController.instance.RefreshAchievementsPanel(true);

            SkinsController.instance.RefreshPanels();
            instance.RefreshNotified();

            if (SkinsController.instance.popup.gameObject.activeSelf && SkinsController.instance.popup.GetActualSkin() == 55) {
                GeneralStats.newSkinsUnlocked.prefs[55].SetValue(false);
                SkinsController.instance.popup.RRSSCallback(55);
            }
        }

        if (GeneralStats.wasYoutubeLiked.content && !GeneralStats.skinsUnlocked.prefs[56].content) {
            GeneralStats.skinsUnlocked.prefs[56].SetValue(true);
            GeneralStats.newSkinsUnlocked.prefs[56].SetValue(true);
            StaticAnalytics.Got("Skins", "" + 56, GeneralStats.TotalOrders());
            StaticAnalytics.Milestones("Youtube", GeneralStats.TotalOrders());
            QuestController.instance.EvaluateAchievements();
            QuestController.instance.RefreshAchievementsPanel(true);

            SkinsController.instance.RefreshPanels();
            instance.RefreshNotified();

            if (SkinsController.instance.popup.gameObject.activeSelf && SkinsController.instance.popup.GetActualSkin() == 56) {
                GeneralStats.newSkinsUnlocked.prefs[56].SetValue(false);
                SkinsController.instance.popup.RRSSCallback(56);
            }
        }

        if (GeneralStats.wasFacebookLiked.content && !GeneralStats.skinsUnlocked.prefs[57].content) {
            GeneralStats.skinsUnlocked.prefs[57].SetValue(true);
            GeneralStats.newSkinsUnlocked.prefs[57].SetValue(true);
            StaticAnalytics.Got("Skins", "" + 57, GeneralStats.TotalOrders());
            StaticAnalytics.Milestones("Facebook", GeneralStats.TotalOrders());
            QuestController.instance.EvaluateAchievements();
            QuestController.instance.RefreshAchievementsPanel(true);

            SkinsController.instance.RefreshPanels();
            instance.RefreshNotified();

            if (SkinsController.instance.popup.gameObject.activeSelf && SkinsController.instance.popup.GetActualSkin() == 57) {
                GeneralStats.newSkinsUnlocked.prefs[57].SetValue(false);
                SkinsController.instance.popup.RRSSCallback(57);
            }
        }

        if (GeneralStats.wasInstagramLiked.content && !GeneralStats.skinsUnlocked.prefs[58].content) {
            GeneralStats.skinsUnlocked.prefs[58].SetValue(true);
            GeneralStats.newSkinsUnlocked.prefs[58].SetValue(true);
            StaticAnalytics.Got("Skins", "" + 58, GeneralStats.TotalOrders());
            StaticAnalytics.Milestones("Instagram", GeneralStats.TotalOrders());
            QuestController.instance.EvaluateAchievements();
            QuestController.instance.RefreshAchievementsPanel(true);

            SkinsController.instance.RefreshPanels();
            instance.RefreshNotified();

            if (SkinsController.instance.popup.gameObject.activeSelf && SkinsController.instance.popup.GetActualSkin() == 58) {
                GeneralStats.newSkinsUnlocked.prefs[58].SetValue(false);
                SkinsController.instance.popup.RRSSCallback(58);
            }
        }
    }

    public void StartAnim() {
        if (!animDone) {
            animDone = true;
            MainMenuController.instance.StartAnim();
        }
    }

    void LateUpdate()
	{
        // Read in LateUpdate, so a Back press is handled after the frame's Update calls.
        if (Input.GetKeyUp(KeyCode.Escape)) {
            UI_Backable.PerformBack();
        }
    }

    public Transform interfaceOrderPosition;
    public Transform interfaceOrderObject;
    /// <summary>
    /// Starts at -1 so the first Update writes the shader lines, unless topLine happens to sit at y
    /// -1.
    /// </summary>
    private float lastToplineY = -1f;

    public Text gameTimeText;
    public Text timeAddedText;
    [HideInInspector]
    public float timeAddedTimer = 0f;

    public CanvasGroup xpBar;
    public RectTransform xpBarInitPos;
    public RectTransform xpBarEndPos;
    private bool showXP = false;
    private bool disappear = false;
    private float showXPTimer = 0f;
    /// <summary>
    /// Fade-in and fade-out durations in seconds. The bar waits 0.5 seconds before fading in, and
    /// the timer stops at showXPTime + 0.5.
    /// </summary>
    private float showXPTime = 0.14f;
    private float hideXPTime = 0.04f;
    /// <summary>
    /// Resets the timer only when the bar is not already showing, so repeated calls do not restart
    /// the delay.
    /// </summary>
    public void ShowXPBar() {
        if (!showXP) {
            showXP = true;
            showXPTimer = 0f;
        }
    }

    /// <summary>
    /// Starts the fade-out and sets disappear. If ShowXPBar follows, the bar first fades out during
    /// the first hideXPTime, then waits until 0.5 seconds before fading back in.
    /// </summary>
    public void HideXPBar() {
        if (showXP) {
            showXP = false;
            showXPTimer = 0f;
            disappear = true;
        }
    }

    public static GameControl instance;

    /// <summary>
    /// Debug text shown by Pause and trimmed there; it is appended elsewhere.
    /// </summary>
    [HideInInspector]
    public string log = string.Empty;

    void Update()
	{
        if (showXP) {
            if (showXPTimer < (showXPTime + 0.5f)) {
                showXPTimer += Time.deltaTime;
                // After a hide followed by a show, the first frame past hideXPTime takes one last
                // fade step and clears disappear, ending the fade-out.
                if (disappear && showXPTimer >= hideXPTime) {
                    float dt = Time.deltaTime / hideXPTime;
                    xpBar.alpha = Mathf.Clamp01(xpBar.alpha - dt);
                    disappear = false;
                }
                // Past 0.5 seconds alpha rises by deltaTime / 0.14 per frame, about nine frames at
                // 60 fps. Position is lerped by alpha, so the slide and the fade end together.
                if (showXPTimer > 0.5f) {
                    float dt = Time.deltaTime / showXPTime;
                    xpBar.alpha = Mathf.Clamp01(xpBar.alpha + dt);
                    disappear = false;
                    xpBar.transform.localPosition = Vector3.Lerp(xpBarInitPos.localPosition, xpBarEndPos.localPosition, xpBar.alpha);
                } else if (disappear) {
                    if (showXPTimer < hideXPTime) {
                        float dt = Time.deltaTime / hideXPTime;
                        xpBar.alpha = Mathf.Clamp01(xpBar.alpha - dt);
                    }
                }
            }
        } else {
            // Fade-out runs only while the timer is under hideXPTime. At 60 fps that is three
            // frames, each taking about 0.42 off alpha, so alpha clamps to 0.
            if (showXPTimer < hideXPTime) {
                showXPTimer += Time.deltaTime;
                float dt = Time.deltaTime / hideXPTime;
                xpBar.alpha = Mathf.Clamp01(xpBar.alpha - dt);
            }
        }
        // Applies a saved-data merge only in main status, reloading options, quests, coins,
        // scenario, skins, locks and upgrades in that order.
        if (refreshed && status == GameStatus.main) {
            refreshed = false;
            Options.RefreshOptionsStatic();
            QuestController.SetNewStartTimeAndCheckIfMustUpdateQuests(false);
            QuestController.instance.LoadQuests();
            QuestController.instance.RefreshAchievementsPanel(true);
            coinsController.Initialize("InGameInterface");
            // This re-runs ChangeScenario on the merged scenario index, which re-instantiates the
            // scenario only if the index differs from the current one. The menu's carousel moves
            // to it too, or its Update would set the scenario back to the page it shows.
            MainMenuController.instance.GoToScreen(GeneralStats.actualScenario.content);
            ChangeScenario(GeneralStats.actualScenario.content);
            SkinsController.instance.Initialize();
            MainMenuController.instance.RefreshLocked();
            UpgradesPanelController.instance.Refresh();
        }

        // PingPong of twice the time runs 0 to 1 and back each second, so the scale pulses between
        // 0.9 and 1.1. The store button pulses only while packBAvailable is true.
        sailorcatsDownloadButton.transform.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1f));
        storeButton.transform.localScale = Vector3.one * (GeneralStats.packBAvailable.content ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1f)) : 1f);

        // The order object follows its anchor, and its scale is recomputed only when it moves.
        // Example: 1080x1920 gives 0.5625 / 0.5625 = 1, 1080x2340 clamps to 0.8205, and an
        // orthographic size of 4.1 makes the last factor 1.
        if (interfaceOrderObject.transform.position != interfaceOrderPosition.transform.position) {
            interfaceOrderObject.transform.position = interfaceOrderPosition.transform.position;
            interfaceOrderObject.transform.localScale = Vector2.one * Mathf.Clamp((float)Screen.width / (float)Screen.height / 0.5625f, 0.82051283f, 1f) * Camera.main.orthographicSize / 4.1f;
        }

        // Both shader floats are rewritten only when topLine's y changes; a move of bottomLine
        // alone is not picked up.
        if (topLine.transform.position.y != lastToplineY) {
            lastToplineY = topLine.transform.position.y;
            hardcodeMaskMaterial.SetFloat("_Linetop", topLine.transform.position.y);
            hardcodeMaskMaterial.SetFloat("_Linebottom", bottomLine.transform.position.y);
        }

        if (firstTimePlayButton.activeSelf) {
            firstTimePlayButton.transform.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f));
        }

        if (status == GameStatus.playing) {
            timeAddedTimer -= Time.deltaTime;
            if(timeAddedTimer < 0f) {
                timeAddedText.text = string.Empty;
            }
        }

        // Octahedron.Check and notification timing run every frame in every status.
        Octahedron.Check();
        NotificationsManager.Update(Time.deltaTime);
    }

    /// <summary>
    /// Stops any running veil tween, then from the first veil's current y either drops the veils to
    /// y 0 with a 0.75 second bounce or slides them to minus their height in 0.5 seconds.
    /// </summary>
    public void RefreshLockedPanels() {
        iTween.Stop(lockedPanelVeils[0].gameObject);

        if (panelVeilActive) {
            TweenLockedPanelsVeil(lockedPanelVeils[0].anchoredPosition.y, 0f, 0.75f, iTween.EaseType.easeOutBounce);
        } else {
            TweenLockedPanelsVeil(lockedPanelVeils[0].anchoredPosition.y, -lockedPanelVeils[0].rect.height, 0.5f, iTween.EaseType.easeInOutCubic);
        }
    }
}
