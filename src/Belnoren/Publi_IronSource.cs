/*
 * Adapts the IronSource SDK to PubliNetwork. Initialize creates the key pref, subscribes to SDK
 * events that forward to Publi, and starts RefreshKeys. RefreshKeys reads the key from the server,
 * then initializes the rewarded video and interstitial units and loads the first interstitial. The
 * loadingInterstitial flag blocks repeat load requests until a ready or failed event arrives. The
 * static instance set in Awake is used by Publi.ReloadInterstitial and RefreshKeys.
 */
using UnityEngine;
using Belnoren;

namespace Belnoren
{
	public class Publi_IronSource : PubliNetwork
    {
		public string androidAppKey = "YOUR_IRONSOURCE_ANDROID_APP_KEY";
		public string iosAppKey = "YOUR_IRONSOURCE_IOS_APP_KEY";

		/// <summary>
		/// Returns the Android key on every platform.
		/// </summary>
		string appKey
		{
			get
			{
				return androidAppKey;
			}
		}

		/// <summary>
		/// Defaults to appKey and is overwritten by each server read, so a later start whose read
		/// fails uses the last fetched key.
		/// </summary>
		private static PrefString pref_irsrcAppKey;

		public override bool VideoReady()
		{
			return IronSource.Agent.isRewardedVideoAvailable();
		}

		public override bool InterstitialReady()
		{
			return IronSource.Agent.isInterstitialReady();
		}

		public static Publi_IronSource instance = null;

		public void Awake()
		{
			instance = this;
		}

		public const string checkKey = "https://backend.example/is_key_ANDROID";

		private static bool readingKey = false;
		private static bool readKey = false;

		public static void RefreshKeys()
		{
			if (!readingKey)
			{
				readingKey = true;

				Beacon.ReadFirebaseWS(checkKey, (string content) =>
				{
					pref_irsrcAppKey.SetValue(content, false);
				}, (bool success) =>
				{
					readingKey = false;
					readKey = readKey || success;

					// Runs in the completion callback whether or not the read succeeded, so the
					// SDK starts with the fetched key or the stored one.
					IronSource.Agent.init(pref_irsrcAppKey.content, IronSourceAdUnits.REWARDED_VIDEO);
                    IronSource.Agent.init(pref_irsrcAppKey.content, IronSourceAdUnits.INTERSTITIAL);

                    instance.LoadInterstitial();
				});
			}
		}

		public override bool Initialize()
		{
			pref_irsrcAppKey = new PrefString("is_key", Pref.MergeType.Local, appKey);

			IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
			IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;

			IronSourceEvents.onInterstitialAdReadyEvent += InterstitialReadyEvent;
			IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialLoadFailedEvent;
			IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialShowFailEvent;
			IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;

			RefreshKeys();

			return true;
		}

		void OnDestroy()
		{
			// Unsubscribing keeps the SDK from calling handlers on a destroyed instance.
			IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
			IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;

			IronSourceEvents.onInterstitialAdReadyEvent -= InterstitialReadyEvent;
			IronSourceEvents.onInterstitialAdLoadFailedEvent -= InterstitialLoadFailedEvent;
			IronSourceEvents.onInterstitialAdShowFailedEvent -= InterstitialShowFailEvent;
			IronSourceEvents.onInterstitialAdClosedEvent -= InterstitialAdClosedEvent;
		}

		private void RefreshConsent()
		{
		}

		private bool loadingInterstitial;

		public override bool LoadInterstitial()
		{
			// Loads when ads are enabled, or in swap mode where interstitials stand in for
			// rewarded video; noads true with swap false loads nothing.
			if (!Publi.noads || Publi.swapInterstitial.content)
			{
				// No request is made while one is pending or when there is no network connection.
				if (!loadingInterstitial && Application.internetReachability != NetworkReachability.NotReachable)
				{
					IronSource.Agent.loadInterstitial();

					loadingInterstitial = true;

					return true;
				}
			}

			return false;
		}

		private void InterstitialShowFailEvent(IronSourceError error)
		{
			Publi.InterstitialFail();
		}

		private void InterstitialAdClosedEvent()
		{
			Publi.InterstitialClose();
			// The next interstitial is requested right after a close.
			LoadInterstitial();
		}

		private void InterstitialReadyEvent()
		{
			loadingInterstitial = false;
		}

		private void InterstitialLoadFailedEvent(IronSourceError _error)
		{
			loadingInterstitial = false;
		}

		public override bool ShowInterstitial()
		{
			IronSource.Agent.showInterstitial();
			// Reports success without checking readiness; both Publi callers check
			// readyInterstitial before calling this.
			return true;
		}

		public override bool ShowVideo()
		{
			bool did = false;

            // Returning false when no video is available lets Publi try the next network.
            if (VideoReady())
			{
				did = true;

				IronSource.Agent.showRewardedVideo();
			}

			return did;
		}

		void OnApplicationPause(bool isPaused)
		{
			// The SDK needs the pause state forwarded to it.
			IronSource.Agent.onApplicationPause(isPaused);
		}

		void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
		{
			Publi.RewardedVideoFinished();
		}

		void RewardedVideoAdClosedEvent()
		{
			Publi.RewardedVideoClose();
		}
	}
}
