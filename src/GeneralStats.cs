/*
 * Holds the game's saved player state and its balance tables in one static class. Each balance
 * table (scenario prices, level XP, prizes, upgrade steps and prices, chef progress caps) is built
 * lazily on first read, with one ServerConfigs variable per index and the matching _original entry
 * as its default. Gem upgrade percentages instead come from a single underscore-separated server
 * string, which is parsed again whenever its content changes. LoadPrefs must run before anything
 * else here: it creates the Pref fields, registers most of them with SaveCentral, builds the Chef
 * objects and attaches quest, achievement and tutorial prefs to QuestController. AddCoins and
 * AddHardCoins change balances and then re-evaluate achievements, and UpdateData turns claimed
 * tutorial quests into unlocked ingredient and shake slots.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public static class GeneralStats
{
    /// <summary>
    /// Chefs are stored in blocks of this size, one block per restaurant, so a chef's index is
    /// restaurant * 4 + slot. maxRestaurants divides by this value and GetChef multiplies by it.
    /// </summary>
    public const int chefsPerRestaurant = 4;

    /// <summary>
    /// Soft-currency balance. AddCoins raises it together with totalCoins and compares it against
    /// the price of each upgrade's next level.
    /// </summary>
    public static PrefInt coins;
    public static PrefInt totalCoins;
    /// <summary>
    /// Premium balance. AddHardCoins raises it together with totalHardCoins by the same amount.
    /// </summary>
    public static PrefInt hardCoins;
    public static PrefInt totalHardCoins;
    public static PrefInt gameRecord;

    public static PrefInt happyClientsRecord;
    public static PrefInt servedClientsRecord;
    public static PrefInt coinsRecord;
    public static PrefInt onFireRecord;
    public static PrefInt hardCoinsRecord;
    public static PrefInt normalQuestProgressionIndex;
    public static PrefInt normalQuestCycle;


    /// <summary>
    /// Registered with merge type Lower, while most other ints here use Greater. Its save key is
    /// the string actualScenaario as written.
    /// </summary>
    public static PrefInt actualScenario;
    /// <summary>
    /// One flag per restaurant, sized by maxRestaurants in LoadPrefs and saved under the key
    /// unlockedCharacters.
    /// </summary>
    public static PrefBoolArray unlockedRestaurants;

    /// <summary>
    /// Per-chef arrays, one entry per character prefab. The Chef objects in chefs wrap the matching
    /// entries of chefsProgression and chefsState.
    /// </summary>
    public static PrefIntArray chefsState;
    public static PrefIntArray chefsProgression;
    /// <summary>
    /// One entry per restaurant that holds the chef slot in that block. GetChef adds it to
    /// restaurant * 4, so values are expected to fall in 0..3.
    /// </summary>
    public static PrefIntArray chefsEquipped;
    /// <summary>
    /// One Chef per character prefab, built in LoadPrefs. It stays null until then, and TotalOrders
    /// would throw on the null array.
    /// </summary>
    public static Chef[] chefs;

    /// <summary>
    /// Cache for scenarioPrices. It is null until the first read fills it.
    /// </summary>
    private static ServerInt[] scenarioPrices_p;
    public static ServerInt[] scenarioPrices
    {
        get
        {
            // The array is built only once. After the first read, later edits to
            // scenarioPrices_original are not picked up, and the length always matches that array.
            if (scenarioPrices_p == null)
            {
                scenarioPrices_p = new ServerInt[scenarioPrices_original.Length];
                for (int i = 0; i < scenarioPrices_p.Length; i++)
                {
                    // Keys are the name plus the index. For example, index 3 reads
                    // scenarioPrices_3 with a default of 40.
                    scenarioPrices_p[i] = ServerConfigs.GetVar("scenarioPrices_" + i, scenarioPrices_original[i]);
                }
            }
            return scenarioPrices_p;
        }
    }
    /// <summary>
    /// Ten entries. LoadPrefs sizes unlockedZoneIngredients, zonesLevel and zonesActualXP from
    /// scenarioPrices, so these arrays get the same count.
    /// </summary>
    public static int[] scenarioPrices_original = { 0, 15, 25, 40, 50, 60, 75, 90, 100, 120 };

    private static ServerInt[] lvlXP_p;
    public static ServerInt[] lvlXP
    {
        get
        {
            // Same lazy pattern as scenarioPrices: it is built once on first read, with keys
            // lvlXP_0 to lvlXP_24.
            if (lvlXP_p == null)
            {
                lvlXP_p = new ServerInt[lvlXP_original.Length];
                for (int i = 0; i < lvlXP_p.Length; i++)
                {
                    lvlXP_p[i] = ServerConfigs.GetVar("lvlXP_" + i, lvlXP_original[i]);
                }
            }
            return lvlXP_p;
        }
    }
    /// <summary>
    /// 25 entries. They climb by 10 up to index 9, stay at 100 through index 20, and are 200 from
    /// index 21 on.
    /// </summary>
    public static int[] lvlXP_original = { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 200, 200, 200, 200};

    private static ServerInt[] alternatePrizes_p;
    public static ServerInt[] alternatePrizes
    {
        get
        {
            // Built once with keys alternatePrizes_0 to alternatePrizes_24.
            if (alternatePrizes_p == null)
            {
                alternatePrizes_p = new ServerInt[alternatePrizes_original.Length];
                for (int i = 0; i < alternatePrizes_p.Length; i++)
                {
                    alternatePrizes_p[i] = ServerConfigs.GetVar("alternatePrizes_" + i, alternatePrizes_original[i]);
                }
            }
            return alternatePrizes_p;
        }
    }
    /// <summary>
    /// Has the same 25-entry length as lvlXP and gemPrize. The small values 3, 5, 5 and 10 sit at
    /// indices 10, 14, 18 and 22.
    /// </summary>
    public static int[] alternatePrizes_original = { 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 3, 75, 75, 75, 5, 100, 100, 100, 5, 150, 150, 150, 10, 250, 250};

    private static ServerBool[] gemPrize_p;
    public static ServerBool[] gemPrize
    {
        get
        {
            // Built once through the bool overload of ServerConfigs.GetVar, with keys gemPrize_0
            // to gemPrize_24.
            if (gemPrize_p == null)
            {
                gemPrize_p = new ServerBool[gemPrize_original.Length];
                for (int i = 0; i < gemPrize_p.Length; i++)
                {
                    gemPrize_p[i] = ServerConfigs.GetVar("gemPrize_" + i, gemPrize_original[i]);
                }
            }
            return gemPrize_p;
        }
    }
    /// <summary>
    /// Its true entries are at indices 10, 14, 18 and 22, the same indices where alternatePrizes
    /// holds its small values.
    /// </summary>
    public static bool[] gemPrize_original = {false, false, false, false, false , false, false, false, false, false, true, false, false, false, true, false, false, false, true, false, false, false, true, false, false };

    private static ServerInt[] timeUpgrades_p;
    public static ServerInt[] timeUpgrades
    {
        get
        {
            if (timeUpgrades_p == null)
            {
                timeUpgrades_p = new ServerInt[timeUpgrades_original.Length];
                for (int i = 0; i < timeUpgrades_p.Length; i++)
                {
                    timeUpgrades_p[i] = ServerConfigs.GetVar("timeUpgrades_" + i, timeUpgrades_original[i]);
                }
            }
            return timeUpgrades_p;
        }
    }
    /// <summary>
    /// 16 entries for upgrade levels 0..15. Level 0 adds 0, and each later level adds 2 more than
    /// the previous one.
    /// </summary>
    public static int[] timeUpgrades_original = { 0, 2, 4, 6, 8, 10, 12, 14, 16, 18, 20, 22, 24, 26, 28, 30 };

    private static ServerInt[] timeUpgradesPrice_p;
    public static ServerInt[] timeUpgradesPrice
    {
        get
        {
            if (timeUpgradesPrice_p == null)
            {
                timeUpgradesPrice_p = new ServerInt[timeUpgradesPrice_original.Length];
                for (int i = 0; i < timeUpgradesPrice_p.Length; i++)
                {
                    timeUpgradesPrice_p[i] = ServerConfigs.GetVar("timeUpgradesPrice_" + i, timeUpgradesPrice_original[i]);
                }
            }
            return timeUpgradesPrice_p;
        }
    }
    /// <summary>
    /// Entry n is the cost of reaching time level n, so entry 0 is 0. AddCoins reads entry
    /// timeUpgradeLvl + 1, and at level 15 there is no next price, so no check is made.
    /// </summary>
    public static int[] timeUpgradesPrice_original = { 0, 500, 1000, 1500, 2000, 2500, 3000, 3500, 4000, 5000, 6000, 7000, 8000, 9000, 10000, 20000 };

    private static ServerInt[] tipsUpgrades_p;
    public static ServerInt[] tipsUpgrades
    {
        get
        {
            if (tipsUpgrades_p == null)
            {
                tipsUpgrades_p = new ServerInt[tipsUpgrades_original.Length];
                for (int i = 0; i < tipsUpgrades_p.Length; i++)
                {
                    tipsUpgrades_p[i] = ServerConfigs.GetVar("tipsUpgrades_" + i, tipsUpgrades_original[i]);
                }
            }
            return tipsUpgrades_p;
        }
    }
    /// <summary>
    /// 16 entries for tip levels 0..15. Steps are 5 up to level 10 and 10 from there on.
    /// </summary>
    public static int[] tipsUpgrades_original = { 0, 5, 10, 15, 20, 25, 30, 35, 40, 45, 50, 60, 70, 80, 90, 100 };

    private static ServerInt[] tipsUpgradesPrice_p;
    public static ServerInt[] tipsUpgradesPrice
    {
        get
        {
            if (tipsUpgradesPrice_p == null)
            {
                tipsUpgradesPrice_p = new ServerInt[tipsUpgradesPrice_original.Length];
                for (int i = 0; i < tipsUpgradesPrice_p.Length; i++)
                {
                    tipsUpgradesPrice_p[i] = ServerConfigs.GetVar("tipsUpgradesPrice_" + i, tipsUpgradesPrice_original[i]);
                }
            }
            return tipsUpgradesPrice_p;
        }
    }
    /// <summary>
    /// Entry n is the price of tip level n. AddCoins compares entry tipsUpgradeLvl + 1 against
    /// coins.
    /// </summary>
    public static int[] tipsUpgradesPrice_original = { 0, 1000, 1500, 2000, 2500, 3000, 3500, 4000, 4500, 5000, 10000, 15000, 20000, 25000, 50000, 75000 };

    /// <summary>
    /// Parsed copy of the gem upgrade string. It stays null until CheckGemUpgrades runs for the
    /// first time.
    /// </summary>
    private static float[] m_gemsUpgrades = null;
    /// <summary>
    /// A single server string under the key gemsUpg2. It replaces the per-index variables the other
    /// tables use, so the server can also change how many entries there are.
    /// </summary>
    private static ServerString gemsUpgrades_p;
    public static float[] gemsUpgrades
    {
        get
        {
            // The check runs on every read, so a new server string is parsed before the array is
            // returned.
            CheckGemUpgrades();
            return m_gemsUpgrades;
		}
    }

    public static float[] gemsUpgrades_original = { 0.5f, 1f, 1.5f, 2f, 2.5f, 3f, 3.5f, 4f, 4.5f, 5f, 6f };
    /// <summary>
    /// Default content for gemsUpg2. It lists the same 11 values as gemsUpgrades_original, joined
    /// with underscores.
    /// </summary>
    public static string gemsUpgrades_original_string = "0.5_1_1.5_2_2.5_3_3.5_4_4.5_5_6";
    /// <summary>
    /// Content that was last parsed into m_gemsUpgrades. It starts equal to the default, so the
    /// first parse is triggered by the null cache and not by a mismatch.
    /// </summary>
    public static string gemsUpgrades_current_string = "0.5_1_1.5_2_2.5_3_3.5_4_4.5_5_6";
    
    private static void CheckGemUpgrades()
    {
        if (gemsUpgrades_p == null)
        {
            gemsUpgrades_p = new ServerString("gemsUpg2", gemsUpgrades_original_string);
        }

        // Parses again only when there is no cache yet or the server content differs from what was
        // last parsed. Otherwise the existing array is returned unchanged.
        if (m_gemsUpgrades == null || gemsUpgrades_p.content != gemsUpgrades_current_string)
        {
            // Splitting an empty string gives one empty element, which fails to parse and becomes
            // 1. A trailing underscore such as "0.5_" gives [0.5, 1].
            string[] upgrades = gemsUpgrades_p.content.Split('_');
            m_gemsUpgrades = new float[upgrades.Length];
            for (int i = 0; i < upgrades.Length; i++)
            {
                float perc = 1f;
                // Invariant culture makes "0.5" parse with a dot even on devices whose locale
                // writes decimals with a comma.
                if (float.TryParse(upgrades[i], NumberStyles.Float, CultureInfo.InvariantCulture, out perc))
                {
                    m_gemsUpgrades[i] = perc;
                }
                else
                {
                    // A failed TryParse sets its out value to 0, so the starting value of 1f is
                    // lost and the fallback has to be assigned here.
                    m_gemsUpgrades[i] = 1f;
                }
            }
            // Records what was parsed, so the next read skips parsing until the server content
            // changes.
            gemsUpgrades_current_string = gemsUpgrades_p.content;
        }
    }
        

    private static ServerInt[] gemsUpgradesPrice_p;
    public static ServerInt[] gemsUpgradesPrice
    {
        get
        {
            // Built once with keys gemsUpgradesPrice_0 to gemsUpgradesPrice_10.
            if (gemsUpgradesPrice_p == null)
            {
                gemsUpgradesPrice_p = new ServerInt[gemsUpgradesPrice_original.Length];
                for (int i = 0; i < gemsUpgradesPrice_p.Length; i++)
                {
                    gemsUpgradesPrice_p[i] = ServerConfigs.GetVar("gemsUpgradesPrice_" + i, gemsUpgradesPrice_original[i]);
                }
            }
            return gemsUpgradesPrice_p;
        }
    }
    /// <summary>
    /// 11 entries, the same count as the default gem upgrade string. AddCoins reads entry
    /// gemsUpgradeLvl + 1.
    /// </summary>
    private static int[] gemsUpgradesPrice_original = { 0, 2500, 5000, 10000, 15000, 20000, 25000, 30000, 40000, 50000, 75000 };

    private static ServerInt[] defaultchefMaxProgressions_p;
    public static ServerInt[] defaultchefMaxProgressions
    {
        get
        {
            // Built once with keys defaultchefMaxProgressions_0 onward, one per entry.
            if (defaultchefMaxProgressions_p == null)
            {
                defaultchefMaxProgressions_p = new ServerInt[defaultchefMaxProgressions_original.Length];
                for (int i = 0; i < defaultchefMaxProgressions_p.Length; i++)
                {
                    defaultchefMaxProgressions_p[i] = ServerConfigs.GetVar("defaultchefMaxProgressions_" + i, defaultchefMaxProgressions_original[i]);
                }
            }
            return defaultchefMaxProgressions_p;
        }
    }
    /// <summary>
    /// 40 entries in groups of four, one group per restaurant, and each group starts with 0.
    /// LoadPrefs reads entry i for every character prefab, so this array needs at least as many
    /// entries as there are prefabs.
    /// </summary>
    private static int[] defaultchefMaxProgressions_original = { 0, 100, 300, 600, 0, 150, 300, 600, 0, 150, 300, 600, 0, 150, 300, 600, 0, 150, 300, 600,0, 150, 300, 600, 0, 150, 300, 600, 0, 150, 300, 600, 0, 150, 300, 600, 0, 150, 300, 600 };


    /// <summary>
    /// Current level of each upgrade. They index timeUpgrades, tipsUpgrades and gemsUpgrades and
    /// the matching price tables.
    /// </summary>
    public static PrefInt timeUpgradeLvl;
    public static PrefInt tipsUpgradeLvl;
    public static PrefInt gemsUpgradeLvl;

    public static PrefIntArray skinsEquipped;
    public static PrefBoolArray skinsUnlocked;
    public static PrefBoolArray newSkinsUnlocked;

    /// <summary>
    /// Day values kept as longs. Both default to -1 when nothing has been stored.
    /// </summary>
    public static PrefLong lastSessionDay;
    public static PrefLong lastSessionDaySpecialEvent;
    public static PrefInt lastMonthSpecialEvent;
    public static PrefInt specialEventProgression;

    public static PrefBool packAAvailable;
    public static PrefBool packBAvailable;


    public static PrefBool chestClaimed;
    public static PrefInt packBselected;
    public static PrefInt ordersCompleted;
    public static PrefInt claimedChests;
    public static PrefBool dailyShareGemClaimed;
    public static PrefInt questsRestartCycle;
    public static PrefInt timesQuestsRestarted;
    public static PrefBool questsVideoRestartAvailable;

    public static PrefBool wasTwitterLiked;
    public static PrefBool wasYoutubeLiked;
    public static PrefBool wasFacebookLiked;
    public static PrefBool wasInstagramLiked;

    public static PrefBool wasRateMade;
    public static PrefBool showRateUs;
    public static PrefBool rateUsShowed;

    public static PrefBoolArray firstScenarioGame;
    public static PrefBoolArray firstScenarioOpen;

    public static PrefInt rateUsPopupState;
    public static PrefInt rateUsPopupPanel;
    public static PrefInt rateUsPopupShowed;

    public static PrefBool firstGameDone;
    public static PrefBool wasHopInstalled;
    public static PrefBool wasSailorInstalled;

    public static PrefInt totalRecord;

    /// <summary>
    /// One PrefIntArray per scenario, each 7 long, all attached under a single PrefParent in
    /// LoadPrefs.
    /// </summary>
    public static PrefIntArray[] unlockedZoneIngredients;
    /// <summary>
    /// 14 slots. UpdateData writes slots 0 to 13.
    /// </summary>
    public static PrefIntArray unlockedShakeState;
    public static PrefIntArray zonesLevel;
    public static PrefIntArray zonesActualXP;
    public static PrefInt  record;
    public static PrefInt  sub_record;
    public static PrefInt  storeSkin;


    /// <summary>
    /// Integer division drops any remainder. For example, 42 prefabs give 10 restaurants, and the
    /// last two prefabs belong to no restaurant.
    /// </summary>
    public static int maxRestaurants
    {
        get
        {
            return GameControl.instance.characterPrefabs.Length / chefsPerRestaurant;
        }
    }


    /// <summary>
    /// Adds coins and clears GameControl.upgradeNotified whenever the deposit makes an upgrade's
    /// next level affordable for the first time. Upgrades that were already affordable before the
    /// deposit leave the flag as it is.
    /// </summary>
    public static void AddCoins(int _qty)
    {
        // Snapshot taken before coins changes. Index 0 is time, 1 is tips and 2 is gems.
        bool[] wasAffordable = new bool[3];
        // The length test comes first, so a maxed-out upgrade never indexes past the end of its
        // price table.
        if(timeUpgradeLvl.content + 1 < timeUpgradesPrice.Length && timeUpgradesPrice [timeUpgradeLvl.content + 1].content <= coins.content){ wasAffordable [0] = true; }
        if(tipsUpgradeLvl.content + 1 < tipsUpgradesPrice.Length && tipsUpgradesPrice [tipsUpgradeLvl.content + 1].content <= coins.content){ wasAffordable [1] = true;}
        if(gemsUpgradeLvl.content + 1 < gemsUpgradesPrice.Length && gemsUpgradesPrice [gemsUpgradeLvl.content + 1].content <= coins.content){ wasAffordable [2] = true;}

        // The analytics call and both balance updates sit between the two affordability checks.
        // The second check has to read the new balance.
        StaticAnalytics.AddCoins(_qty);
        coins.Add(_qty);
        totalCoins.Add(_qty);
        // Example with default prices: timeUpgradeLvl 0, coins 450 and _qty 100. The next price is
        // timeUpgradesPrice[1] = 500, which was not affordable at 450 but is at 550, so
        // upgradeNotified becomes false.
        if(timeUpgradeLvl.content + 1 < timeUpgradesPrice.Length && timeUpgradesPrice [timeUpgradeLvl.content + 1].content <= coins.content && !wasAffordable[0]){ GameControl.upgradeNotified = false; }
        if(tipsUpgradeLvl.content + 1 < tipsUpgradesPrice.Length && tipsUpgradesPrice [tipsUpgradeLvl.content + 1].content <= coins.content && !wasAffordable[1]){ GameControl.upgradeNotified = false;}
        if(gemsUpgradeLvl.content + 1 < gemsUpgradesPrice.Length && gemsUpgradesPrice [gemsUpgradeLvl.content + 1].content <= coins.content && !wasAffordable[2]){ GameControl.upgradeNotified = false;}
        // Runs after both balances are updated, so achievement evaluation sees the new totals.
        PossibleNewAchievement();
    }

    /// <summary>
    /// Unlike AddCoins, this does not touch the upgrade notification flag. It only updates the two
    /// premium counters, reports to analytics and re-evaluates achievements.
    /// </summary>
    public static void AddHardCoins(int _qty)
    {
        StaticAnalytics.AddHard(_qty);
        hardCoins.Add(_qty);
        totalHardCoins.Add(_qty);
        PossibleNewAchievement();
    }

    /// <summary>
    /// Sums progress.content over every Chef. It returns 0 for an empty array and needs LoadPrefs
    /// to have filled chefs first.
    /// </summary>
    public static int TotalOrders()
    {
        int totalOrders = 0;
        foreach(Chef c in chefs)
        {
            totalOrders += c.progress.content;
        }

        return totalOrders;
    }

    /// <summary>
    /// Passes straight through to QuestController.instance, so that singleton must exist whenever
    /// coins or hard coins are added.
    /// </summary>
    public static void PossibleNewAchievement()
    {
        QuestController.instance.EvaluateAchievements();
    }

    /// <summary>
    /// Creates every Pref field and hands it to SaveCentral or to a parent pref. It reads
    /// GameControl.instance, SkinsController.instance and QuestController, so those must be ready
    /// before it is called. The order inside it matters where later steps read fields built
    /// earlier.
    /// </summary>
    public static void LoadPrefs()
    {
        // Registered inline with no field keeping a reference to it, default false.
        SaveCentral.AddPref(new PrefBool("noads", Pref.MergeType.Greater, false, true));

        // Each field follows the same pattern: construct with key, merge type and default, then
        // pass to SaveCentral.AddPref.
        record = new PrefInt("record", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(record);
        sub_record = new PrefInt("sub_record", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(sub_record);
        coins = new PrefInt("coins", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(coins);
        hardCoins = new PrefInt("hardCoins", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(hardCoins);
        totalCoins = new PrefInt("totalCoins", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(totalCoins);
        totalHardCoins = new PrefInt("totalHardCoins", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(totalHardCoins);
        gameRecord = new PrefInt("gameRecord", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(gameRecord);
        // Defaults to -1 rather than 0, so 0 remains a valid stored choice.
        packBselected = new PrefInt("packBselected", Pref.MergeType.Greater, -1, true);
        SaveCentral.AddPref(packBselected);
        totalRecord = new PrefInt("totalRecord", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(totalRecord);
        // Uses merge type Local but is still passed to SaveCentral.AddPref.
        normalQuestProgressionIndex = new PrefInt("normalQuestProgressionIndex", Pref.MergeType.Local, 0, true);
        SaveCentral.AddPref(normalQuestProgressionIndex);
        normalQuestCycle = new PrefInt("normalQuestCycle", Pref.MergeType.Greater, 1, true);
        SaveCentral.AddPref(normalQuestCycle);
        actualScenario = new PrefInt("actualScenaario", Pref.MergeType.Lower, 0, true);
        SaveCentral.AddPref(actualScenario);
        timeUpgradeLvl = new PrefInt("timeUpgradeLvl", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(timeUpgradeLvl);
        tipsUpgradeLvl = new PrefInt("tipsUpgradeLvl", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(tipsUpgradeLvl);
        gemsUpgradeLvl = new PrefInt("gemsUpgradeLvl", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(gemsUpgradeLvl);
        storeSkin = new PrefInt("storeSkin", Pref.MergeType.Lower, -1, true);
        SaveCentral.AddPref(storeSkin);

        // Sized through maxRestaurants, which reads GameControl.instance.characterPrefabs.
        unlockedRestaurants = new PrefBoolArray("unlockedCharacters", Pref.MergeType.Greater, false, maxRestaurants, true);
        SaveCentral.AddPref(unlockedRestaurants);
        chefsEquipped = new PrefIntArray("chefsEquipped", Pref.MergeType.UploadChanges, 0, maxRestaurants, true);
        SaveCentral.AddPref(chefsEquipped);
        // The only array here with merge type Incremental. The Chef objects below wrap its
        // entries.
        chefsProgression = new PrefIntArray("chefProgression", Pref.MergeType.Incremental, 0, GameControl.instance.characterPrefabs.Length, true);
        SaveCentral.AddPref(chefsProgression);
        chefsState = new PrefIntArray("chefsState", Pref.MergeType.Greater, 0, GameControl.instance.characterPrefabs.Length, true);
        SaveCentral.AddPref(chefsState);
        // Must come after chefsProgression and chefsState, because each Chef is given their i-th
        // prefs together with the i-th progression cap.
        chefs = new Chef[GameControl.instance.characterPrefabs.Length];
        for (int i = 0; i < GameControl.instance.characterPrefabs.Length; i++)
        {
            chefs[i] = new Chef(chefsProgression.prefs[i], defaultchefMaxProgressions[i], i, chefsState.prefs[i]);
        }
        // These three skin arrays are sized by SkinsController.instance.skinsBodies.Length, with
        // one entry per skin body.
        skinsEquipped = new PrefIntArray("skinsEquipped", Pref.MergeType.Greater, -1, SkinsController.instance.skinsBodies.Length, true);
        SaveCentral.AddPref(skinsEquipped);
        skinsUnlocked = new PrefBoolArray("skinsUnlocked", Pref.MergeType.Greater, false, SkinsController.instance.skinsBodies.Length, true);
        SaveCentral.AddPref(skinsUnlocked);
        newSkinsUnlocked = new PrefBoolArray("newSkinsUnlocked", Pref.MergeType.Greater, false, SkinsController.instance.skinsBodies.Length, true);
        SaveCentral.AddPref(newSkinsUnlocked);

        happyClientsRecord = new PrefInt("happyClientsRecord", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(happyClientsRecord);
        servedClientsRecord = new PrefInt("servedClientsRecord", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(servedClientsRecord);
        coinsRecord = new PrefInt("coinsRecord", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(coinsRecord);
        onFireRecord = new PrefInt("onFireRecord", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(onFireRecord);
        hardCoinsRecord = new PrefInt("hardCoinsRecord", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(hardCoinsRecord);

        claimedChests = new PrefInt("claimedChests", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(claimedChests);
        lastSessionDay = new PrefLong("lastSessionDay", Pref.MergeType.Greater, -1, true);
        SaveCentral.AddPref(lastSessionDay);
        lastSessionDaySpecialEvent = new PrefLong("lastSessionDaySpecialEvent", Pref.MergeType.Greater, -1, true);
        SaveCentral.AddPref(lastSessionDaySpecialEvent);
        lastMonthSpecialEvent = new PrefInt("lastMonthSpecialEvent", Pref.MergeType.Greater, -1, true);
        SaveCentral.AddPref(lastMonthSpecialEvent);
        specialEventProgression = new PrefInt("specialEventProgression", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(specialEventProgression);
        packAAvailable = new PrefBool("packAAvailable", Pref.MergeType.Greater, true, true);
        SaveCentral.AddPref(packAAvailable);
        packBAvailable = new PrefBool("packBAvailable", Pref.MergeType.Greater, true, true);
        SaveCentral.AddPref(packBAvailable);
        dailyShareGemClaimed = new PrefBool("dailyShareGemClaimed", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(dailyShareGemClaimed);
        chestClaimed = new PrefBool("chestClaimed", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(chestClaimed);
        questsVideoRestartAvailable = new PrefBool("questsVideoRestartAvailable", Pref.MergeType.Greater, true, true);
        SaveCentral.AddPref(questsVideoRestartAvailable);

        firstGameDone = new PrefBool("firstGame", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(firstGameDone);
        wasHopInstalled = new PrefBool("wasHopInstalled", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(wasHopInstalled);
        wasSailorInstalled = new PrefBool("wasSailorInstalled", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(wasSailorInstalled);

        ordersCompleted = new PrefInt("ordersCompleted", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(ordersCompleted);
        questsRestartCycle = new PrefInt("questsRestartCycle", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(questsRestartCycle);
        timesQuestsRestarted = new PrefInt("timesQuestsRestarted", Pref.MergeType.Greater, 0, true);
        SaveCentral.AddPref(timesQuestsRestarted);

        //===============================================================
        //LOCAL UNIONS
        //===============================================================
        wasFacebookLiked = new PrefBool("wasFacebookLiked", Pref.MergeType.Local, false, false);
        // This group, down to rateUsPopupShowed, is created with a final argument of false. None
        // of these prefs is passed to SaveCentral.AddPref or registered on a parent.
        wasTwitterLiked = new PrefBool("wasTwitterLiked", Pref.MergeType.Local, false, false);
        wasYoutubeLiked = new PrefBool("wasYoutubeLiked", Pref.MergeType.Local, false, false);
        wasInstagramLiked = new PrefBool("wasInstagramLiked", Pref.MergeType.Local, false, false);

        wasRateMade = new PrefBool("wasRateMade", Pref.MergeType.Local, false, false);
        showRateUs = new PrefBool("showRateUs", Pref.MergeType.Local, true, false);
        rateUsShowed = new PrefBool("rateUsShowed", Pref.MergeType.Local, false, false);

        firstScenarioGame = new PrefBoolArray("firstScenarioGame", Pref.MergeType.Local, false, maxRestaurants, false);
        // Sized per restaurant. firstScenarioOpen defaults to true for every restaurant, and
        // firstScenarioGame defaults to false.
        firstScenarioOpen = new PrefBoolArray("firstScenarioOpen", Pref.MergeType.Local, true, maxRestaurants, false);

        rateUsPopupPanel = new PrefInt("rateUsPopupPanel", Pref.MergeType.Local, -1, false);
        rateUsPopupState = new PrefInt("rateUsPopupState", Pref.MergeType.Local, 0, false);
        rateUsPopupShowed = new PrefInt("rateUsPopupShowed", Pref.MergeType.Local, 0, false);


        //===============================================

        //===============================================================
        //ACTIVE QUESTS
        //===============================================================
        PrefParent activeQuestP = new PrefParent("activeQuests", false, "", false);
        // The parent goes to SaveCentral first. Its children are attached afterwards with Register
        // rather than AddPref.
        SaveCentral.AddPref(activeQuestP);
        // The checker "s" takes the parent's key as its extra argument and defaults to -1. A value
        // still at -1 after construction is set to 1.
        PrefInt checker = new PrefInt("s", Pref.MergeType.Greater, -1, true, activeQuestP.key);
        if (checker.content == -1)
        {
            checker.SetValue(1, false);
        }


        activeQuestP.Register(checker);

        // Exactly three active quest slots. QuestController.instance.activeQuests must already
        // hold at least three elements.
        for (int i = 0; i < 3; i++)
        {

            // Each slot's child parent is keyed by its index, "0" to "2".
            PrefParent p = new PrefParent(i.ToString(), false, "", false);
            activeQuestP.Register(p);

            PrefInt newIndex = new PrefInt("index", Pref.MergeType.Local, -1, false);
            // A fresh QuestInstance replaces whatever was in the slot, and each of its prefs is
            // assigned before being registered.
            QuestController.instance.activeQuests[i] = new QuestController.QuestInstance();
            QuestController.instance.activeQuests[i].index = newIndex;

        
            PrefBool newReadyChange = new PrefBool("readyToChange", Pref.MergeType.Lower, true, false);
            QuestController.instance.activeQuests[i].readyToChange = newReadyChange;


            PrefInt newProg = new PrefInt("progress", Pref.MergeType.Greater, 0, false);
            QuestController.instance.activeQuests[i].progress = newProg;

            PrefInt newQuestAtt = new PrefInt("questAttempts", Pref.MergeType.Greater, 0, false);
            QuestController.instance.activeQuests[i].questAttempts = newQuestAtt;
            
            PrefBool newClaim = new PrefBool("claimed", Pref.MergeType.Greater, false, false);
            QuestController.instance.activeQuests[i].claimed = newClaim;
        
            PrefInt newExtraInfo = new PrefInt("extraInfo", Pref.MergeType.Local, -1, false);
            QuestController.instance.activeQuests[i].extraInfo = newExtraInfo;

            // The six prefs become children of the slot's parent, so their keys such as "index"
            // and "progress" can repeat across slots.
            p.Register(newIndex);
            p.Register(newProg);
            p.Register(newQuestAtt);
            p.Register(newClaim);
            p.Register(newExtraInfo);
            p.Register(newReadyChange);
        }
        //=======================================================  

        //===============================================================
        //ACHIEVEMENTS
        //===============================================================
        PrefParent achieveP = new PrefParent("achievements", false, "", false);
        SaveCentral.AddPref(achieveP);
        // The local variable is reused, but this is a new PrefInt keyed by achieveP.key, separate
        // from the active-quest checker.
        checker = new PrefInt("s", Pref.MergeType.Greater, -1,true, achieveP.key);
        if (checker.content == -1)
        {
            checker.SetValue(1, false);
        }

        

        achieveP.Register(checker);
        for (int i = 0; i < QuestController.achievements.Count; i++)
        {
            
            // Each child parent is keyed by the achievement id. Two achievements with the same id
            // would get parents with the same key.
            PrefParent pachievement = new PrefParent("achievement_" + QuestController.achievements[i].id, false, "", false);
            achieveP.Register(pachievement);
            PrefInt newProgress = new PrefInt("progress", Pref.MergeType.Greater, 0, false);
            QuestController.achievements[i].progression = newProgress;

            PrefInt newclaim = new PrefInt("claimedStatus", Pref.MergeType.Greater, 0, false);
            QuestController.achievements[i].claimedStatus = newclaim;

            pachievement.Register(newProgress);
            pachievement.Register(newclaim);
            // Stores the achievement's position in QuestController.achievements.
            QuestController.achievements[i].pos = i;

        }

        //=======================================================  

        //===============================================================
        //TUTORIAL QUESTS
        //===============================================================
        PrefParent tutorialQuestsP = new PrefParent("tutorialQuests", false, "", false);
        SaveCentral.AddPref(tutorialQuestsP);
        checker = new PrefInt("s", Pref.MergeType.Greater, -1, true, tutorialQuestsP.key);
        if (checker.content == -1)
        {
            checker.SetValue(1,false);
        }

        //Add checker only one time
        tutorialQuestsP.Register(checker);


        // Tutorial prefs are registered straight on tutorialQuestsP with the quest id in their
        // keys, with no per-quest child parent.
        for (int i = 0; i < QuestController.instance.questsTutorial.Length; i++)
        {

            PrefBool newClaim = new PrefBool("tutorialQuests_" + QuestController.instance.questsTutorial[i].id, Pref.MergeType.Greater, false, false);
            QuestController.instance.questsTutorial[i].claimed = newClaim;

            tutorialQuestsP.Register(newClaim);

            PrefInt newProg = new PrefInt("tutorialQuestsProgress_" + QuestController.instance.questsTutorial[i].id, Pref.MergeType.Greater, 0, false);
            QuestController.instance.questsTutorial[i].progress = newProg;
            tutorialQuestsP.Register(newProg);

            PrefInt newQuestAtt = new PrefInt("tutorialQuestsQuestAttempts_" + QuestController.instance.questsTutorial[i].id, Pref.MergeType.Greater, 0, false);
            QuestController.instance.questsTutorial[i].questAttempts = newQuestAtt;
            tutorialQuestsP.Register(newQuestAtt);


            PrefInt newPrize = new PrefInt("tutorialQuestsPrize_" + QuestController.instance.questsTutorial[i].id, Pref.MergeType.Greater, 0, false);
            QuestController.instance.questsTutorial[i].prize = newPrize;
            tutorialQuestsP.Register(newPrize);
        }

        //===============================================================
        //INGREDIENTS UNLOCKED
        //===============================================================
        
        PrefParent unlockedZoneIngredientsPref = new PrefParent("unlockedZoneIngredientsPref", false, "", false);
        SaveCentral.AddPref(unlockedZoneIngredientsPref);
        checker = new PrefInt("s", Pref.MergeType.Greater, -1, true, unlockedZoneIngredientsPref.key);
        if (checker.content == -1)
        {
            checker.SetValue(1, false);
        }
        unlockedZoneIngredientsPref.Register(checker);

        // Reading scenarioPrices here also triggers its lazy build, so the ServerConfigs lookups
        // happen at this point.
        unlockedZoneIngredients = new PrefIntArray[scenarioPrices.Length];
        for (int i = 0; i < unlockedZoneIngredients.Length; i++)
        {
            // Seven entries per scenario, which covers slots 0 to 6 written by UpdateData.
            unlockedZoneIngredients[i] = new PrefIntArray("unlockedZoneIngredients_" + i, Pref.MergeType.Greater,0, 7, false);
            unlockedZoneIngredientsPref.Register(unlockedZoneIngredients[i]);
        }

        // The 14 entries match slots 0 to 13 set in UpdateData.
        unlockedShakeState = new PrefIntArray("unlockedShakeState", Pref.MergeType.Greater, 0, 14, true);
		SaveCentral.AddPref (unlockedShakeState);
        // Both arrays get one entry per scenario, using the scenarioPrices length.
        zonesLevel = new PrefIntArray("zonesLevel", Pref.MergeType.Greater, 0, scenarioPrices.Length, true);
        SaveCentral.AddPref (zonesLevel);
        zonesActualXP = new PrefIntArray("zonesActualXP", Pref.MergeType.Greater, 0, scenarioPrices.Length, true);
        SaveCentral.AddPref (zonesActualXP);

       
    }

    /// <summary>
    /// Example: restaurant 2 with equipped slot 1 gives 2 * 4 + 1 = 9.
    /// </summary>
    public static int GetChef(int _restaurant)
    {
        return _restaurant * GeneralStats.chefsPerRestaurant + GeneralStats.chefsEquipped.prefs[_restaurant].content;
    }

    /// <summary>
    /// Sets unlock prefs from claimed tutorial quests. It only ever writes 1, so running it again
    /// changes nothing and never locks anything. It depends on LoadPrefs having created the
    /// tutorial claims and the unlock arrays.
    /// </summary>
    public static void UpdateData()
    {
        // First pass: collects the ids of claimed tutorial quests in array order. The second pass
        // maps each id to the slots it unlocks.
        List<int> totalClaims = new List<int>();
        for (int i = 0; i < QuestController.instance.questsTutorial.Length; i++)
        {
            if (QuestController.instance.questsTutorial[i].claimed.content)
            {
                totalClaims.Add(QuestController.instance.questsTutorial[i].id);
            }
        }
        for (int i = 0; i < totalClaims.Count; i++)
        {
            // There is no default case, so claimed ids that are not listed unlock nothing.
            switch (totalClaims[i])
            {
			case 4:
				// Zone 0 takes ids 4, 5, 10, 12, 13, 15 and 16. In every zone, the seven ids in
				// ascending order fill slots 0, 1, 2, 5, 3, 6 and 4.
				unlockedZoneIngredients[0].prefs[0].SetValue(1,false); //CÁSCARA MANDARINA
				break;
			case 5:
				unlockedZoneIngredients[0].prefs[1].SetValue(1,false); //HUESO MELOCOTÓN
				break;
			case 10:
				unlockedZoneIngredients[0].prefs[2].SetValue(1,false); //PIPI ANÓNIMO
				break;
			case 12:
				unlockedZoneIngredients[0].prefs[5].SetValue(1,false); //ENERGÚNICO
				break;
			case 13:
				unlockedZoneIngredients[0].prefs[3].SetValue(1,false); //PULPA SANG.
				break;
			case 15:
				unlockedZoneIngredients[0].prefs[6].SetValue(1,false); //ZUMO KAWASAKI
				break;
			case 16:
				unlockedZoneIngredients[0].prefs[4].SetValue(1,false); //MÉDULA
				break;
			case 24:
				// Zone 1 uses the consecutive ids 24 to 30, with the same slot order as zone 0.
				unlockedZoneIngredients[1].prefs[0].SetValue(1,false); //COLMILLO PIRATA
				break;
			case 25:
				unlockedZoneIngredients[1].prefs[1].SetValue(1,false); //GRANADA TRANSP.
				break;
			case 26:
				unlockedZoneIngredients[1].prefs[2].SetValue(1,false); //SALSA ORANGUTUNA 
				break;
			case 27:
				unlockedZoneIngredients[1].prefs[5].SetValue(1,false); //BEBIDA MOJITO
				break;
			case 28:
				unlockedZoneIngredients[1].prefs[3].SetValue(1,false); //ESPÍRITU DIABLO
				break;
			case 29:
				unlockedZoneIngredients[1].prefs[6].SetValue(1,false); //ESPÍRITU ANGEL
				break;
			case 30:
				unlockedZoneIngredients[1].prefs[4].SetValue(1,false); //REDUCCIÓN DE ELFO
				break;
			case 31:
				// Zone 2 uses ids 31 to 37.
				unlockedZoneIngredients[2].prefs[0].SetValue(1,false); //MOSTRILLO
				break;
			case 32:
				unlockedZoneIngredients[2].prefs[1].SetValue(1,false); //BACALAO ZOMBIE
				break;
			case 33:
				unlockedZoneIngredients[2].prefs[2].SetValue(1,false); //VIENTRE ALIEN
				break;
			case 34:
				unlockedZoneIngredients[2].prefs[5].SetValue(1,false); //ESPÍRITU FAISÁN
				break;
			case 35:
				unlockedZoneIngredients[2].prefs[3].SetValue(1,false); //ESPÍRITU ALIEN
				break;
			case 36:
				unlockedZoneIngredients[2].prefs[6].SetValue(1,false); //ESPÍRITU ARDILLA
				break;
			case 37:
				unlockedZoneIngredients[2].prefs[4].SetValue(1,false); //BILIS ÁRABE
				break;
			case 38:
				// Zone 3 uses ids 38 to 44.
				unlockedZoneIngredients[3].prefs[0].SetValue(1,false); //SETA DE PRÍNCIPE
				break;
			case 39:
				unlockedZoneIngredients[3].prefs[1].SetValue(1,false); //POLVO FANTASMA
				break;
			case 40:
				unlockedZoneIngredients[3].prefs[2].SetValue(1,false); //SALSA CORTESANA
				break;
			case 41:
				unlockedZoneIngredients[3].prefs[5].SetValue(1,false); //COCKTAIL DE ÁNGEL
				break;
			case 42:
				unlockedZoneIngredients[3].prefs[3].SetValue(1,false); //ESPÍRITU MORTADELA
				break;
			case 43:
				unlockedZoneIngredients[3].prefs[6].SetValue(1,false); //ESPÍRITU RATÓN CAMPO
				break;
			case 44:
				unlockedZoneIngredients[3].prefs[4].SetValue(1,false); //REDUCCIÓN BISONTELLA
				break;
			case 45:
				// Zone 4 uses ids 45 to 51.
				unlockedZoneIngredients[4].prefs[0].SetValue(1,false); //OLLAS DEL REY
				break;
			case 46:
				unlockedZoneIngredients[4].prefs[1].SetValue(1,false); //AGUA VENENO
				break;
			case 47:
				unlockedZoneIngredients[4].prefs[2].SetValue(1,false); //SALSA BRÉCOLI
				break;
			case 48:
				unlockedZoneIngredients[4].prefs[5].SetValue(1,false); //COCKTAIL GOGAD
				break;
			case 49:
				unlockedZoneIngredients[4].prefs[3].SetValue(1,false); //ESPÍRITU GROT.
				break;
			case 50:
				unlockedZoneIngredients[4].prefs[6].SetValue(1,false); //ESPÍRITU RANA
				break;
			case 51:
				unlockedZoneIngredients[4].prefs[4].SetValue(1,false); //BILIS AZUL
				break;
			case 58:
				// Zone 5 uses ids 58 to 64. Ids 52 to 55 and 57 have no case.
				unlockedZoneIngredients[5].prefs[0].SetValue(1,false); //PARM.ESCANDALOSO
				break;
			case 59:
				unlockedZoneIngredients[5].prefs[1].SetValue(1,false); //TRUFA DORADA
				break;
			case 60:
				unlockedZoneIngredients[5].prefs[2].SetValue(1,false); //SIROPE SIRENA
				break;
			case 61:
				unlockedZoneIngredients[5].prefs[5].SetValue(1,false); //CÓCKTAIL SIRENA
				break;
			case 62:
				unlockedZoneIngredients[5].prefs[3].SetValue(1,false); //ESPÍRITU BUITRE
				break;
			case 63:
				unlockedZoneIngredients[5].prefs[6].SetValue(1,false); //ESPÍRITU SIRENA
				break;
			case 64:
				unlockedZoneIngredients[5].prefs[4].SetValue(1,false); //MIEL MANCHADA
				break;
			case 56:
				// Id 56 sets shake slot 0 alone. Ids 17 to 23 below also set slot 0.
				unlockedShakeState.prefs[0].SetValue(1,false);
				break;
			case 6:
				// Ids 6 to 9 unlock shake slots 1 to 4.
				unlockedShakeState.prefs[1].SetValue(1,false); //E
				break;
			case 7:
				unlockedShakeState.prefs[2].SetValue(1,false); //M
				break;
			case 8:
				unlockedShakeState.prefs[3].SetValue(1,false); //P
				break;
			case 9:
				unlockedShakeState.prefs[4].SetValue(1,false); //T
				break;
			case 17:
				// Ids 17 to 23 each set slot 0 as well as their own slot, 5 to 11 in order.
				unlockedShakeState.prefs[0].SetValue(1,false);
				unlockedShakeState.prefs[5].SetValue(1, false); //BC
				break;
			case 18:
				unlockedShakeState.prefs[0].SetValue(1,false);
				unlockedShakeState.prefs[6].SetValue(1, false);//CB
				break;
			case 19:
				unlockedShakeState.prefs[0].SetValue(1,false);
				unlockedShakeState.prefs[7].SetValue(1, false);//CE
				break;
			case 20:
				unlockedShakeState.prefs[0].SetValue(1,false);
				unlockedShakeState.prefs[8].SetValue(1, false);//CM
				break;
			case 21:
				unlockedShakeState.prefs[0].SetValue(1,false);
				unlockedShakeState.prefs[9].SetValue(1, false);//CP
				break;
			case 22:
				unlockedShakeState.prefs[0].SetValue(1,false);
				unlockedShakeState.prefs[10].SetValue(1, false);//CT
				break;
			case 23:
				unlockedShakeState.prefs[0].SetValue(1,false);
				unlockedShakeState.prefs[11].SetValue(1, false);//TC
				break;
			case 14:
				// Ids 14 and 11 unlock the last two shake slots, 12 and 13.
				unlockedShakeState.prefs[12].SetValue(1,false);
				break;
			case 11:
				unlockedShakeState.prefs[13].SetValue(1,false);
				break;
            }
        }
    }
}
