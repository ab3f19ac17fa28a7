/*
 * Runs the menu scene: it seeds a first-run balance, switches between two screens, and adds to the
 * PlayerPrefs money balance from a rewarded video ad or a free-coin button. The rewarded ad is one
 * shared instance whose reward handler loads the next ad, so a new video is requested after each
 * payout.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using GoogleMobileAds.Api;

public class Menu : MonoBehaviour
{

    public GameObject[] screens;
    RewardBasedVideoAd rewardedAd;
    static bool setReward;
    void Start()
    {
        // firstTime reads 0 on a fresh install or after PlayerPrefs are wiped, so the 1000
        // starting balance is granted once after each wipe.
        if (PlayerPrefs.GetInt("firstTime") == 0)
        {
            PlayerPrefs.SetInt("money", 1000);
            PlayerPrefs.SetInt("firstTime", 1);
            PlayerPrefs.Save();
        }

        OpenScreen(0);
        RequestRewardVideo();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    void RequestRewardVideo()
    {
        rewardedAd = RewardBasedVideoAd.Instance;
        AdRequest request = new AdRequest.Builder()
            .AddKeyword("game")
            .TagForChildDirectedTreatment(false)
            .Build();
        // Subscribes only once while the app runs, as long as the one ad instance lasts, so
        // reloading an ad or the Menu never adds a second handler that would pay twice.
        if(!setReward)
        {
            rewardedAd.OnAdRewarded += HandleRewardBasedVideoRewarded;
            setReward = true;
        }
        rewardedAd.LoadAd(request, Constants.rewardedVideoID);
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // Pays Constants.videoAdRewardMoney and requests the next ad right away.
        PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money")+ Constants.videoAdRewardMoney);
        PlayerPrefs.Save();
        RequestRewardVideo();
    }

    void OpenScreen(int id)
    {
        for (int i = 0; i < screens.Length; i++)
        {
            if (i == id)
                screens[i].SetActive(true);
            else
                screens[i].SetActive(false);
        }
    }

    public void PlayBtn()
    {
        SceneManager.LoadScene("Game");
    }

    public void RateBtn()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
    }

    public void ShopBtn()
    {
        OpenScreen(1);
    }

    public void MainMenuBtn()
    {
        OpenScreen(0);
    }

    public void ShowVideoAd()
    {
        // Shows the ad only when a network is reachable and an ad has finished loading; otherwise
        // the press does nothing.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (rewardedAd != null && rewardedAd.IsLoaded())
                rewardedAd.Show();
        }
    }

    public void GetFreeCoin()
    {
        // With the unlimited flag set, each press adds 200000 with no daily limit.
        if (PlayerPrefs.GetInt("unlimited") > 0)
        {
            PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") + 200000);
            PlayerPrefs.Save();
        }
        else
        {
            // Keys the day as the month times 100 plus the day, so day 5 of month 11 gives 1105; a
            // stored key that differs means today's coins have not been taken yet.
            int nowDate = System.DateTime.Now.Date.Month * 100 + System.DateTime.Now.Date.Day;
            if (PlayerPrefs.GetInt("FreeCoin") != nowDate)
            {
                PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") + Constants.DailyFreeCoin);
                PlayerPrefs.SetInt("FreeCoin", nowDate);
                PlayerPrefs.Save();
            }
            else
            {
                Debug.Log("You only can get Free Coins for each day.");
            }
        }
    }

    public void ExitBtn()
    {
        Application.Quit();
    }
}
