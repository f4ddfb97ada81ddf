/*
 * Opens the game's social, support, rating and credits pages, trying a native app first and
 * falling back to a web address. Most addresses come from ServerStrings that LoadAllUrls creates
 * lazily from a key and one of the constants here, so the openers that read them call LoadAllUrls
 * first. UrlClick and UrlClickCredits pick an opener coroutine and run it on Coroutiner.Instance.
 * The Facebook, Twitter and YouTube openers wait two seconds and open the web page only if leftApp
 * is still false, while the Instagram openers ask Android directly whether the app could be
 * launched. GetCloudState separately reduces network reachability, Octahedron's error flag and
 * gc_id to one CloudState.
 */
using UnityEngine;
using System.Collections;

public static class SocialManager {

	public const string platonicWeb = "http://www.studio.example/support.html";
    public const string downloadWeb = "http://www.studio.example/kawaiikitchen.html";
	public const string platonicStore = "https://play.google.com/store/apps/developer?id=Example+Studio";
	public const string gameUrl = "https://play.google.com/store/apps/details?id=com.examplestudio.kawaiikitchen";

	public const string twitterWeb = "https://www.twitter.com/ExampleStudio/";
	public const string facebookWeb = "https://www.facebook.com/000000000000000/";
	public const string instagramWeb = "https://www.instagram.com/examplestudio_/";
	public const string youtubeWeb = "https://www.youtube.com/c/examplestudio";

    /// <summary>
    /// Default credits handles for the seven team members, read by index through GetTag.
    /// </summary>
    public const string twitterValeria = "example_user1";
    public const string instagramCarolina = "example_user2";
    public const string instagramNatalia = "example_user3";
    public const string twitterAlvaro = "example_user4";
    public const string twitterSandra = "example_user5";
    public const string twitterGuille = "example_user6";
    public const string twitterJesus = "example_user7";

    public const string twitterApp = "twitter:///user?screen_name=ExampleStudio";
	/// <summary>
	/// The templates end right before the handle, so the credits openers append a handle directly.
	/// </summary>
	public const string twitterAppTemplate = "twitter:///user?screen_name=";
	public const string twitterWebTemplate = "https://www.twitter.com/";

	public const string instagramWebTemplate = "https://www.instagram.com/";
	public const string facebookApp = "fb://page/000000000000000";
	public const string instagramApp = "http://instagram.com/_u/examplestudio_";
	public const string instagramAppTemplate = "http://instagram.com/_u/";

    public const string happyhopUrl = "https://play.google.com/store/apps/details?id=com.examplestudio.hop";
    public const string sailorCatsUrl = "https://play.google.com/store/apps/details?id=com.examplestudio.sailorcats";




    static CloudState lastCloud;


	/// <summary>
	/// Null until LoadAllUrls runs; r_facebookApp doubles as the flag showing that the whole set
	/// exists.
	/// </summary>
	static ServerString r_facebookApp;
	static ServerString r_facebookWeb;
	static ServerString r_twitterApp;
	static ServerString r_twitterWeb;
	static ServerString r_instagramApp;
	static ServerString r_instagramWeb;
	static ServerString r_platonicWeb;
	static ServerString r_gameUrl;
	static ServerString r_youtubeWeb;

    static ServerString r_twitterValeria;
    static ServerString r_instagramCarolina;
    static ServerString r_instagramNatalia;
    static ServerString r_twitterAlvaro;
    static ServerString r_twitterSandra;
    static ServerString r_twitterGuille;
    static ServerString r_twitterJesus;

    /// <summary>
    /// The only public one; it stays null until LoadAllUrls has run.
    /// </summary>
    public static ServerString r_downloadWeb;



    /// <summary>
    /// The checks run in order and the first match wins: no network, then the Octahedron error
    /// flag, then a gc_id that is empty or shorter than 4 characters (e.g. "abc" gives
    /// NoGameCenter).
    /// </summary>
    public static CloudState GetCloudState () {
		if (Application.internetReachability == NetworkReachability.NotReachable)
			return CloudState.NoInternet;
		if (Octahedron.isOnError)
			return CloudState.Error;
		if (string.IsNullOrEmpty (Octahedron.gc_id.content) || Octahedron.gc_id.content.Length < 4)
			return CloudState.NoGameCenter;
		return CloudState.AllOk;
	}

	/// <summary>
	/// Maps twitter, facebook, instagram, web, rate or youtube to its opener; any other string,
	/// matched case-sensitively, only logs a warning.
	/// </summary>
	public static void UrlClick (string socialApp) {
		IEnumerator coroutine = null;
		if (socialApp == "twitter")
			coroutine = OpenTwitterPage ();
		else if (socialApp == "facebook")
			coroutine = OpenFacebookPage ();
		else if (socialApp == "instagram")
			coroutine = OpenInstagramPage ();
		else if (socialApp == "web")
			coroutine = OpenWebPage ();
		else if (socialApp == "rate")
        	coroutine = OpenRatePage ();
		if (socialApp == "youtube"){
			coroutine = OpenYoutubePage ();
			}

		// StartCoroutine needs a MonoBehaviour and this class is static, so Coroutiner.Instance
		// hosts the coroutine.
		if (coroutine != null)
			Coroutiner.Instance.StartCoroutine (coroutine);
		else
			Debug.LogWarning ("No such social app found: " + socialApp);
	}

   /// <summary>
   /// Credits indices 1 and 2 open Instagram, and every other index opens Twitter with the handle
   /// from GetTag.
   /// </summary>
   public static void UrlClickCredits (int index) {
      IEnumerator coroutine = null;
      if (index == 1 || index == 2)
         coroutine = OpenInstagramPageCredits(GetTag(index) );
      else
         coroutine = OpenTwitterPageCredits(GetTag(index) );

      if (coroutine != null)
         Coroutiner.Instance.StartCoroutine (coroutine);
      else
         Debug.LogWarning ("No such social index found: " + index);
   }

   /// <summary>
   /// Indices 0 to 6 each pick a member handle; any other index returns the same handle as 0.
   /// </summary>
   public static string GetTag (int index) {
		LoadAllUrls ();
      switch(index)
      {
         case 0:
            return r_twitterValeria.content;
         case 1:
            return r_instagramCarolina.content;
         case 2:
            return  r_instagramNatalia.content;
         case 3:
            return  r_twitterAlvaro.content;
         case 4:
            return  r_twitterSandra.content;
         case 5:
            return  r_twitterGuille.content;
         case 6:
            return  r_twitterJesus.content;
         default:
            return  r_twitterValeria.content;
      }
   }


   /// <summary>
   /// Runs only once, because the null check on r_facebookApp skips rebuilding, so each
   /// ServerString is created a single time with its key and the matching constant. The member
   /// handle keys use numbered names rather than the constant names.
   /// </summary>
   public static void LoadAllUrls () {
		if (r_facebookApp == null) {
			r_facebookApp = new ServerString ("facebookApp", facebookApp);
			r_facebookWeb = new ServerString ("facebookWeb", facebookWeb);
			r_twitterApp = new ServerString ("twitterApp", twitterApp);
			r_twitterWeb = new ServerString ("twitterWeb", twitterWeb);
			r_instagramApp = new ServerString ("instagramApp", instagramApp);
			r_instagramWeb = new ServerString ("instagramWeb", instagramWeb);
			r_platonicWeb = new ServerString ("platonicWeb", platonicWeb);
			r_gameUrl = new ServerString ("gameUrl", gameUrl);
			r_youtubeWeb = new ServerString("youtubeWeb", youtubeWeb);


         r_twitterValeria =  new ServerString("twitterMember1", twitterValeria);
         r_instagramCarolina =  new ServerString("instagramMember2", instagramCarolina);
         r_instagramNatalia =  new ServerString("instagramMember3", instagramNatalia);
         r_twitterAlvaro =  new ServerString("twitterMember4", twitterAlvaro);
         r_twitterSandra =  new ServerString("twitterMember5", twitterSandra);
         r_twitterGuille =  new ServerString("twitterMember6", twitterGuille);
         r_twitterJesus =  new ServerString("twitterMember7", twitterJesus);
         r_downloadWeb=  new ServerString("downloadWeb",  downloadWeb);
		}
	}


	/// <summary>
	/// Read after each app attempt to decide whether the web fallback opens; the openers reset it
	/// to false before and after.
	/// </summary>
	public static bool leftApp = false;


	/// <summary>
	/// Marks the like flag, tries the app link, and after two seconds opens the web page only if
	/// leftApp is still false; leftApp is public, so it can be set true during that wait.
	/// </summary>
	static IEnumerator OpenFacebookPage () {
		LoadAllUrls ();
		if (!GeneralStats.wasFacebookLiked.content) {
			GeneralStats.wasFacebookLiked.SetValue (true, false);
		}
		leftApp = false;
		Application.OpenURL (r_facebookApp.content);
		yield return new WaitForSeconds (2f);
		if (!leftApp) {
			Application.OpenURL (r_facebookWeb.content);
		}	
		leftApp = false;
	}

   /// <summary>
   /// Same app-then-web pattern for a credits handle, built from the templates rather than from the
   /// loaded ServerStrings.
   /// </summary>
   static IEnumerator OpenTwitterPageCredits (string twitter) {
      LoadAllUrls ();
     
      leftApp = false;
      Application.OpenURL (twitterAppTemplate + twitter );
      yield return new WaitForSeconds (2f);
      if (!leftApp) {
		 Application.OpenURL (twitterWebTemplate + twitter);	
      }	
      leftApp = false;
   }

   

	/// <summary>
	/// Like OpenFacebookPage, but for Twitter with the wasTwitterLiked flag.
	/// </summary>
	static IEnumerator OpenTwitterPage () {
		LoadAllUrls ();
		if (!GeneralStats.wasTwitterLiked.content) {
			GeneralStats.wasTwitterLiked.SetValue (true, false);
		}
		leftApp = false;
		Application.OpenURL (r_twitterApp.content);
		yield return new WaitForSeconds (2f);
		if (!leftApp) {
			Application.OpenURL (r_twitterWeb.content);
		}	
		leftApp = false;
	}

	/// <summary>
	/// Sets wasYoutubeLiked and opens r_youtubeWeb, and the same address opens again after the
	/// two-second wait if leftApp is still false.
	/// </summary>
	static IEnumerator OpenYoutubePage () {
    	LoadAllUrls ();
		if (!GeneralStats.wasYoutubeLiked.content) {
			GeneralStats.wasYoutubeLiked.SetValue (true, false);
		}
		leftApp = false;
		Application.OpenURL (r_youtubeWeb.content);
		yield return new WaitForSeconds (2f);
		if (!leftApp) {
			Application.OpenURL (r_youtubeWeb.content);
		}	
		leftApp = false;
	}

	static IEnumerator OpenInstagramPage () {
		LoadAllUrls ();
		if (!GeneralStats.wasInstagramLiked.content)
			GeneralStats.wasInstagramLiked.SetValue (true, false);

		leftApp = false;
		// leftApp takes the launch result here, so the web page opens only when the app couldn't
		// be started; the coroutine finishes in its first step without waiting.
		leftApp = LaunchInstagram();
		if (!leftApp) {
			Application.OpenURL (r_instagramWeb.content);
		}
		leftApp = false;
      yield break;
	}

   /// <summary>
   /// Like OpenInstagramPage for a credits handle; it reads only the templates, so LoadAllUrls
   /// isn't needed.
   /// </summary>
   static IEnumerator OpenInstagramPageCredits (string instagram) {
		leftApp = false;
		leftApp = LaunchInstagramCredits(instagram);
		if (!leftApp) {
			Application.OpenURL (instagramWebTemplate + instagram);
		}
		leftApp = false;
      yield break;
   }

	/// <summary>
	/// Opens the support page without setting any flag.
	/// </summary>
	static IEnumerator OpenWebPage () {
		LoadAllUrls ();
		Application.OpenURL (r_platonicWeb.content);
		yield break;
	}

	/// <summary>
	/// Records wasRateMade once and opens the game's store page.
	/// </summary>
	static IEnumerator OpenRatePage () {
		LoadAllUrls ();
		if (!GeneralStats.wasRateMade.content)
			GeneralStats.wasRateMade.SetValue (true, false);

		Application.OpenURL (r_gameUrl.content);
		yield break;
	}

	/// <summary>
	/// Builds an Android intent that launches the Instagram package with ACTION_VIEW on
	/// instagramApp, and returns whether that activity was started. Any exception while parsing the
	/// URI or preparing the intent, such as one caused by the null intent returned when the package
	/// isn't installed, makes it return false without starting anything.
	/// </summary>
	public static bool LaunchInstagram () {
		bool instagramNotFound = false;
		string uri = instagramApp;
		string appPkg = "com.instagram.android";

		AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
		AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject> ("getPackageManager");		
		AndroidJavaObject intent = null;
		AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");		
		AndroidJavaClass uriClass = new AndroidJavaClass ("android.net.Uri");		
		AndroidJavaObject newURI = null;
		try {
			newURI = uriClass.CallStatic<AndroidJavaObject> ("parse", uri);
			intent = packageManager.Call<AndroidJavaObject> ("getLaunchIntentForPackage", appPkg);
			intent.Call<AndroidJavaObject> ("setAction", intentClass.GetStatic<string> ("ACTION_VIEW"));
			intent.Call<AndroidJavaObject> ("setData", newURI);
		} catch (System.Exception) {
			instagramNotFound = true;
		}

		if (instagramNotFound) {
			//failure
			Debug.Log ("app not found");
		} else {
			//success
			currentActivity.Call ("startActivity", intent);
		}

		// Releases the Java references.
		if (unityPlayer != null)
			unityPlayer.Dispose ();		
		if (currentActivity != null)
			currentActivity.Dispose ();		
		if (packageManager != null)
			packageManager.Dispose ();		
		if (intent != null)
			intent.Dispose ();		
		if (newURI != null)
			newURI.Dispose ();
		intentClass.Dispose ();
		uriClass.Dispose ();


		// True means the activity was started, which the Instagram openers store in leftApp.
		return !instagramNotFound;
	}

   	
   /// <summary>
   /// Same as LaunchInstagram, except that the URI is instagramAppTemplate followed by the given
   /// handle.
   /// </summary>
   public static bool LaunchInstagramCredits (string instagram) {
		bool instagramNotFound = false;
		string uri =instagramAppTemplate + instagram;
		string appPkg = "com.instagram.android";

		AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
		AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject> ("getPackageManager");		
		AndroidJavaObject intent = null;
		AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");		
		AndroidJavaClass uriClass = new AndroidJavaClass ("android.net.Uri");
		AndroidJavaObject newURI = null;
		try {
			newURI = uriClass.CallStatic<AndroidJavaObject> ("parse", uri);
			intent = packageManager.Call<AndroidJavaObject> ("getLaunchIntentForPackage", appPkg);
			intent.Call<AndroidJavaObject> ("setAction", intentClass.GetStatic<string> ("ACTION_VIEW"));
			intent.Call<AndroidJavaObject> ("setData", newURI);
		} catch (System.Exception) {
			instagramNotFound = true;
		}

		if (instagramNotFound) {
			//failure
			Debug.Log ("app not found");
		} else {
			//success
			currentActivity.Call ("startActivity", intent);
		}

		// Every Java reference is disposed whether or not the launch succeeded.
		if (unityPlayer != null)
			unityPlayer.Dispose ();		
		if (currentActivity != null)
			currentActivity.Dispose ();		
		if (packageManager != null)
			packageManager.Dispose ();		
		if (intent != null)
			intent.Dispose ();		
		if (newURI != null)
			newURI.Dispose ();
		intentClass.Dispose ();
		uriClass.Dispose ();


		return !instagramNotFound;
	}

}
