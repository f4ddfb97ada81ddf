/// <summary>
/// Thin wrappers over GameAnalytics design events. Colons in an id separate its hierarchy levels,
/// so a caller value containing ':' adds extra levels.
/// </summary>
public static class StaticAnalytics_GameAnalytics
{
    /// <summary> Sending a message with the unique Device Token on each Setup to consult </summary>
	public static void SendToken() { SendGameAnalytics ("Token"); }

	///<summary> Sending the time as experienced in the current session as the game was closed </summary>
	public static void NewSession (long _length) {SendGameAnalytics("Session", (float)_length);}

	// Call this manually when a rewarded ad is shown, optionally with the quantity in the parameter
	public static void RewardedSeen(string _location, int _qty = 0) { SendGameAnalytics("AdRewarded:" + _location, (float)_qty); }
	public static void Upgrade(string _type, int _level) { SendGameAnalytics("Upgrade:" + _type + ":" + _level);}
	/// <summary>
	/// Type and level are joined with '_' into one level: NQuest("Cook", 3, "Start") gives
	/// "NQuest:Cook_3:Start".
	/// </summary>
	public static void NQuest(string _type, int _level, string _action) { SendGameAnalytics("NQuest:" + _type + "_" + _level + ":" + _action);}
	public static void NQuestChest(string _action) { SendGameAnalytics("NQuest:Chest:" + _action);}

	///<summary> Sending a signal when the restaurant attain a new level </summary>
	public static void RestaurantLevel (string _restaurant, int _level) { SendGameAnalytics("ResLevel:" + _restaurant + ":" + _level);}

	// Call this manually when an interstitial is shown
	public static void InterstitialSeen(string _location) { SendGameAnalytics("AdInterstitial:" + _location);}

	///<summary> A milestone reported when you completed a sequential Quest, totalizing n played games </summary>
	public static void SecuencialQuestCompleted (string _id, int _partidas) {SendGameAnalytics("Quest:" + _id, (float) _partidas);}

	///<summary> A milestone reported when you completed a sequential Quest of Firsts, totalizing n played games </summary>
	public static void FirstRestaurantQuestCompleted(string _id, int _partidas) { SendGameAnalytics("FirstsQuests:" + _id, (float)_partidas); }
	public static void CycleQuestCompleted(string _id, int _partidas, int _cycle) { SendGameAnalytics("QuestCycle:" + _id + ":" + _cycle, (float)_partidas); }

	///<summary> A milestone for pure obtaining an item, being that with money or chests. The string _zone is used when you need to separate in more detail when obtaining - allowing "ChestQuest" for example</summary>
	public static void Got (string _zone, string _subject, int _totalSecuencialQuestsCompleted) {SendGameAnalytics("Got:" + _zone + ":" + _subject, (float)_totalSecuencialQuestsCompleted);}

	///<summary> A milestone when you social share or purchase - the flag _hasGem refers to if the user have any gems, used to estimate a already engaged user </summary>
	public static void Share (string _type, string _id, bool _hasGem) {SendGameAnalytics("Share:" + _type + ":" + _id, _hasGem ? 1f : 0f);}

    public static void Milestones (string _subject, int _totalSecuencialQuestsCompleted) { SendGameAnalytics("Milestones:" + _subject, (float)_totalSecuencialQuestsCompleted); }

    ///<summary> Milestone that is emitted when completed a match - the string _id refers to the match winner </summary>
	public static void Played (string _type, string _id) {SendGameAnalytics("Played:" + _type + ":" + _id);}
	
    /// <summary>
    /// Quantity and id share one level, e.g. 4 and 12 give "CharUnlock:4_12".
    /// </summary>
    public static void CharUnlock (int _unlockedQty, int _unlockedID) { SendGameAnalytics("CharUnlock:" + _unlockedQty + "_" + _unlockedID); }

    ///<summary> Milestone emitted when: 1 - Ask for reaction, inside the game - 2 - when opening the rate store page, as a new game review - 3 if let rate in-game </summary>
    public static void Rate(string _action, string _source, int _totalSecuencialQuestsCompleted) { SendGameAnalytics("Rate:" + _action + ":" + _source, (float) _totalSecuencialQuestsCompleted); }

    /// <summary>
    /// The day goes into the event id, not the value, so each day is a separate event.
    /// </summary>
    public static void CalendarCollect(int _day) { SendGameAnalytics("Calendar:Collect:" + _day); }
    public static void CalendarCollectAll(int _day) { SendGameAnalytics("Calendar:CollectAll:" + _day); }
    // if _gem is true this is a gem, not a coin!
    public static void CalendarVideo(int _day, bool _gem) { SendGameAnalytics("Calendar:Video:" + (_gem ? "Gem" : "Coin")); SendGameAnalytics("Calendar:VideoDay:" + (_gem ? "Gem" : "Coin"), (float) _day); }

    /// <summary>
    /// Id and level form a single level, e.g. 7 and 2 give "Achievements:7_2".
    /// </summary>
    public static void AchievementCompleted(int _id, int _lvl, int _totalSecuencialQuestsCompleted) { SendGameAnalytics("Achievements:" + _id + "_" + (_lvl), (float)_totalSecuencialQuestsCompleted); }

    /// <summary>
    /// Chef id and ingredient count are separate levels, e.g. "Prowess:Clients:2:5"; the count is
    /// sent as the value.
    /// </summary>
    public static void ProwessClients(int _chefID, int _ingredientsQty, int _ordersCompleted) { SendGameAnalytics("Prowess:Clients:" + _chefID + ":" + _ingredientsQty, (float)_ordersCompleted); }
    public static void ProwessScore(int _chefID, int _ingredientsQty, int _total) { SendGameAnalytics("Prowess:Score:" + _chefID + ":" + _ingredientsQty, (float)_total); }

    public static void PressedPlay (int _total) {SendGameAnalytics("Tutorial:play", (float)_total);}

	/// <summary>
	/// The caller supplies the whole event id; the seconds become the event value.
	/// </summary>
	public static void GameAnalyticsAux (string _event, int _totalSeconds) {SendGameAnalytics(_event, (float) _totalSeconds);}

	/// <summary>
	/// Always reported as a Google Play business event. The amount is in cents, so 1.99 is passed
	/// as 199.
	/// </summary>
	public static void Purchase (string _content, string _receipt, string _currency, string _type, int _cents, string _location, string _signature = null)
	{
		GameAnalyticsSDK.GameAnalytics.NewBusinessEventGooglePlay (_currency, _cents, _type, _content, _location, _receipt, _signature);
	}
	
	public static void PromoPurchase (string _content)
	{
		SendGameAnalytics("PromoPurchase:" + _content);
	}
	
	public static void SendGameAnalytics (string _content)
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent(_content);
	}
	
	/// <summary>
	/// Every numeric value is sent as float. Ints above 16,777,216 lose precision, e.g. 16,777,217
	/// arrives as 16,777,216.
	/// </summary>
	public static void SendGameAnalytics (string _content, float _content2)
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent(_content, _content2);
    }

    /// <summary>
    /// A first showing sends both events, so the plain Show count includes first showings.
    /// </summary>
    public static void ShowSailor(bool _firstTime)
    {
        if (_firstTime )
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("SailorPopup:First:Show");

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("SailorPopup:Show");
    }    
    public static void CloseSailor(bool _firstTime)
    {
        if (_firstTime)
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("SailorPopup:First:Close");

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("SailorPopup:Close");
    }    
    public static void TapSailor(bool _firstTime)
    {
        if (_firstTime)
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("SailorPopup:First:Tap");

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("SailorPopup:Tap");
    }
}
