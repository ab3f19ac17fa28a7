public class Constants
{
    // Ad unit ids of the rewarded video and the interstitial.
    public const string rewardedVideoID = "YOUR_REWARDED_VIDEO_ID";
    public const string interstitialID = "YOUR_INTERSTITIAL_ID";

    public const int videoAdRewardMoney = 100;
    public const int DailyFreeCoin = 500;

    // Store ids of product 4, the unlimited-coins pass, and of product 5, the same pass at the member
    // price.
    public const string unlimitedCoinsID = "unlimited_coins";
    public const string memberUnlimitedCoinsID = "unlimited_coins_member";
}
