/*
 * Tests the blackjack round through the Scenes harness: each test sets a balance and opens a round
 * with Round, where every dealt card is the first set's 5, then presses buttons by name or calls
 * Game methods directly. It checks the bet, both scores, the status, card sprites, console lines
 * and the saved money. Some tests replace game.cards with repeated cards of one score, or set
 * myScore and computerScore and call CheckScores to force a result. UntilNextRound then runs
 * frames until Camera.main carries a new Game, so payouts and delays can be read once the round
 * has ended.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests : Scenes
{
    // Runs frames until the next round's scene replaces this one; returns the seconds it took.
    static float UntilNextRound(Game game)
    {
        float start = Time.time;
        // Game reads Camera.main's current component, so the loop ends only when a different
        // instance is in place; if no next round is scheduled it never returns.
        while (Game == game)
        {
            Engine.Frame();
        }
        return Time.time - start;
    }

    [Fact]
    public void ARoundAlternatesCardSetsAndEnablesTheChipsTheBalanceCovers()
    {
        Round(60);
        Assert.All(Game.cards, c => Assert.StartsWith("first", c.chinese_image.name));
        Assert.Contains("myMoneyText: 60", output.ToString());
        Assert.Contains("ad loaded: " + Constants.interstitialID, output.ToString());
        // With 60 in the balance the 50 chip (ChipBtn 4) is enabled and ChipBtn 5 is not.
        Assert.True(Find<Button>("ChipBtn 4").interactable);
        Assert.False(Find<Button>("ChipBtn 5").interactable);
        Assert.NotNull(GameObject.Find("chip picture 0"));
        Press("ChipBtn 5");
        Assert.Equal(0, Game.bet);

        // Returning to the menu and playing again gives a fresh Game whose cards come from the
        // "second" set, so rounds alternate sets.
        Press("BackBtn", "PlayBtn");
        Assert.All(Game.cards, c => Assert.StartsWith("second", c.chinese_image.name));
    }

    [Fact]
    public void ChipsAddToTheBetWhichClearsAndRepeatsTheLastStake()
    {
        // ChipBtn 3 adds 10 and ChipBtn 2 adds 5, giving 15.
        Game game = Round(1000, "ChipBtn 3", "ChipBtn 2");
        Assert.Equal(15, game.bet);
        Press("ClearBetBtn");
        Assert.Equal(0, game.bet);
        Press("ChipBtn 3", "DealBtn", "StayBtn", "LastBetBtn");
        // LastBetBtn repeats the 10 staked on the dealt hand, not the 15 that was cleared.
        Assert.Equal(10, Game.bet);
    }

    [Fact]
    public void ChipsAreAddedWhileTheBetStaysWithinTheBalance()
    {
        // Trace: 50 fits in 60; a second 50 would make 100 and is skipped; 10 makes 60; a further
        // 10 would make 70 and is skipped.
        Game game = Round(60, "ChipBtn 4", "ChipBtn 4", "ChipBtn 3", "ChipBtn 3");
        Assert.Equal(60, game.bet);
    }

    [Fact]
    public void DealGivesTwoCardsEachAndTheDealersSecondFaceDown()
    {
        Game game = Round(1000, "ChipBtn 3", "DealBtn");
        Assert.Equal(Game.Statu.Ready, game.statu);
        // Two 5s give the player 10, while the dealer's score counts only the face-up 5.
        Assert.Equal(10, game.myScore);
        Assert.Equal(5, game.computerScore);
        Assert.Equal("10", game.myScoreText.text);
        Assert.Equal(-740, game.myCards[0].transform.localPosition.x);
        Assert.Equal("cardBack", game.computerCards[1].GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void HitDrawsThroughTheIntroAndABustTurnsTheDealersCard()
    {
        Game game = Round(1000, "ChipBtn 3", "DealBtn", "HitBtn");
        Assert.Equal(15, game.myScore);
        Assert.Contains("sound: first 5 sound", output.ToString());
        Assert.Equal(Game.Statu.Ready, game.statu);
        // After a hit the double is refused and the bet stays 10.
        Press("DoubleBtn");
        Assert.Equal(10, game.bet);

        // 15 + 5 + 5 = 25 busts, the dealer's hidden 5 is shown, and the 10 is lost.
        Press("HitBtn", "HitBtn");
        Assert.Equal(25, game.myScore);
        Assert.Equal("first 5 chinese", game.computerCards[1].GetComponent<Image>().sprite.name);
        Assert.Equal(990, Money);
    }

    [Fact]
    public void StayLetsTheDealerDrawUnder17()
    {
        Game game = Round(1000, "ChipBtn 3");
        // Thirteen 8s: the player stands on 16, and the dealer's 16 is under 17, so a third 8
        // makes 24, a bust.
        game.cards = Enumerable.Repeat(Resources.LoadAll<Card>("Card/first").First(c => c.score == 8), 13).ToArray();
        Press("DealBtn", "StayBtn");
        Assert.Equal(3, game.computerCards.Count);
        Assert.Equal(24, game.computerScore);
        Assert.Equal(Game.Statu.Win, game.statu);
        Assert.Equal(1010, Money);
    }

    [Fact]
    public void DoubleNeedsTwiceTheBetAndDrawsOneCard()
    {
        // Three 10 chips stake 30; doubling needs 60, which the balance just covers, so a third
        // card gives 15 against the dealer's 5 + 5 + 5 + 5 = 20, and all 60 is lost.
        Game game = Round(60, "ChipBtn 3", "ChipBtn 3", "ChipBtn 3", "DealBtn", "DoubleBtn");
        Assert.Equal(60, game.bet);
        Assert.Equal(3, game.myCards.Count);
        Assert.Equal(20, game.computerScore);
        Assert.Equal(0, Money);

        Press("BackBtn");
        // At 59 the double is refused, yet the asserts expect the dealer to play to 20 and the 30
        // to be lost, leaving 29.
        game = Round(59, "ChipBtn 3", "ChipBtn 3", "ChipBtn 3", "DealBtn", "DoubleBtn");
        Assert.Equal(30, game.bet);
        Assert.Equal(2, game.myCards.Count);
        Assert.Equal(20, game.computerScore);
        Assert.Equal(29, Money);

        // Stay while the doubled hand's card is being scored does not open the dealer's card twice.
        Press("BackBtn");
        game = Round(1000, "ChipBtn 3", "DealBtn");
        game.DoubleBtn();
        // Frames run until the doubled hand's third 5 has been counted (10 + 5).
        while (game.myScore < 15)
        {
            Engine.Frame();
        }
        Press("StayBtn");
        // Only the doubled 20 is taken: 1000 - 20.
        Assert.Equal(980, Money);
    }

    [Theory]
    [InlineData(20, Game.Statu.Win, 1020, "Blackjack")]
    [InlineData(21, Game.Statu.Push, 1000, "Push")]
    public void ATwoCard21PaysTwiceUnlessTheDealerHasOneToo(int dealer, Game.Statu statu, int money, string result)
    {
        Game game = Round(1000, "ChipBtn 3", "DealBtn");
        game.myScore = 21;
        game.computerScore = dealer;
        // A two-card 21 against 20 wins 20 on a 10 bet; against a dealer 21 it pushes.
        game.CheckScores();
        Assert.Equal(statu, game.statu);
        Assert.Equal(result, Find<Text>("resultText").text);
        // Money is read only after the next round starts.
        UntilNextRound(game);
        Assert.Equal(money, Money);
    }

    [Fact]
    public void ADealt21IsPaidOnceThoughStayIsPressedBeforeTheNextRound()
    {
        Game game = Round(1000, "ChipBtn 3");
        Card[] set = Resources.LoadAll<Card>("Card/first");
        game.cards = Enumerable.Repeat(set.First(c => c.score == 1), 13).ToArray();
        game.DealBtn();
        // Aces are dealt until the player holds one, then 10s, so the player reaches a two-card
        // 21.
        while (game.myCards.Count < 1)
        {
            Engine.Frame();
        }
        game.cards = Enumerable.Repeat(set.First(c => c.score == 10), 13).ToArray();
        // Frames run until the hand waits for input or the round has already been replaced.
        while (Game == game && game.statu != Game.Statu.Ready)
        {
            Engine.Frame();
        }
        Press("StayBtn");
        Assert.Equal(1020, Money);
    }

    [Theory]
    [InlineData(22, 18, Game.Statu.Lose, 990)]
    [InlineData(18, 22, Game.Statu.Win, 1010)]
    [InlineData(20, 17, Game.Statu.Win, 1010)]
    [InlineData(18, 18, Game.Statu.Push, 1000)]
    [InlineData(18, 20, Game.Statu.Lose, 990)]
    public void SettlingPaysKeepsOrTakesTheBetAndTheNextRoundStartsASecondLater(int mine, int dealer, Game.Statu statu, int money)
    {
        Game game = Round(1000, "ChipBtn 3", "DealBtn");
        game.myScore = mine;
        game.computerScore = dealer;
        game.CheckScores();
        Assert.Equal(statu, game.statu);
        // The shown text is the gameResultStrings entry at the status value minus 2.
        Assert.Equal(game.gameResultStrings[(int)statu - 2], Find<Text>("resultText").text);
        Assert.InRange(UntilNextRound(game), 0.99f, 1.05f);
        Assert.Equal(money, Money);
        // One settled round counts one game played.
        Assert.Equal(1, PlayerPrefs.GetInt("gamePlayed"));
    }

    [Fact]
    public void ABetOf50TakesTheLinesAndSoundOfThePlayersFirstCard()
    {
        Game game = Round(1000, "ChipBtn 4", "DealBtn");
        // With a 50 bet the result lines name the player's first card.
        Assert.Equal("first 5 wins!", game.gameResultStrings[1]);
        Assert.Null(GameObject.Find("chip picture 0"));
        Press("AudioBtn");
        // AudioBtn replays that card's sound as the last printed line.
        Assert.EndsWith("sound: first 5 sound\n", output.ToString());

        game.myScore = 18;
        game.computerScore = 20;
        game.CheckScores();
        Assert.Equal("first 5 loses.", Find<Text>("resultText").text);
        // With these lines the next round waits about 3.5 seconds instead of 1.
        Assert.InRange(UntilNextRound(game), 3.49f, 3.55f);
    }

    [Fact]
    public void BackReturnsToTheMenuAndLosesTheBetOnlyMidRound()
    {
        Round(1000, "ChipBtn 3", "BackBtn");
        Assert.NotNull(Camera.main.GetComponent<Menu>());
        // Leaving before the deal keeps the whole balance.
        Assert.Equal(1000, Money);
        Round(1000, "ChipBtn 3", "DealBtn", "BackBtn");
        Assert.NotNull(Camera.main.GetComponent<Menu>());
        Assert.Equal(990, Money);

        Game game = Round(1000, "ChipBtn 3", "DealBtn");
        game.myScore = 20;
        game.computerScore = 17;
        game.CheckScores();
        Press("BackBtn");
        // Leaving after a settled win keeps the 10 won and takes no bet.
        Assert.Equal(1010, Money);
    }

    [Fact]
    public void ClearPlayerPrefsEmptiesEverySavedValue()
    {
        Round(1000, "ClearPlayerPrefs");
        Assert.Equal(0, Money);
        // PlayerPrefs.GetInt returns 0 for a missing key, so both zeros show the values were
        // deleted.
        Assert.Equal(0, PlayerPrefs.GetInt("firstTime"));
    }

    [Theory]
    [InlineData(21, 1, 1, 9)]
    [InlineData(16, 1, 5, 10)]
    [InlineData(22, 1, 1, 10, 10)]
    public void AnAceCountsAs1Or11AndTheLowestBustIsKept(int score, params int[] cards)
    {
        Game game = Round(1000);
        Card[] set = Resources.LoadAll<Card>("Card/first");
        // Builds a hand of card objects under myCardGroup, one per score in the data, and gives
        // each the first set's card of that score.
        List<GameObject> hand = cards.Select(s => Object.Instantiate(game.cardPrefab, game.myCardGroup)).ToList();
        for (int i = 0; i < cards.Length; i++)
        {
            hand[i].GetComponent<PlayingCard>().SetInformation(Vector3.zero, set.First(c => c.score == cards[i]), true);
        }
        // 1,1,9: 11 + 1 + 9 = 21. 1,5,10: 11 + 5 + 10 = 26 busts, so 1 + 5 + 10 = 16. 1,1,10,10:
        // every choice busts, and the lowest, 22, is kept.
        Assert.Equal(score, game.GetScore(hand));
    }
}
