/// <summary>
/// Forwards named game events to Firebase Analytics, and every path that reaches LogEvent first
/// checks Octahedron.firebaseDeps, so nothing is logged while that flag is false. Initialize turns
/// on collection under the same flag. The wrapper methods funnel into SendFirebaseAnalytics
/// overloads, which log either a bare event name or an event with one named parameter holding a
/// float or string value.
/// </summary>
public static class StaticAnalytics_Firebase
{
    /// <summary> Sending a message with the unique Device Token on each Setup to consult </summary>
    public static void SendToken() { SendFirebaseAnalytics("Token"); }

	public static void Initialize () 
	{
		// Request to enabled analytics collection inside Unity project
		if (Octahedron.firebaseDeps)
			Firebase.Analytics.FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
	}

	public static void Purchase (string _content, string _receipt, string _currency, string _type, int _cents, string _location, string _signature = null)
	{
	}
	
	public static void SendFirebaseAnalytics (string _content)
	{
		if (Octahedron.firebaseDeps)
            Firebase.Analytics.FirebaseAnalytics.LogEvent(_content);
	}
	
    public static void SendFirebaseAnalytics(string _content, string _parameter, float _content2)
	{
		if (Octahedron.firebaseDeps)
			Firebase.Analytics.FirebaseAnalytics.LogEvent(_content, _parameter, _content2);
	}

    public static void SendFirebaseAnalytics(string _content, string _parameter, string _content2)
    {
        if (Octahedron.firebaseDeps)
            Firebase.Analytics.FirebaseAnalytics.LogEvent(_content, _parameter, _content2);
    }

    /// <summary>
    /// Both rewarded and interstitial views log the same AdSeen event, with the location passed as
    /// Firebase's location parameter.
    /// </summary>
    public static void RewardedSeen(string _location) { if (Octahedron.firebaseDeps) SendFirebaseAnalytics("AdSeen", Firebase.Analytics.FirebaseAnalytics.ParameterLocation, _location); }

    public static void InterstitialSeen(string _location) { if (Octahedron.firebaseDeps) SendFirebaseAnalytics("AdSeen", Firebase.Analytics.FirebaseAnalytics.ParameterLocation, _location); }

    /// <summary>
    /// Logs a Quest event with the quest id under Firebase's level-name parameter.
    /// </summary>
    public static void SecuencialQuestCompleted (string _id, int _partidas) {if (Octahedron.firebaseDeps) SendFirebaseAnalytics ("Quest", Firebase.Analytics.FirebaseAnalytics.ParameterLevelName, _id);}
    public static void Got (string _zone, string _subject) {if (Octahedron.firebaseDeps) SendFirebaseAnalytics ("Got", Firebase.Analytics.FirebaseAnalytics.ParameterItemName, _subject);}
    /// <summary>
    /// Uses the subject itself as the event name and relies on SendFirebaseAnalytics for the flag
    /// check.
    /// </summary>
    public static void Milestones (string _subject) {SendFirebaseAnalytics (_subject);}
    public static void PressedPlay() { SendFirebaseAnalytics("PressedPlay");}
}
