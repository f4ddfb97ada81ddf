/*
 * Static coordinator for ads over a list of PubliNetwork objects: for readiness, showing and
 * loading it asks each network in order, and the first that succeeds wins. A rewarded flow starts
 * in ShowRewardedAd, which stores the actions and clears rewarded and closed. Network events then
 * set those flags, and the success and close actions run once both flags are set, in either order.
 * In swap mode, a server flag lets an interstitial stand in for a rewarded video, and interstitial
 * events then feed the rewarded flow. Initialize must run first, because networks and the prefs
 * are null until it does. Music is muted while an ad shows.
 */
using System;
using UnityEngine;
using Belnoren;

namespace Belnoren
{
    public static class Publi
    {
        private static PubliNetwork[] networks;

        /// <summary>
        /// Defaults to 5; noads holds only while this is above zero, and setting it to 0 reloads
        /// interstitials.
        /// </summary>
        private static int m_noadsDebug = 5;
        /// <summary>
        /// Both start true, meaning no rewarded flow is pending; ShowRewardedAd clears both and
        /// each network event sets one.
        /// </summary>
        public static bool rewarded = true;
        public static bool closed = true;

        /// <summary>
        /// When true, an interstitial may be shown in place of a rewarded video; its value comes
        /// from RefreshSwap.
        /// </summary>
        public static PrefBool swapInterstitial;
        public static PrefBool removeInterstitial;

        public static PrefBool noadsPref;

        public static int noadsDebug
        {
            get
            {
                return m_noadsDebug;
            }
            set
            {
                m_noadsDebug = value;

                if(value == 0)
                {
                    Debug.Log("SHOWING ADS");

                    ReloadInterstitial();
                }
            }
        }

        public static bool noads
        {
            get
            {
                // For example, noadsPref true with noadsDebug 5 gives true; setting noadsDebug to
                // 0 turns ads back on.
                return (noadsPref.content || removeInterstitial.content) && noadsDebug > 0;
            }
        }

        public static bool ready
        {
            get
            {
                // In swap mode a ready interstitial counts as well; otherwise only ready videos
                // do.
                if(swapInterstitial.content)
                {
                    foreach (PubliNetwork network in networks)
                    {
                        if (network.InterstitialReady())
                        {
                            return true;
                        }
                    }
                }

                foreach (PubliNetwork network in networks)
                {
                    if (network.VideoReady())
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public static bool readyInterstitial
        {
            get
            {
                foreach (PubliNetwork network in networks)
                {
                    if (network.InterstitialReady())
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public static bool onVideo;
        public static bool onInterstitial;

        private static Action rewardedSuccessAction;
        private static Action closeAction;

        /// <summary>
        /// Minimum number of seconds between interstitials, 120 unless the server config changes
        /// it.
        /// </summary>
        public static ServerFloat interstitialTime;
        public static float lastInterstitial;

        public static bool ShowRewardedAd(Action _successAction, Action _showAction, Action _closeAction)
        {
            rewardedSuccessAction = _successAction;
            closeAction = _closeAction;

            rewarded = false;
            closed = false;

            // When nothing is ready, the actions stay stored but nothing is shown and the caller
            // gets false.
            if (ready)
            {
                bool didOffer = false;

                // Swap mode uses an interstitial when one is ready and falls back to video
                // otherwise.
                if(swapInterstitial.content && readyInterstitial)
                {
                    foreach (PubliNetwork network in networks)
                    {
                        if (network.ShowInterstitial())
                        {
                            didOffer = true;

                            break;
                        }
                    }
                }
                else
                {
                    foreach (PubliNetwork network in networks)
                    {
                        if (network.ShowVideo())
                        {
                            didOffer = true;
                            break;
                        }
                    }
                }


                // onVideo is what InterstitialClose and InterstitialFail use to route a swapped
                // interstitial into the rewarded flow.
                if(didOffer)
                {
                    MelvovexAudio.musicVolume = 0;
                    onVideo = true;

                    if (_showAction != null)
                    {
                        _showAction();
                    }
                }

                return didOffer;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reward and close can arrive in either order. With reward first, rewarded becomes true
        /// but closed is false, so nothing runs yet; the close then calls DoEnd.
        /// </summary>
        public static void RewardedVideoFinished()
        {
            if (!rewarded)
            {
                rewarded = true;
            }
            
            if (closed)
            {
                DoEnd();
            }
        }

        public static void RewardedVideoClose()
        {
            onVideo = false;
            closed = true;
            
            // Restores music to 1 or 0 according to the music option.
            MelvovexAudio.musicVolume = Options.music.content ? 1 : 0;

            if (rewarded)
            {
                DoEnd();
            }
            else
            {
                DoEndLight();

                // A reward reported after the close then runs only the success action.
                closeAction = null;
            }
        }

        public static bool ShowInterstitial()
        {
            // Needs ads enabled, the cooldown passed and a ready interstitial. For example, with a
            // cooldown of 120, a last interstitial at 300 and Time.time at 410, the gap is 110, so
            // the ad is blocked.
            if (!noads && Time.time - lastInterstitial > interstitialTime.content && readyInterstitial)
            {
                foreach (PubliNetwork network in networks)
                {
                    if (network.ShowInterstitial())
                    {
                        onInterstitial = true;

                        lastInterstitial = Time.time;

                        MelvovexAudio.musicVolume = 0;

                        return true;
                    }
                }

                return false;
            }
            else
            {
                return false;
            }
        }

        public static void ReloadInterstitial()
        {
            // IronSource is asked directly first. If it is also in the list, its
            // loadingInterstitial guard makes the second request return false, and the loop moves
            // on to the next network.
            Publi_IronSource.instance.LoadInterstitial();

            foreach (PubliNetwork network in networks)
            {
                if (network.LoadInterstitial())
                {
                    break;
                }
            }
        }

        public static void InterstitialFail()
        {
            // In swap mode a failed interstitial ends the rewarded flow with rewarded still false,
            // so only the close action runs.
            if (swapInterstitial.content && onVideo)
            {
                RewardedVideoClose();
            }

            onInterstitial = false;

            MelvovexAudio.musicVolume = Options.music.content ? 1 : 0;
        }

        public static void InterstitialClose()
        {
            if (swapInterstitial.content && onVideo)
            {
                // A closed swapped interstitial counts as watched. Finished sets rewarded while
                // closed is still false, so nothing runs; Close then runs DoEnd once.
                RewardedVideoFinished();
                RewardedVideoClose();
            }

            onInterstitial = false;

            MelvovexAudio.musicVolume = Options.music.content ? 1 : 0;
        }

        private static void DoEnd()
        {
            if (rewardedSuccessAction != null)
            {
                rewardedSuccessAction();
            }

            // Finishing a rewarded ad restarts the interstitial cooldown.
            lastInterstitial = Time.time;

            DoEndLight();
        }

        private static void DoEndLight()
        {
            if (closeAction != null)
            {
                closeAction();
            }
        }

        public static void Initialize(PubliNetwork[] _networks)
        {
            // noadsPref comes from SaveCentral; the two server-driven flags are created here,
            // local and defaulting to false.
            noadsPref = SaveCentral.GetPref("noads") as PrefBool;

            swapInterstitial = new PrefBool("publi_swapInterstitial", Pref.MergeType.Local, false);
            removeInterstitial = new PrefBool("publi_removeInterstitial", Pref.MergeType.Local, false);

            RefreshSwap();
            RefreshRemoveInterstitials();

            // The list is copied into a new array, so later changes to the caller's array do not
            // affect it.
            networks = new PubliNetwork[_networks.Length];

            lastInterstitial = 0;

            interstitialTime = new ServerFloat("interstitialTime", 120, ServerConfigs.ProviderType.Any);

            // Starts the cooldown as already spent. With 120, lastInterstitial is -120, so at
            // Time.time 0.5 the gap is 120.5 > 120.
            lastInterstitial = -interstitialTime.content;

            for (int i = 0; i < networks.Length; i++)
            {
                networks[i] = _networks[i];
            }

            foreach (PubliNetwork network in networks)
            {
                network.Initialize();
            }
        }

        public const string checkSwap = "https://backend.example/swapAd_ANDROID";
        public const string checkRemoveInterstitials = "https://backend.example/removeAd_ANDROID";

        private static bool readingSwap = false;
        private static bool readRemoveInterstitials = false;

        private static bool readSwap = false;
        private static bool readingRemoveInterstitials = false;

        public static void RefreshSwap()
        {
            // Prevents overlapping reads; the flag is cleared in the completion callback.
            if (!readingSwap)
            {
                readingSwap = true;

                Beacon.ReadFirebaseWS(checkSwap, (string content) =>
                {
                    // A body starting with "1" turns swap on and anything else turns it off;
                    // interstitials are reloaded because the flag decides whether they load.
                    swapInterstitial.SetValue(content.StartsWith("1"), false);

                    ReloadInterstitial();
                }, (bool success) =>
                {
                    readingSwap = false;
                    // Stays true once any read has succeeded.
                    readSwap = readSwap || success;
                });
            }
        }

        public static void RefreshRemoveInterstitials()
        {
            // Same guard and pattern as RefreshSwap, for the remove-interstitials flag.
            if (!readingRemoveInterstitials)
            {
                readingRemoveInterstitials = true;

                Beacon.ReadFirebaseWS(checkRemoveInterstitials, (string content) =>
                {
                    removeInterstitial.SetValue(content.StartsWith("1"), false);

                    ReloadInterstitial();
                }, (bool success) =>
                {
                    readingRemoveInterstitials = false;
                    readRemoveInterstitials = readRemoveInterstitials || success;
                });
            }
        }
    }
}
