// Stands in for the IronSource ads SDK: ads are always available; a shown rewarded video raises rewarded
// then closed, a shown interstitial closed, each on a later frame. IronSource.Shown lists the ads shown.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows finish on a later frame through Engine.Post, and the load-failed and show-failed events
/// are never raised.
/// </summary>
public class IronSource
{
	public static IronSourceIAgent Agent { get; private set; } = new IronSourceIAgent();

	// Test-facing: the ad units shown, in order (IronSourceAdUnits values).
	public static List<string> Shown = new List<string>();
}

public static class IronSourceAdUnits
{
	public static string REWARDED_VIDEO { get { return "rewardedvideo"; } }
	public static string INTERSTITIAL { get { return "interstitial"; } }
}

public class IronSourceError { }

public class IronSourcePlacement { }

public static class IronSourceEvents
{
	public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action onInterstitialAdReadyEvent;
	public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
	public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
	public static event Action onInterstitialAdClosedEvent;

	internal static void RewardedVideoShown()
	{
		onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement());
		onRewardedVideoAdClosedEvent?.Invoke();
	}

	internal static void InterstitialReady()
	{
		onInterstitialAdReadyEvent?.Invoke();
	}

	internal static void InterstitialShown()
	{
		onInterstitialAdClosedEvent?.Invoke();
	}
}

public class IronSourceIAgent
{
	public void init(string appKey, params string[] adUnits)
	{
		Debug.Log("[IronSource] init " + appKey + " " + string.Join(",", adUnits));
	}

	public bool isRewardedVideoAvailable()
	{
		// Always true here, while the real SDK says true only once an ad has loaded.
		return true;
	}

	public bool isInterstitialReady()
	{
		return true;
	}

	public void loadInterstitial()
	{
		Debug.Log("[IronSource] load interstitial");
		Engine.Post(IronSourceEvents.InterstitialReady);
	}

	public void showRewardedVideo()
	{
		Debug.Log("[IronSource] show rewarded video");
		IronSource.Shown.Add(IronSourceAdUnits.REWARDED_VIDEO);
		Engine.Post(IronSourceEvents.RewardedVideoShown);
	}

	public void showInterstitial()
	{
		Debug.Log("[IronSource] show interstitial");
		IronSource.Shown.Add(IronSourceAdUnits.INTERSTITIAL);
		Engine.Post(IronSourceEvents.InterstitialShown);
	}

	public void onApplicationPause(bool isPaused)
	{
		Debug.Log("[IronSource] application paused: " + isPaused);
	}
}
