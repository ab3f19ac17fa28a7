/*
 * Tests the menu screen through the Scenes harness, covering the shop and main screens, starting a
 * round, rating, video ads, daily free coins, quitting, the member password page and coin-pass
 * purchases. Each test presses named buttons and checks the saved balance and flags, objects found
 * by name and lines printed to the console. One test instead launches the built game as a separate
 * dotnet process and feeds it lines on standard input. Purchases are declined unless
 * UnityPurchasing.paying is set, which the Scenes constructor clears before each test.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Scenes
{
    static string Start(string input)
    {
        Process game = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Blackjack.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        });
        // Closing standard input marks the end of the typed lines; reading all output before
        // WaitForExit keeps a full output pipe from blocking the child process.
        game.StandardInput.Write(input);
        game.StandardInput.Close();
        string printed = game.StandardOutput.ReadToEnd();
        game.WaitForExit();
        return printed;
    }

    [Fact]
    public void FirstLaunchGrantsCoinsOnceAndALaterStartKeepsThem()
    {
        Assert.Equal(1000, Money);
        // Saved values are deleted and written out so the separate process starts as a first
        // launch.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        Assert.Contains("myMoneyText: 1500", Start("GetFreeCoin\nPlayBtn\n"));
        // A second launch without GetFreeCoin prints the same 1500, so the first-launch grant is
        // not repeated and the saved balance is read back.
        Assert.Contains("myMoneyText: 1500", Start("PlayBtn\n"));
    }

    [Fact]
    public void ShopAndMainMenuSwitchScreens()
    {
        Press("ShopBtn");
        Assert.Null(GameObject.Find("MainScreen"));
        Assert.NotNull(GameObject.Find("ShopScreen"));
        Press("MainMenuBtn");
        Assert.NotNull(GameObject.Find("MainScreen"));
        Assert.Null(GameObject.Find("ShopScreen"));
    }

    [Fact]
    public void PlayBtnStartsARound()
    {
        Press("PlayBtn");
        Assert.Contains("scene: Game", output.ToString());
        Assert.Equal(Game.Statu.Bet, Game.statu);
    }

    [Fact]
    public void RateBtnOpensTheAppsStorePage()
    {
        Press("RateBtn");
        Assert.Contains("open: https://play.google.com/store/apps/details?id=" + Application.identifier, output.ToString());
    }

    [Fact]
    public void AWatchedVideoPaysOnceAndTheNextIsRequested()
    {
        // The second video also pays, so each watched video is paid once.
        Press("ShowVideoAd", "ShowVideoAd");
        Assert.Equal(1000 + 2 * Constants.videoAdRewardMoney, Money);
        Press("PlayBtn", "BackBtn", "ShowVideoAd");
        Assert.Equal(1000 + 3 * Constants.videoAdRewardMoney, Money);

        // Without a network connection no reward is paid; reachability is restored after the press
        // because the Scenes constructor does not reset it.
        Application.internetReachability = NetworkReachability.NotReachable;
        Press("ShowVideoAd");
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.Equal(1000 + 3 * Constants.videoAdRewardMoney, Money);
    }

    [Fact]
    public void FreeCoinsArePaidOnceADayOrEveryPressWhenUnlimited()
    {
        Press("GetFreeCoin", "GetFreeCoin");
        Assert.Equal(1000 + Constants.DailyFreeCoin, Money);
        // The claim is stamped as month * 100 + day; 7 March gives 307.
        Assert.Equal(DateTime.Now.Month * 100 + DateTime.Now.Day, PlayerPrefs.GetInt("FreeCoin"));
        Assert.Contains("You only can get Free Coins for each day.", output.ToString());

        PlayerPrefs.SetInt("unlimited", 1);
        Press("GetFreeCoin", "GetFreeCoin");
        // When unlimited, both presses pay, adding 400000 together.
        Assert.Equal(1000 + Constants.DailyFreeCoin + 400000, Money);
    }

    [Fact]
    public void EscapeOrExitBtnQuits()
    {
        Press("Escape");
        Assert.True(Engine.quit);
        // The menu is reopened so ExitBtn can be pressed after the Escape test.
        Program.Open("Menu");
        Press("ExitBtn");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void MemberPageTakesOnlyTheRightPasswordAndBuysTheMemberPass()
    {
        Press("Activate true", "GoWithPassword");
        Assert.Equal("Please type your password if you are a member.", Find<Text>("statusText").text);
        Press("passwordField = wrong", "GoWithPassword");
        Assert.Equal("Password is wrong. Please input again.", Find<Text>("statusText").text);
        // A wrong password empties the field.
        Assert.Equal("", Find<InputField>("passwordField").text);

        Press("passwordField =  YOUR_MEMBER_PASSWORD", "GoWithPassword");
        Assert.Null(GameObject.Find("PasswordPage"));
        // The right password closes the page and buys the member pass, which the store declines
        // because paying is false, so unlimited stays 0.
        Assert.Contains("Purchase of " + Constants.memberUnlimitedCoinsID + " failed: PaymentDeclined", output.ToString());
        Assert.Equal(0, PlayerPrefs.GetInt("unlimited"));
    }

    [Fact]
    public void SkipBuysTheNonMemberPassWhichOnlyAPayingStoreCompletes()
    {
        Press("Activate true", "Skip");
        Assert.Null(GameObject.Find("PasswordPage"));
        Assert.Contains("Purchase of " + Constants.unlimitedCoinsID + " failed: PaymentDeclined", output.ToString());
        Assert.Equal(0, PlayerPrefs.GetInt("unlimited"));

        Camera.main.GetComponent<Purchaser>().BuyConsumable(3);
        // Product 3 is reported as missing rather than bought.
        Assert.Contains("BuyConsumable(3): the store is not started or has no such product.", output.ToString());

        // With paying set, pressing Skip again completes the purchase and sets unlimited.
        UnityPurchasing.paying = true;
        Press("Skip");
        Assert.Equal(1, PlayerPrefs.GetInt("unlimited"));
    }
}
