/*
 * Tracks play sessions and counters in saved prefs and forwards game events to
 * StaticAnalytics_GameAnalytics and, for some events, to StaticAnalytics_Firebase. Initialize must
 * run once before anything else: it builds the prefs, initializes Firebase and opens session
 * timing. The other members read prefs that only InitializeVars creates. timerSession holds the
 * last pause or resume moment and lengthSession the active seconds of the current session. A gap
 * of more than 300 seconds starts a new session. Only the totals and the token are registered with
 * SaveCentral; the session values stay local.
 */
using UnityEngine;
using Belnoren;

public static class StaticAnalytics
{
    /// <summary>
    /// Gates LeftApplication and ReturnedApplication until Initialize has run.
    /// </summary>
    static bool initialized = false;

    static PrefLong lengthSession;
    static PrefLong timerSession;

    public static PrefInt session_coins;
    public static PrefInt session_hard;
    public static PrefInt session_adRewards;
    public static PrefInt session_adInterstitials;

    public static PrefInt total_sessions;
    public static PrefInt total_adRewards;
    public static PrefInt total_adInterstitials;
    public static PrefInt total_coins;
    public static PrefInt total_hard;

    public static PrefLong timePlayed;

    public static PrefBool token;
    public static PrefBool firstSailor;

    public static void InitializeVars()
    {
        // lengthSession being null marks that the prefs have not been built, so repeated calls
        // create them only once.
        if (lengthSession == null)
        {
            firstSailor = new PrefBool("firstSailor", Pref.MergeType.Local, true);

            lengthSession = new PrefLong("analytics_lengthSession", Pref.MergeType.Local, 0);
            timerSession = new PrefLong("analytics_timerSession", Pref.MergeType.Local, 0);

            session_coins = new PrefInt("analytics_session_coins", Pref.MergeType.Local, 0);
            session_hard = new PrefInt("analytics_session_hard", Pref.MergeType.Local, 0);
            session_adRewards = new PrefInt("analytics_session_adRewards", Pref.MergeType.Local, 0);
            session_adInterstitials = new PrefInt("analytics_session_adInterstitials", Pref.MergeType.Local, 0);

            // Totals use the incremental merge type and are registered with SaveCentral; the
            // session prefs above are not.
            total_sessions = new PrefInt("analytics_total_sessions", Pref.MergeType.Incremental, 0);
            SaveCentral.AddPref(total_sessions);

            timePlayed = new PrefLong("analytics_timePlayed", Pref.MergeType.Incremental, 0);
            SaveCentral.AddPref(timePlayed);

            total_coins = new PrefInt("analytics_total_coins", Pref.MergeType.Incremental, 0);
            SaveCentral.AddPref(total_coins);

            total_hard = new PrefInt("analytics_total_hard", Pref.MergeType.Incremental, 0);
            SaveCentral.AddPref(total_hard);

            total_adRewards = new PrefInt("analytics_total_adRewards", Pref.MergeType.Incremental, 0);
            SaveCentral.AddPref(total_adRewards);

            total_adInterstitials = new PrefInt("analytics_total_adInterstitials", Pref.MergeType.Incremental, 0);
            SaveCentral.AddPref(total_adInterstitials);

            token = new PrefBool("analytics_token", Pref.MergeType.Incremental, false);
            SaveCentral.AddPref(token);

            // The token is sent once, and SendToken then marks it as sent.
            if(!token.content)
            {
                SendToken();
            }
        }
    }

    public static void Initialize()
    {
        if (!initialized)
        {
            InitializeVars();

            StaticAnalytics_Firebase.Initialize();

            // Must be set before the ReturnedApplication call, which returns early while this flag
            // is false.
            initialized = true;

            // The saved timer still holds the last pause, so a start long after it begins a new session.
            ReturnedApplication();
        }
    }

    public static void LeftApplication()
    {
        if (initialized)
        {
            long now = Tools.NowSeconds();

            // Adds the active span since the last mark. For example, resumed at 1000 and paused at
            // 1090 adds 90, and the mark becomes 1090 so the next gap is measured from the pause.
            lengthSession.SetValue(lengthSession.content + (now - timerSession.content), false);

            timerSession.SetValue(now, false);
        }
    }

    public static long GetTime()
    {
        long now = Tools.NowSeconds();

        // For example, timePlayed 3600, lengthSession 100 and a mark 50 seconds ago give 3750.
        return (now - timerSession.content) + (lengthSession.content + timePlayed.content);
    }

    public static void ReturnedApplication()
    {
        if (initialized)
        {
            long now = Tools.NowSeconds();

            // For example, paused at 1090: returning at 1300 is a gap of 210 and stays in the same
            // session, while returning at 1500 is a gap of 410 and starts a new one.
            if (now - timerSession.content > 300)
            {
                // On the very first session total_sessions is 0, so no empty prior session is
                // added or reported; a fresh install has timerSession 0, which always opens a
                // session.
                if (total_sessions.content > 0)
                {
                    timePlayed.SetValue(timePlayed.content + lengthSession.content, false);

                    StaticAnalytics_GameAnalytics.NewSession(lengthSession.content);
                }

                total_sessions.SetValue(total_sessions.content + 1, false);

                lengthSession.SetValue(0, false);

                session_coins.SetValue(0, false);
                session_hard.SetValue(0, false);
                session_adRewards.SetValue(0, false);
                session_adInterstitials.SetValue(0, false);
            }

            // The mark moves to now in both cases.
            timerSession.SetValue(Tools.NowSeconds(), false);
        }
    }

    public static void AddCoins(int _delta)
    {
        // The delta goes to both the session and total counters; a negative delta lowers both.
        session_coins.SetValue(session_coins.content + _delta, false);
        total_coins.SetValue(total_coins.content + _delta, false);
    }

    public static void ShowSailor()
    {
        // firstSailor stays true until the first close or tap, so only that first interaction is
        // reported as first.
        StaticAnalytics_GameAnalytics.ShowSailor(firstSailor.content);
    }

    public static void CloseSailor()
    {
        StaticAnalytics_GameAnalytics.CloseSailor(firstSailor.content);

        firstSailor.SetValue(false, false);
    }

    public static void TapSailor()
    {
        StaticAnalytics_GameAnalytics.TapSailor(firstSailor.content);

        firstSailor.SetValue(false, false);
    }

    public static void AddHard(int _delta)
    {
        session_hard.SetValue(session_hard.content + _delta, false);
        total_hard.SetValue(total_hard.content + _delta, false);
    }

    public static void SendToken()
    {
        StaticAnalytics_GameAnalytics.SendToken();
        StaticAnalytics_Firebase.SendToken();

        token.SetValue(true, false);
    }

    public static void SeenVideo(string _location, int _qty = 0)
    {
        // Firebase receives only the location, not the quantity.
        session_adRewards.Add(1);
        total_adRewards.Add(1);

        StaticAnalytics_GameAnalytics.RewardedSeen(_location, _qty);
        StaticAnalytics_Firebase.RewardedSeen(_location);
    }

    public static void CalendarCollect(int _day)
    {
        // Calendar, upgrade, quest, restaurant and chest events go to GameAnalytics only.
        StaticAnalytics_GameAnalytics.CalendarCollect(_day);
    }

    public static void CalendarCollectAll(int _day)
    {
        StaticAnalytics_GameAnalytics.CalendarCollectAll(_day);
    }

    public static void CalendarVideo(int _day, bool _gem)
    {
        StaticAnalytics_GameAnalytics.CalendarVideo(_day, _gem);
    }

    public static void Upgrade(string _type, int _level)
    {
        StaticAnalytics_GameAnalytics.Upgrade(_type, _level);
    }

    public static void NQuest(string _type, int _level, string _action)
    {
        StaticAnalytics_GameAnalytics.NQuest(_type, _level, _action);
    }

    public static void NQuestChest(string _action)
    {
        StaticAnalytics_GameAnalytics.NQuestChest(_action);
    }

    public static void RestaurantLevel(string _restaurant, int _level)
    {
        StaticAnalytics_GameAnalytics.RestaurantLevel(_restaurant, _level);
    }

    public static void SeenInterstitial(string _location)
    {
        // Counts interstitials per session and in total before reporting them to both services.
        session_adInterstitials.Add(1);
        total_adInterstitials.Add(1);

        StaticAnalytics_GameAnalytics.InterstitialSeen(_location);
        StaticAnalytics_Firebase.InterstitialSeen(_location);
    }

    public static void SecuencialQuestCompleted(string _id, int _partidas)
    {
        // Both services receive the id and the number of games.
        StaticAnalytics_GameAnalytics.SecuencialQuestCompleted(_id, _partidas);
        StaticAnalytics_Firebase.SecuencialQuestCompleted(_id, _partidas);
    }

    public static void FirstRestaurantQuestCompleted(string _id, int _partidas)
    {
        StaticAnalytics_GameAnalytics.FirstRestaurantQuestCompleted(_id, _partidas);
    }

    public static void CycleQuestCompleted(string _id, int _partidas, int _cycle)
    {
        StaticAnalytics_GameAnalytics.CycleQuestCompleted(_id, _partidas, _cycle);
    }

    public static void Got(string _zone, string _subject, int _totalSecuencialQuestsCompleted)
    {
        StaticAnalytics_GameAnalytics.Got(_zone, _subject, _totalSecuencialQuestsCompleted);
        // Firebase receives the zone and subject but not the quest count.
        StaticAnalytics_Firebase.Got(_zone, _subject);
    }

    public static void Share(string _type, string _id, bool _hasGem)
    {
        //Game analytics
        StaticAnalytics_GameAnalytics.Share(_type, _id, _hasGem);
    }

    public static void Milestones(string _subject, int _totalSecuencialQuestsCompleted)
    {
        StaticAnalytics_GameAnalytics.Milestones(_subject, _totalSecuencialQuestsCompleted);
        // Firebase receives only the subject.
        StaticAnalytics_Firebase.Milestones(_subject);
    }

    public static void Played(string _type, string _id)
    {
        StaticAnalytics_GameAnalytics.Played(_type, _id);
    }

    public static void CharUnlock(int _unlockedQty, int _unlockedID)
    {
        // Share, played, unlock, rate, achievement and prowess events go to GameAnalytics only.
        StaticAnalytics_GameAnalytics.CharUnlock(_unlockedQty, _unlockedID);
    }

    public static void Rate(string _action, string _source, int _totalSecuencialQuestsCompleted)
    {
        StaticAnalytics_GameAnalytics.Rate(_action, _source, _totalSecuencialQuestsCompleted);
    }

    public static void AchievementCompleted(int _id, int _level, int _totalSecuencialQuestsCompleted)
    {
        StaticAnalytics_GameAnalytics.AchievementCompleted(_id, _level, _totalSecuencialQuestsCompleted);
    }

    public static void ProwessClients(int _chefID, int _ingredientsQty, int _ordersCompleted)
    {
        StaticAnalytics_GameAnalytics.ProwessClients(_chefID, _ingredientsQty, _ordersCompleted);
    }

    public static void ProwessScore(int _chefID, int _ingredientsQty, int _total)
    {
        StaticAnalytics_GameAnalytics.ProwessScore(_chefID, _ingredientsQty, _total);
    }

    public static void GameAnalyticsAux(string _event, int _totalSeconds)
    {
        StaticAnalytics_GameAnalytics.GameAnalyticsAux(_event, _totalSeconds);
    }

    public static void PressedPlay(int _totalSeconds)
    {
        StaticAnalytics_GameAnalytics.PressedPlay(_totalSeconds);
        // Firebase receives no seconds value.
        StaticAnalytics_Firebase.PressedPlay();
    }

    static int GetCurrencyAmount(UnityEngine.Purchasing.PurchaseEventArgs e)
    {
        // Keeps only the digits of the localized price, so "$4.99" gives 499 and "1.234,56" gives
        // 123456.
        string localizedPrice = e.purchasedProduct.metadata.localizedPriceString;
        string numberString = "";

        for (int i = 0; i < localizedPrice.Length; i++)
        {
            if (localizedPrice[i] == '0' || localizedPrice[i] == '1' || localizedPrice[i] == '2' || localizedPrice[i] == '3' || localizedPrice[i] == '4' || localizedPrice[i] == '5' || localizedPrice[i] == '6' || localizedPrice[i] == '7' || localizedPrice[i] == '8' || localizedPrice[i] == '9')
            {
                numberString += localizedPrice[i];
            }
        }

        int converted = 0;
        // A string with no digits, or one too large for an int, fails to parse and yields 0.
        int.TryParse(numberString, out converted);

        return converted;
    }

    public static void Purchase(string _content, string _receipt, string _currency, string _type, int _cents, string _location, string _signature = null)
    {
        // Both services receive the same purchase arguments.
        StaticAnalytics_GameAnalytics.Purchase(_content, _receipt, _currency, _type, _cents, _location, _signature);
        StaticAnalytics_Firebase.Purchase(_content, _receipt, _currency, _type, _cents, _location, _signature);
    }

    public static void PromoPurchase(string _content)
    {
        // Promo purchases go to GameAnalytics only.
        StaticAnalytics_GameAnalytics.PromoPurchase(_content);
    }
}
