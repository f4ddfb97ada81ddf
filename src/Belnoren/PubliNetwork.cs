/*
 * Base class for ad networks. Every virtual method returns false, so a subclass that does not
 * override a method reports not ready or not shown, and Publi's first-success loops pass over it.
 */
using UnityEngine;
using Belnoren;

namespace Belnoren
{
    public class PubliNetwork : MonoBehaviour
    {
        public virtual bool Initialize()
        {
            return false;
        }

        public virtual bool VideoReady()
        {
            return false;
        }

        public virtual bool InterstitialReady()
        {
            return false;
        }

        public virtual bool LoadInterstitial()
        {
            return false;
        }

        public virtual bool ShowInterstitial()
        {
            return false;
        }

        public virtual bool ShowVideo()
        {
            return false;
        }
    }
}
