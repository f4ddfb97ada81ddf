using System;
using System.Collections.Generic;
using Belnoren;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Missions and achievements. Three active quest slots form a set: slot 0 holds the next
/// sequential (tutorial) quest while one is left, the others are dealt from the normal pool in
/// order. Claiming a finished quest pays it and ticks it; while the cycle's chest is closed the
/// ticked quests keep their slots until the whole set is claimed and the chest is opened, which
/// deals new quests into them. Once the chest is open, a claimed slot is dealt a new quest at
/// once. Each new cycle (or one rewarded video per cycle) closes the chest again and deals new
/// quests into the claimed slots.
/// </summary>
public class QuestController : MonoBehaviour {

    public static QuestController instance;

    /// <summary>
    /// Tomato, Letuce, Egg, Beacon and Onion equal the reward indices Cooking.GiveLvlReward hands
    /// out, which ClienchefsGameOverController casts to Objective. TutorialReward1 + r is the
    /// objective "restaurant r is unlocked" (Purchases adds the restaurant index to it). The shake
    /// objectives follow Cooking.milestonesShake order.
    /// </summary>
    public enum Objective {
        Coins = 0, Clients = 1, HardCoins = 2, Tomato = 3, Letuce = 4,
        Red = 5, Yellow, Blue, Orange, Green, Purple, Brown,
        WhiteRed, WhiteYellow, WhiteBlue, WhiteOrange, WhiteGreen, WhitePurple, WhiteBrown, White,
        Cheese = 20, NuggetsExtra, MuffinExtra, Skins,
        Egg = 24, Beacon = 25, Onion = 26,
        TutorialReward1 = 27, RestaurantArtic, RestaurantJapanese, RestaurantJungle, RestaurantChinese,
        RestaurantGerman, RestaurantUnicorn, RestaurantMexican, RestaurantSpanish, RestaurantVeggie,
        Chefs, Chests, Restaurants
    }

    /// <summary>
    /// One active slot. GeneralStats.LoadPrefs binds the prefs; objective and qty come from the
    /// quest the slot holds. index is the quest's position in its list (-1 = empty), extraInfo the
    /// id of the sequential quest it holds (-1 = a normal quest).
    /// </summary>
    public class QuestInstance {
        public PrefInt index;
        public PrefBool readyToChange;
        public PrefInt progress;
        public PrefInt questAttempts;
        public PrefBool claimed;
        public PrefInt extraInfo;
        public Objective objective;
        public int qty;
    }

    /// <summary>
    /// A quest: objective, target and coin prize. Only sequential quests get the prefs, bound in
    /// LoadPrefs under their id; prize records the coins paid when it was claimed.
    /// </summary>
    public class QuestTemplate {
        public int id;
        public Objective objective;
        public int qty;
        public int coins;
        public PrefBool claimed;
        public PrefInt progress;
        public PrefInt questAttempts;
        public PrefInt prize;

        public QuestTemplate(int _id, Objective _objective, int _qty, int _coins) {
            id = _id;
            objective = _objective;
            qty = _qty;
            coins = _coins;
        }
    }

    /// <summary>
    /// Three tiers of one lifetime figure. localizationIndex is the line in
    /// quests_achievements_new and the line of the {y} subject (-1 = none).
    /// </summary>
    public class Achievement {
        public int id;
        public Objective objective;
        public int[] qty;
        public Tuple<int, int> localizationIndex;
        public int pos;
        public PrefInt progression;
        public PrefInt claimedStatus;

        public Achievement(int _id, Objective _objective, int _bronze, int _silver, int _gold, int _text, int _subject) {
            id = _id;
            objective = _objective;
            qty = new int[] { _bronze, _silver, _gold };
            localizationIndex = new Tuple<int, int>(_text, _subject);
        }
    }

    // Sequential quests, played in this order. GeneralStats.UpdateData turns claimed ids into
    // unlocks, and Purchases marks 52..60 (restaurants 1..9) done, so the ids must stay.
    public QuestTemplate[] questsTutorial = {
        new QuestTemplate(4, Objective.Clients, 3, 20),
        new QuestTemplate(5, Objective.Coins, 100, 20),
        new QuestTemplate(6, Objective.Cheese, 3, 25),
        new QuestTemplate(7, Objective.Red, 2, 25),
        new QuestTemplate(8, Objective.Clients, 5, 30),
        new QuestTemplate(9, Objective.Yellow, 2, 30),
        new QuestTemplate(10, Objective.Coins, 200, 35),
        new QuestTemplate(11, Objective.Blue, 2, 35),
        new QuestTemplate(12, Objective.Cheese, 5, 40),
        new QuestTemplate(13, Objective.Clients, 8, 40),
        new QuestTemplate(14, Objective.Red, 3, 45),
        new QuestTemplate(15, Objective.Coins, 300, 45),
        new QuestTemplate(16, Objective.Yellow, 3, 50),
        new QuestTemplate(17, Objective.Clients, 10, 50),
        new QuestTemplate(18, Objective.Blue, 3, 55),
        new QuestTemplate(19, Objective.Cheese, 8, 55),
        new QuestTemplate(20, Objective.Coins, 500, 60),
        new QuestTemplate(21, Objective.Red, 5, 60),
        new QuestTemplate(22, Objective.Clients, 15, 65),
        new QuestTemplate(23, Objective.Yellow, 5, 65),
        new QuestTemplate(24, Objective.Coins, 750, 70),
        new QuestTemplate(25, Objective.Blue, 5, 70),
        new QuestTemplate(26, Objective.Cheese, 10, 75),
        new QuestTemplate(27, Objective.Clients, 20, 75),
        new QuestTemplate(28, Objective.Red, 8, 80),
        new QuestTemplate(29, Objective.Coins, 1000, 80),
        new QuestTemplate(30, Objective.Yellow, 8, 85),
        new QuestTemplate(31, Objective.Clients, 25, 85),
        new QuestTemplate(32, Objective.Blue, 8, 90),
        new QuestTemplate(33, Objective.Cheese, 15, 90),
        new QuestTemplate(34, Objective.Coins, 1500, 95),
        new QuestTemplate(35, Objective.Red, 10, 95),
        new QuestTemplate(36, Objective.Clients, 30, 100),
        new QuestTemplate(37, Objective.Yellow, 10, 100),
        new QuestTemplate(38, Objective.Coins, 2000, 110),
        new QuestTemplate(39, Objective.Blue, 10, 110),
        new QuestTemplate(40, Objective.Cheese, 20, 120),
        new QuestTemplate(41, Objective.Clients, 40, 120),
        new QuestTemplate(42, Objective.Red, 15, 130),
        new QuestTemplate(43, Objective.Coins, 3000, 130),
        new QuestTemplate(44, Objective.Yellow, 15, 140),
        new QuestTemplate(45, Objective.Clients, 50, 140),
        new QuestTemplate(46, Objective.Blue, 15, 150),
        new QuestTemplate(47, Objective.Cheese, 25, 150),
        new QuestTemplate(48, Objective.Coins, 4000, 160),
        new QuestTemplate(49, Objective.Red, 20, 160),
        new QuestTemplate(50, Objective.Clients, 60, 170),
        new QuestTemplate(51, Objective.Yellow, 20, 170),
        new QuestTemplate(52, Objective.RestaurantArtic, 1, 200),
        new QuestTemplate(53, Objective.RestaurantJapanese, 1, 200),
        new QuestTemplate(54, Objective.RestaurantJungle, 1, 200),
        new QuestTemplate(55, Objective.RestaurantChinese, 1, 200),
        new QuestTemplate(56, Objective.RestaurantGerman, 1, 200),
        new QuestTemplate(57, Objective.RestaurantUnicorn, 1, 200),
        new QuestTemplate(58, Objective.RestaurantMexican, 1, 200),
        new QuestTemplate(59, Objective.RestaurantSpanish, 1, 200),
        new QuestTemplate(60, Objective.RestaurantVeggie, 1, 200),
        new QuestTemplate(61, Objective.Blue, 20, 180),
        new QuestTemplate(62, Objective.Cheese, 30, 180),
        new QuestTemplate(63, Objective.Coins, 5000, 190),
        new QuestTemplate(64, Objective.Clients, 80, 200)
    };

    // The normal pool, dealt in order (normalQuestProgressionIndex); each pass through it is one
    // normalQuestCycle.
    static QuestTemplate[] quests = {
        new QuestTemplate(0, Objective.Clients, 10, 50),
        new QuestTemplate(1, Objective.Coins, 300, 50),
        new QuestTemplate(2, Objective.Red, 3, 60),
        new QuestTemplate(3, Objective.Cheese, 5, 50),
        new QuestTemplate(4, Objective.Tomato, 5, 70),
        new QuestTemplate(5, Objective.Yellow, 3, 60),
        new QuestTemplate(6, Objective.NuggetsExtra, 3, 70),
        new QuestTemplate(7, Objective.Letuce, 5, 70),
        new QuestTemplate(8, Objective.Blue, 3, 60),
        new QuestTemplate(9, Objective.Orange, 2, 80),
        new QuestTemplate(10, Objective.Onion, 5, 70),
        new QuestTemplate(11, Objective.Clients, 20, 80),
        new QuestTemplate(12, Objective.Green, 2, 80),
        new QuestTemplate(13, Objective.Beacon, 5, 70),
        new QuestTemplate(14, Objective.MuffinExtra, 3, 70),
        new QuestTemplate(15, Objective.Purple, 2, 80),
        new QuestTemplate(16, Objective.Egg, 5, 70),
        new QuestTemplate(17, Objective.Coins, 600, 80),
        new QuestTemplate(18, Objective.Brown, 2, 100),
        new QuestTemplate(19, Objective.WhiteRed, 2, 90),
        new QuestTemplate(20, Objective.WhiteYellow, 2, 90),
        new QuestTemplate(21, Objective.WhiteBlue, 2, 90),
        new QuestTemplate(22, Objective.WhiteOrange, 2, 100),
        new QuestTemplate(23, Objective.WhiteGreen, 2, 100),
        new QuestTemplate(24, Objective.WhitePurple, 2, 100),
        new QuestTemplate(25, Objective.WhiteBrown, 2, 120),
        new QuestTemplate(26, Objective.White, 2, 90)
    };

    // Saved under their id, so the list can be reordered. The restaurant ones track each
    // restaurant's level.
    public static List<Achievement> achievements = new List<Achievement> {
        new Achievement(0, Objective.Clients, 100, 1000, 10000, 1, -1),
        new Achievement(1, Objective.Coins, 5000, 50000, 500000, 0, -1),
        new Achievement(2, Objective.HardCoins, 25, 100, 500, 2, -1),
        new Achievement(3, Objective.Restaurants, 2, 5, 10, 10, -1),
        new Achievement(4, Objective.Chefs, 15, 25, 40, 8, -1),
        new Achievement(5, Objective.Skins, 3, 15, 40, 7, -1),
        new Achievement(6, Objective.Chests, 1, 10, 50, 9, -1),
        new Achievement(7, Objective.TutorialReward1, 5, 15, 25, 11, 0),
        new Achievement(8, Objective.RestaurantArtic, 5, 15, 25, 11, 1),
        new Achievement(9, Objective.RestaurantJapanese, 5, 15, 25, 11, 2),
        new Achievement(10, Objective.RestaurantJungle, 5, 15, 25, 11, 3),
        new Achievement(11, Objective.RestaurantChinese, 5, 15, 25, 11, 4),
        new Achievement(12, Objective.RestaurantGerman, 5, 15, 25, 11, 5),
        new Achievement(13, Objective.RestaurantUnicorn, 5, 15, 25, 11, 6),
        new Achievement(14, Objective.RestaurantMexican, 5, 15, 25, 11, 7),
        new Achievement(15, Objective.RestaurantSpanish, 5, 15, 25, 11, 8),
        new Achievement(16, Objective.RestaurantVeggie, 5, 15, 25, 11, 9)
    };

    // Gems paid for the bronze, silver and gold tier.
    static readonly int[] achievementGems = { 5, 10, 20 };

    // A quest cycle lasts twelve hours and ends at local noon and midnight, when the "New quests"
    // notification is due.
    const int cycleSeconds = 12 * 60 * 60;

    [HideInInspector]
    public QuestInstance[] activeQuests = new QuestInstance[3];

    public MissionPanel[] missionPanels;
    public GameObject achievementPrefab;
    public Text timeLeftText;
    public GameObject restartButton;
    public Sprite coinSprite, clientSprite, shakeSprite;
    public int chestGems = 20;

    public CoinsPopup coinsPopup;
    public IngredientPopup ingredientPopup;
    public NewSkinPopupController skinPopup;
    public ChestAnim chestAnimator;

    List<AchievementPanel> achievementPanels;
    float[] shownFill = new float[3];
    float animTimer = -1f;

    void Awake() {
        instance = this;
    }

    /// <summary>
    /// Once at start, after LoadPrefs: one achievement row per achievement under the
    /// achievements list, and the quest set.
    /// </summary>
    public void Initialize() {
        achievementPanels = new List<AchievementPanel>();
        foreach (Achievement a in achievements) {
            achievementPanels.Add(Instantiate(achievementPrefab, GameControl.instance.achievementsScroller).GetComponent<AchievementPanel>());
        }
        EvaluateAchievements();
        LoadQuests();
    }

    void Update() {
        SetNewStartTimeAndCheckIfMustUpdateQuests(false);
        timeLeftText.text = TimeLeftToString(cycleSeconds - Tools.NowSeconds() % cycleSeconds);

        // DoAnim fills the bars from what they showed after the last animation to the current
        // progress in half a second.
        if (animTimer >= 0f) {
            animTimer += Time.deltaTime;
            float t = Mathf.Clamp01(animTimer / 0.5f);
            for (int i = 0; i < missionPanels.Length; i++) {
                missionPanels[i].progressionBar.fillAmount = Mathf.Lerp(shownFill[i], Fill(activeQuests[i]), t);
                if (t >= 1f) {
                    shownFill[i] = Fill(activeQuests[i]);
                }
            }
            if (t >= 1f) {
                animTimer = -1f;
            }
        }
    }

    //MISSIONS

    /// <summary>
    /// Deals a quest into every empty or replaceable slot and rebuilds the rows for the current
    /// restaurant (its ingredient names and icons).
    /// </summary>
    public void LoadQuests() {
        for (int i = 0; i < activeQuests.Length; i++) {
            QuestInstance q = activeQuests[i];
            if (q.index.content < 0 || q.readyToChange.content) {
                NewQuest(i);
            }
            QuestTemplate t = Template(q);
            q.objective = t.objective;
            q.qty = t.qty;
            int kind = Kind(q.objective);
            if (kind == 6) {
                EvaluateQuests(0, 0, q.objective);
            }

            MissionPanel p = missionPanels[i];
            if (kind == 3) {
                p.PrepareForIngredient(Subject(q.objective), -1);
            } else if (kind == 4) {
                p.PrepareForExtra(Subject(q.objective), -1);
            } else if (kind == 6) {
                p.PrepareForRestaurant(Subject(q.objective));
            } else {
                p.PrepareForAux(kind == 0 ? coinSprite : kind == 1 ? clientSprite : shakeSprite);
            }
            if (kind == 5) {
                p.colorHelper.Color(Subject(q.objective));
            }

            string text = Localization.GetText("quests_achievements_new", kind).Replace("{x}", q.qty.ToString());
            if (GetLocalizationIndex(q.objective) != string.Empty) {
                // Ingredient and extra names differ per restaurant; shakes and restaurants have one each.
                text = text.Replace("{y}", Localization.GetText(GetLocalizationIndex(q.objective), kind == 3 || kind == 4 ? GeneralStats.actualScenario.content : Subject(q.objective)));
            }
            p.description.text = text;
        }
        RefreshCoinTexts();
        RefreshMissionsPanel();
    }

    void NewQuest(int _slot) {
        QuestInstance q = activeQuests[_slot];
        QuestTemplate t = _slot == 0 ? Array.Find(questsTutorial, x => !x.claimed.content) : null;
        if (t != null) {
            q.index.SetValue(Array.IndexOf(questsTutorial, t), false);
            q.extraInfo.SetValue(t.id, false);
            q.progress.SetValue(t.progress.content, false);
            q.questAttempts.SetValue(t.questAttempts.content, false);
        } else {
            // Quests the current restaurant cannot do yet are passed over.
            do {
                q.index.SetValue(GeneralStats.normalQuestProgressionIndex.content, false);
                if (q.index.content + 1 >= quests.Length) {
                    GeneralStats.normalQuestCycle.Add(1);
                }
                GeneralStats.normalQuestProgressionIndex.SetValue((q.index.content + 1) % quests.Length, false);
            } while (!Doable(quests[q.index.content].objective));
            q.extraInfo.SetValue(-1, false);
            q.progress.SetValue(0, false);
            q.questAttempts.SetValue(0, false);
            StaticAnalytics.NQuest(quests[q.index.content].objective.ToString(), GeneralStats.normalQuestCycle.content, "Start");
        }
        q.claimed.SetValue(false, false);
        q.readyToChange.SetValue(false, false);
        shownFill[_slot] = 0f;
    }

    QuestTemplate Template(QuestInstance _quest) {
        return _quest.extraInfo.content >= 0 ? GetTutorialQuestWithID(_quest.extraInfo.content) : quests[_quest.index.content];
    }

    static bool Doable(Objective _objective) {
        switch (Kind(_objective)) {
            case 3:
                return !Cooking.instance.BurguerIngredientsExcluded().Contains(Subject(_objective));
            case 4:
                return !Cooking.instance.ExtrasExcluded().Contains(Subject(_objective));
            case 5:
                return Cooking.instance.UnlockedShakesIndex().Contains(Subject(_objective));
        }
        return true;
    }

    /// <summary>
    /// The line of quests_achievements_new for a quest of this objective, which also sorts
    /// objectives: 0 coins, 1 clients, 2 gems, 3 burger ingredient, 4 extra, 5 shake,
    /// 6 restaurant unlock.
    /// </summary>
    static int Kind(Objective _objective) {
        if (_objective >= Objective.Red && _objective <= Objective.White) {
            return 5;
        }
        if (_objective >= Objective.TutorialReward1 && _objective <= Objective.RestaurantVeggie) {
            return 6;
        }
        switch (_objective) {
            case Objective.Coins:
                return 0;
            case Objective.Clients:
                return 1;
            case Objective.HardCoins:
                return 2;
            case Objective.NuggetsExtra:
            case Objective.MuffinExtra:
                return 4;
        }
        return 3;
    }

    /// <summary>
    /// The ingredient button, extra, Cooking.milestonesShake index or restaurant an objective
    /// names.
    /// </summary>
    static int Subject(Objective _objective) {
        switch (_objective) {
            case Objective.Tomato:
                return 6;
            case Objective.Letuce:
                return 4;
            case Objective.Cheese:
                return 3;
            case Objective.Egg:
                return 2;
            case Objective.Beacon:
                return 5;
            case Objective.Onion:
                return 8;
            case Objective.NuggetsExtra:
                return 0;
            case Objective.MuffinExtra:
                return 2;
        }
        return Kind(_objective) == 5 ? _objective - Objective.Red : _objective - Objective.TutorialReward1;
    }

    /// <summary>
    /// Re-evaluates the unclaimed active quests with this objective: coin and gem quests add the
    /// amounts, restaurant quests read whether their restaurant is unlocked, and order quests count
    /// the finished orders of the last round.
    /// </summary>
    public void EvaluateQuests(int _coins, int _hardCoins, Objective _objective) {
        foreach (QuestInstance q in activeQuests) {
            if (q.objective != _objective || q.index.content < 0 || q.claimed.content) {
                continue;
            }
            int kind = Kind(_objective);
            if (kind == 6) {
                q.progress.SetValue(GeneralStats.unlockedRestaurants.prefs[Subject(_objective)].content ? q.qty : 0, false);
                continue;
            }
            int add = kind == 0 ? _coins : kind == 2 ? _hardCoins : 0;
            if (kind == 1 || kind >= 3) {
                foreach (Cooking.Order order in Cooking.instance.GetLastOrders()) {
                    if (order.finished && (kind == 1 || (kind == 3 && order.burguerSequence.Contains(Subject(_objective))) || (kind == 4 && order.extraAdded == Subject(_objective)) || (kind == 5 && IsShake(order, Cooking.milestonesShake[Subject(_objective)])))) {
                        add++;
                    }
                }
            }
            q.progress.Add(add);
        }
    }

    static bool IsShake(Cooking.Order _order, List<int> _recipe) {
        List<int> colors = new List<int> { _order.color1, _order.color2, _order.color3, _order.color4 };
        colors.RemoveAll(c => c < 0);
        return colors.Count == _recipe.Count && colors.TrueForAll(_recipe.Contains);
    }

    /// <summary>
    /// A round's progress. Each objective is evaluated once, so two slots with the same objective
    /// are not counted twice.
    /// </summary>
    public void EndGame(int _coins, int _hardCoins) {
        foreach (QuestInstance q in activeQuests) {
            if (q.index.content >= 0 && !q.claimed.content) {
                q.questAttempts.Add(1);
            }
        }
        foreach (Objective objective in Enum.GetValues(typeof(Objective))) {
            EvaluateQuests(_coins, _hardCoins, objective);
        }
        RefreshMissionsPanel();
    }

    /// <summary>
    /// The Cooking.milestonesShake index of the first unclaimed shake quest, or -1.
    /// </summary>
    public int ActiveShakeQuest() {
        foreach (QuestInstance q in activeQuests) {
            if (q.index.content >= 0 && !q.claimed.content && Kind(q.objective) == 5) {
                return Subject(q.objective);
            }
        }
        return -1;
    }

    public QuestTemplate GetTutorialQuestWithID(int _id) {
        return Array.Find(questsTutorial, q => q.id == _id);
    }

    /// <summary>
    /// Claim button of mission row _slot. Pays a finished quest's coins and ticks it; the slot is
    /// refilled at once if the cycle's chest is open, else with the set when the chest opens.
    /// </summary>
    public void Claim(int _slot) {
        QuestInstance q = activeQuests[_slot];
        if (q.claimed.content || q.progress.content < q.qty) {
            return;
        }
        MelvovexAudio.WEvent("button");
        QuestTemplate t = Template(q);
        q.claimed.SetValue(true, false);
        GeneralStats.AddCoins(t.coins);
        GameControl.instance.coinsController.StartAnim(0, missionPanels[_slot].claimButton.transform.position, t.coins, false);
        if (q.extraInfo.content >= 0) {
            t.claimed.SetValue(true, false);
            t.progress.SetValue(q.progress.content, false);
            t.questAttempts.SetValue(q.questAttempts.content, false);
            t.prize.SetValue(t.coins, false);
            if (Kind(t.objective) == 6) {
                StaticAnalytics.FirstRestaurantQuestCompleted(t.id.ToString(), q.questAttempts.content);
            } else {
                StaticAnalytics.SecuencialQuestCompleted(t.id.ToString(), q.questAttempts.content);
            }
            GeneralStats.UpdateData();
        } else {
            StaticAnalytics.CycleQuestCompleted(t.id.ToString(), q.questAttempts.content, GeneralStats.normalQuestCycle.content);
        }
        EvaluateAchievements();
        RefreshAchievementsPanel(true);
        RefreshMissionsPanel();
        if (GeneralStats.chestClaimed.content) {
            Refill(false);
        }
    }

    /// <summary>
    /// Chest button: once every quest of the set is claimed, the cycle's chest opens and the set's
    /// slots are dealt new quests. It holds a locked skin that can be bought, or gems once none is
    /// left; the prize is given at once and shown when the chest animation ends.
    /// </summary>
    public void OpenChest() {
        if (GeneralStats.chestClaimed.content || !Array.TrueForAll(activeQuests, x => x.claimed.content)) {
            return;
        }
        GeneralStats.chestClaimed.SetValue(true, false);
        GeneralStats.claimedChests.Add(1);
        StaticAnalytics.NQuestChest("Open");
        List<int> skins = GetLockedNormalSkins();
        int skin = skins.Count > 0 ? skins[UnityEngine.Random.Range(0, skins.Count)] : -1;
        if (skin >= 0) {
            GeneralStats.skinsUnlocked.prefs[skin].SetValue(true, false);
            GeneralStats.newSkinsUnlocked.prefs[skin].SetValue(true, false);
            StaticAnalytics.Got("ChestQuest", "" + skin, GeneralStats.TotalOrders());
        } else {
            GeneralStats.AddHardCoins(chestGems);
            StaticAnalytics.Got("ChestQuest", "gems", GeneralStats.TotalOrders());
        }
        EvaluateAchievements();
        RefreshAchievementsPanel(true);
        Refill(false);
        chestAnimator.StartAnim(() => {
            if (skin >= 0) {
                SkinsController.instance.RefreshPanels();
                skinPopup.PrepareForSkin(skin, false, null, true);
            } else {
                coinsPopup.PrepareFor(false, chestGems, false, false, false, null, true);
            }
        });
    }

    /// <summary>
    /// Ids of the skins still locked that are sold for coins or gems (the others come from
    /// events, links and months).
    /// </summary>
    public List<int> GetLockedNormalSkins() {
        List<int> ids = new List<int>();
        for (int i = 0; i < SkinsController.instance.skinsIndex.Length; i++) {
            int id = SkinsController.instance.skinsIndex[i];
            if (SkinsController.instance.skinsPrices[i] >= 0 && !GeneralStats.skinsUnlocked.prefs[id].content) {
                ids.Add(id);
            }
        }
        return ids;
    }

    /// <summary>
    /// A new quest cycle (or _force) deals new quests into the claimed slots.
    /// </summary>
    public static void SetNewStartTimeAndCheckIfMustUpdateQuests(bool _force) {
        int cycle = (int)(Tools.NowSeconds() / cycleSeconds);
        if (_force || cycle > GeneralStats.questsRestartCycle.content) {
            GeneralStats.questsRestartCycle.SetValue(cycle, false);
            GeneralStats.questsVideoRestartAvailable.SetValue(true, false);
            instance.Restart(false);
        }
    }

    /// <summary>
    /// Restart button: once per cycle a rewarded video deals new quests into every slot but an
    /// unfinished sequential quest.
    /// </summary>
    public void RestartQuests() {
        if (GeneralStats.questsVideoRestartAvailable.content && Publi.ready) {
            Publi.ShowRewardedAd(() => {
                StaticAnalytics.SeenVideo("quests");
                GeneralStats.questsVideoRestartAvailable.SetValue(false, false);
                GeneralStats.timesQuestsRestarted.Add(1);
                Restart(true);
                PrepareAnim();
                DoAnim();
            }, () => Veil.instance.ActiveVeilWithTimer(5), () => Veil.instance.DisableVeil());
        }
    }

    void Restart(bool _unclaimed) {
        GeneralStats.chestClaimed.SetValue(false, false);
        Refill(_unclaimed);
    }

    /// <summary>
    /// Deals new quests into the claimed slots and, with _unclaimed, into every normal quest's.
    /// </summary>
    void Refill(bool _unclaimed) {
        foreach (QuestInstance q in activeQuests) {
            if (q.claimed.content || (_unclaimed && q.extraInfo.content < 0)) {
                q.readyToChange.SetValue(true, false);
            }
        }
        LoadQuests();
    }

    public static string TimeLeftToString(long _seconds) {
        return Tools.SecondsToText((int)Math.Max(0, _seconds));
    }

    public static string TimeLeftToStringLong(long _seconds) {
        long days = _seconds / 86400;
        return (days > 0 ? days + "d " : string.Empty) + TimeLeftToString(_seconds - days * 86400);
    }

    static float Fill(QuestInstance _quest) {
        return Mathf.Clamp01((float)_quest.progress.content / _quest.qty);
    }

    public void RefreshMissionsPanel() {
        for (int i = 0; i < missionPanels.Length; i++) {
            QuestInstance q = activeQuests[i];
            MissionPanel p = missionPanels[i];
            bool done = q.progress.content >= q.qty;
            p.progressionText.text = Mathf.Min(q.progress.content, q.qty) + "/" + q.qty;
            p.progressionBar.fillAmount = Fill(q);
            p.checkIcon.enabled = q.claimed.content;
            p.notifIcon.enabled = done && !q.claimed.content;
            p.claimButton.alpha = q.claimed.content ? 0f : done ? 1f : 0.5f;
        }
        restartButton.SetActive(GeneralStats.questsVideoRestartAvailable.content);
    }

    public void RefreshCoinTexts() {
        for (int i = 0; i < missionPanels.Length; i++) {
            missionPanels[i].prizeText.text = Template(activeQuests[i]).coins.ToString();
        }
    }

    public void PrepareAnim() {
        animTimer = -1f;
        for (int i = 0; i < missionPanels.Length; i++) {
            missionPanels[i].progressionBar.fillAmount = shownFill[i];
        }
    }

    public void DoAnim() {
        animTimer = 0f;
    }

    //ACHIEVEMENTS

    /// <summary>
    /// Progression follows the lifetime figure; it never goes down.
    /// </summary>
    public void EvaluateAchievements() {
        foreach (Achievement a in achievements) {
            int value;
            switch (a.objective) {
                case Objective.Clients:
                    value = GeneralStats.ordersCompleted.content;
                    break;
                case Objective.Coins:
                    value = GeneralStats.totalCoins.content;
                    break;
                case Objective.HardCoins:
                    value = GeneralStats.totalHardCoins.content;
                    break;
                case Objective.Restaurants:
                    value = Array.FindAll(GeneralStats.unlockedRestaurants.prefs, p => p.content).Length;
                    break;
                case Objective.Chefs:
                    value = Array.FindAll(GeneralStats.chefs, c => c.Unlocked()).Length;
                    break;
                case Objective.Skins:
                    value = Array.FindAll(GeneralStats.skinsUnlocked.prefs, p => p.content).Length;
                    break;
                case Objective.Chests:
                    value = GeneralStats.claimedChests.content;
                    break;
                default:
                    value = GeneralStats.zonesLevel.prefs[Subject(a.objective)].content;
                    break;
            }
            if (value > a.progression.content) {
                a.progression.SetValue(value, false);
            }
        }
        GCenter.CalcPercents();
    }

    /// <summary>
    /// _sort puts the claimable achievements first and the finished ones last, otherwise in list
    /// order; without it the rows keep their achievement (so a claimed row does not move away).
    /// </summary>
    public void RefreshAchievementsPanel(bool _sort = false) {
        if (_sort) {
            achievements.Sort((a, b) => State(a) != State(b) ? State(a) - State(b) : a.pos - b.pos);
        }
        for (int i = 0; i < achievementPanels.Count; i++) {
            achievementPanels[i].SetAchievement(achievements[i]);
            achievementPanels[i].Refresh();
        }
    }

    static int State(Achievement _achievement) {
        if (_achievement.claimedStatus.content >= 3) {
            return 2;
        }
        return _achievement.progression.content >= _achievement.qty[_achievement.claimedStatus.content] ? 0 : 1;
    }

    /// <summary>
    /// Pays the gems of the next tier when its target is reached and returns them; 0 when nothing
    /// is due.
    /// </summary>
    public int DoAchievement(int _id) {
        Achievement a = achievements.Find(x => x.id == _id);
        if (State(a) != 0) {
            return 0;
        }
        int gems = achievementGems[a.claimedStatus.content];
        a.claimedStatus.Add(1);
        GeneralStats.AddHardCoins(gems);
        StaticAnalytics.AchievementCompleted(a.id, a.claimedStatus.content, GeneralStats.TotalOrders());
        return gems;
    }

    /// <summary>
    /// The localization section that names an objective's subject: burger ingredients and extras
    /// per restaurant, shake flavours, restaurant names; empty when there is none.
    /// </summary>
    public static string GetLocalizationIndex(Objective _objective) {
        switch (_objective) {
            case Objective.Tomato:
                return "ingredients_tomato";
            case Objective.Letuce:
                return "ingredients_letuce";
            case Objective.Cheese:
                return "ingredients_cheese";
            case Objective.Egg:
                return "ingredients_egg";
            case Objective.Beacon:
                return "ingredients_beacon";
            case Objective.Onion:
                return "ingredients_onion";
            case Objective.NuggetsExtra:
                return "extras_nuggets";
            case Objective.MuffinExtra:
                return "extras_muffin";
        }
        switch (Kind(_objective)) {
            case 5:
                return "shake_flavors";
            case 6:
                return "restaurant_names";
        }
        return string.Empty;
    }
}
