// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): LoadAd loads an ad at once; Show plays a loaded
// rewarded video to its end, raises OnAdRewarded once and uses the ad up. No ad is fetched or shown.
using System;

namespace GoogleMobileAds.Api
{
    public class Reward : EventArgs
    {
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddKeyword(string keyword)
            {
                return this;
            }

            public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        public event EventHandler<Reward> OnAdRewarded;
        bool loaded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = true;
            Console.WriteLine("ad loaded: " + adUnitId);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (loaded)
            {
                loaded = false;
                Console.WriteLine("ad: rewarded video watched");
                OnAdRewarded?.Invoke(this, new Reward());
            }
        }
    }

    public class InterstitialAd
    {
        string adUnitId;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Console.WriteLine("ad loaded: " + adUnitId);
        }
    }
}
