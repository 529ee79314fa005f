// Stand-in for the ad plug-in (an ad service): a rewarded video is always available and always watched to the end,
// so the reward path runs; RemoveAds is recorded.
using System;

namespace UnityEngine.Advertisements
{
    public class Advertisements
    {
        static Advertisements instance;
        public static Advertisements Instance { get { return instance ?? (instance = new Advertisements()); } }
        public static void Reset() { instance = null; }

        public bool AdsRemoved { get; private set; }

        public bool IsRewardVideoAvailable() { return true; }

        public void ShowRewardedVideo(Action<bool, string> completeMethod)
        {
            Debug.Log("[Ads] rewarded video shown");
            completeMethod(true, "StandIn");
        }

        public void RemoveAds(bool remove)
        {
            AdsRemoved = remove;
            Debug.Log("[Ads] remove ads: " + remove);
        }
    }

    /// <summary>The plug-in's ad manager component; the scripts only hold a reference to it.</summary>
    public class AdManager : MonoBehaviour
    {
    }
}
