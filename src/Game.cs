/*
 * Runs one round of blackjack for each load of the Game scene, with the balance kept in
 * PlayerPrefs under "money" and changed when a round is settled or abandoned mid-round. The chip
 * buttons build up bet while statu is Bet, and DealBtn starts StartGame, which deals four cards as
 * PlayingCard objects. Each face-up card calls back into CalcScore once it lands, and the
 * computer's face-down card does so once it is turned. Scoring and the dealer's turn are therefore
 * driven by those callbacks: CalcScore(false) leads to CheckScores, which either draws another
 * dealer card through GetNewCard(1) or settles. Settling updates the balance and reloads the
 * scene, which resets every instance field for the next round.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

public class Game : MonoBehaviour
{

    /// <summary>
    /// Chip values by button index: chipParent's child i, chips[i] and ChipBtn(i) all refer to
    /// chipPrice[i].
    /// </summary>
    int[] chipPrice = new int[] { 1, 2, 5, 10, 50, 100, 200, 500, 1000 };
    /// <summary>
    /// Moves from Bet to Wait on Deal, between Wait and Ready during the player's turn, and ends at
    /// Win, Lose or Push; the reload starts again at Bet.
    /// </summary>
    public enum Statu {Bet,Ready,Wait,Win,Lose,Push};
    public Statu statu;
    /// <summary>
    /// Deck loaded in Start; cards are referred to by their index into this array, and
    /// selectedCardList holds the indices already dealt this round.
    /// </summary>
    public Card[] cards;
    public Sprite[] chips;
    /// <summary>
    /// panels[0] is shown during betting and panels[1] once dealing starts; OpenPanels keeps
    /// exactly one of them active.
    /// </summary>
    public GameObject[] panels;
    public GameObject cardPrefab;
    public GameObject checkScore;
    public GameObject chipParent;

    /// <summary>
    /// Stake for the round; it is not taken from the balance until settlement, and Double doubles
    /// it in place.
    /// </summary>
    public int bet;
    /// <summary>
    /// Balance read once in Start; checks that need the live balance read PlayerPrefs instead.
    /// </summary>
    int myMoney;
    public int computerScore;
    public int myScore;
    int myExtraCard;
    int computerExtraCard;

    public Text myMoneyText;        //시작화면에 있는 돈
    public Text betText;            //Bet에 있는 돈
    public Text startInfoText;      //Bet은 위치는 다르지만 베팅시작전 보내는 안내
    public Text myScoreText;        //내점수
    public Text computerScoreText;  //컴퓨터점수
    public Image betImage;
    List<int> selectedCardList = new List<int>();
    public List<GameObject> computerCards;
    public List<GameObject> myCards;

    /// <summary>
    /// Set in StartGame when the stake is 50 or more; it switches the result text to the first
    /// card's sentences and adds the Chips audio before the restart after a loss.
    /// </summary>
    bool isBet50Plus =false;
    /// <summary>
    /// Once Double sets this, CalcScore(true) neither turns the hole card nor hands control back to
    /// the player, because Double turns the card itself after its wait.
    /// </summary>
    bool doubleBet=false;

    public AudioClip chipSound;
    public AudioSource audioSource;
    public Transform myCardGroup;
    public Transform ComputerCardGroup;

    /// <summary>
    /// Static so PlayingCard can show the back of a face-down card without holding a reference to
    /// this component.
    /// </summary>
    public static Sprite backSprite;

    GoogleMobileAds.Api.InterstitialAd interstitial;

    /// <summary>
    /// Result texts by outcome: index 0 for a two-card 21, 1 for a win and 2 for a loss when the
    /// stake is 50 or more, and 3 for a push; only 1 and 2 are written in this class.
    /// </summary>
    public string[] gameResultStrings = new string[4];

    void Start()
    {   
        statu = Statu.Bet;
        // Flips CardType between 0 and 1 on each scene load, so consecutive rounds use the two
        // card folders in turn.
        if(PlayerPrefs.GetInt("CardType")==0) {
            cards = Resources.LoadAll<Card>("Card/first");
            PlayerPrefs.SetInt("CardType",1);
        }else{
            cards = Resources.LoadAll<Card>("Card/second");
            PlayerPrefs.SetInt("CardType",0);
        }

        backSprite = Resources.Load<Sprite>("CardImages/cardBack");
        // Hides the bet chip with zero alpha until ChipBtn shows it.
        betImage.color = new Color(betImage.color.r, betImage.color.g, betImage.color.b, 0);
        myMoney = PlayerPrefs.GetInt("money");
        myMoneyText.text = "" + PlayerPrefs.GetInt("money");

        OpenPanels(0);
        // Enables only the chips the balance can cover: with 30 held, the 1, 2, 5 and 10 chips are
        // active and the rest are disabled.
        for (int i = 0; i < chipPrice.Length; i++)
        {
            if (chipPrice[i] <= myMoney)
            {
                chipParent.transform.GetChild(i).GetComponent<Button>().interactable = true;
            }
            else
            {
                chipParent.transform.GetChild(i).GetComponent<Button>().interactable = false;
            }
        }

        FindObjectOfType<Chips>().ShowChips();
        RequestInterstitial();
    }

    /// <summary>
    /// Loads an interstitial ad using the ID in Constants; every scene load requests a fresh one.
    /// </summary>
    void RequestInterstitial()
    {
        interstitial = new GoogleMobileAds.Api.InterstitialAd(Constants.interstitialID);
        GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }

    /// <summary>
    /// After a loss with a stake of 50 or more, plays the Chips audio and waits 2.5 seconds before
    /// the usual restart.
    /// </summary>
    IEnumerator RestartGameAfterAudio()
    {
        if (isBet50Plus)
        {
            FindObjectOfType<Chips>().PlayAudio();
            yield return new WaitForSeconds(2.5f);
        }
        StartCoroutine(RestartGame());
    }

    /// <summary>
    /// Counts the finished round in gamePlayed, then reloads the Game scene after one second so the
    /// result text stays visible; the reload discards the hands, the bet and statu.
    /// </summary>
    IEnumerator RestartGame()
    {
        PlayerPrefs.SetInt("gamePlayed", PlayerPrefs.GetInt("gamePlayed") + 1);
        PlayerPrefs.Save();

        yield return new WaitForSeconds(1);
        SceneManager.LoadScene("Game");
    }

    void OpenPanels(int id)
    {
        for (int i = 0; i < panels.Length; i++)
        {
            if (i == id)
                panels[i].SetActive(true);
            else
                panels[i].SetActive(false);
        }
    }

    public void RefreshScores()
    {
        myScoreText.text = "" + myScore;
        computerScoreText.text = "" + computerScore;
    }

    public void BackBtn()
    {
        PlayAudio(chipSound);
        if (bet > 0 && (statu == Statu.Ready || statu == Statu.Wait))
        {
            // The stake is taken only once dealing has begun, so leaving mid-round counts as a
            // loss, while leaving during betting or after the round is settled costs nothing.
            PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") - bet);
            PlayerPrefs.Save();
        }
        SceneManager.LoadScene("Menu");
    }

    public void ChipBtn(int count) {
        // Adds the chip only if the total stays within the balance: with 90 held and 50 bet, a 50
        // chip is refused.
        if (bet + chipPrice[count] <= PlayerPrefs.GetInt("money") && statu==Statu.Bet) {    // 베팅금액 + 칩 <= 보유금액 : 베팅가능함을 의미함.
            chipParent.transform.GetChild(count).GetComponent<AudioSource>().PlayOneShot(chipSound);
            betImage.color = new Color(betImage.color.r, betImage.color.g, betImage.color.b, 1);
            bet += chipPrice[count];
            betImage.sprite = chips[count];
            // Remembers the last chip added so LastBetBtn can show the same chip image.
            PlayerPrefs.SetInt("lastBetChip", count);
            PlayerPrefs.Save();
            betText.text = "" + bet;
        }
    }

    public void AudioBtn() {        // 낮은 금액의 베팅에서는 음악 재생X, 높은금액의 베팅에서만 재생 
        if (isBet50Plus) { 
            FindObjectOfType<Chips>().PlayAudio();
        }
    }

    void PlayAudio(AudioClip clip)
    {
        audioSource.PlayOneShot(clip);
    }

    public void ClearBetBtn()
    {
        PlayAudio(chipSound);
        betImage.sprite = null;
        betImage.color = new Color(betImage.color.r, betImage.color.g, betImage.color.b, 0);
        bet = 0;
        betText.text = "" + bet;
    }

    public void LastBetBtn()
    {
        PlayAudio(chipSound);
        // lastBet is saved when dealing starts, so this repeats the previous round's stake before
        // any doubling, provided the balance read in Start covers it.
        if (myMoney >= PlayerPrefs.GetInt("lastBet") && myMoney>0)
        {
            bet = PlayerPrefs.GetInt("lastBet");
            betText.text = "" + bet;
            betImage.sprite = chips[PlayerPrefs.GetInt("lastBetChip")];
        }
    }

    public void DealBtn()
    {
        PlayAudio(chipSound);
        // A zero stake is ignored; otherwise betting closes before the cards are dealt, so ChipBtn
        // stops adding chips.
        if (bet > 0)
        {
            startInfoText.text = "";
            statu = Statu.Wait;
            OpenPanels(1);
            StartCoroutine(StartGame());
        }
    }

    int GetRandomCardIndex()        // 이미 선택된 카드는 셔플되지 않도록 선택된 카드 리스트에 넣어서 관리한다.
    {              
        // Draws indices until one not yet in selectedCardList comes up, so no card repeats within
        // a round; the list lasts as long as the scene, which is one round.
        int whichCard = 0;
        while (true)
        {
            whichCard = Random.Range(0, cards.Length);
            if (!selectedCardList.Contains(whichCard))
            {
                selectedCardList.Add(whichCard);
                break;
            }
        }
        return whichCard;
    }
    
    IEnumerator StartGame()
    {
        yield return new WaitForSeconds(0.5f);
        
        PlayerPrefs.SetInt("lastBet", bet);
        PlayerPrefs.Save();

        computerCards = new List<GameObject>();
        int firstCardIndex = 0;
        // Deals player, computer face up, player, computer face down, 0.7 seconds apart; with
        // empty hands, the player's cards land at -740 and -417 and the computer's at 70 and 396.
        for (int i = 0; i < 4; i++)
        {
            int whichCard = GetRandomCardIndex();
            if(i==0)
            {
                firstCardIndex = whichCard;
            }
            Card rndCard = cards[whichCard];
            GameObject currentCard=null;
            switch (i)
            {
                case 0:
                    currentCard = Instantiate(cardPrefab, myCardGroup);
                    currentCard.GetComponent<PlayingCard>().SetInformation(new Vector3(-740 + myCards.Count * 80, 0, 0), rndCard, true, true, false);
                    myCards.Add(currentCard);
                    break;
                case 1:
                    currentCard = Instantiate(cardPrefab, ComputerCardGroup);
                    currentCard.GetComponent<PlayingCard>().SetInformation(new Vector3(70 + computerCards.Count * 80, 0, 0), rndCard, false, true, false);
                    computerCards.Add(currentCard);
                    break;
                case 2:
                    currentCard = Instantiate(cardPrefab, myCardGroup);
                    currentCard.GetComponent<PlayingCard>().SetInformation(new Vector3(-417, 0, 0), rndCard, true, true, false);
                    myCards.Add(currentCard);
                    break;
                default:
                    currentCard = Instantiate(cardPrefab, ComputerCardGroup);
                    // The computer's second card is dealt face down and reports no score on
                    // landing; its value counts only after OpenCard turns it.
                    currentCard.GetComponent<PlayingCard>().SetInformation(new Vector3(396, 0, 0), rndCard, false, false, false);
                    computerCards.Add(currentCard);
                    break;
            }

            yield return new WaitForSeconds(0.7f);
        }

        // Uses myScore as reported by the cards so far; a stake of 50 or more without 21 takes the
        // result sentences from the first dealt card and passes that card to HideChips.
        if(myScore!=21 && bet>=50)
        {
            Card firstCard = cards[firstCardIndex];
            gameResultStrings[1] = firstCard.ENG_WIN_Sentence1;
            gameResultStrings[2] = firstCard.ENG_LOSE_Sentence;
            FindObjectOfType<Chips>().HideChips(firstCard);
            isBet50Plus = true;
        }
        
        // Ready enables Hit, Stand and Double; every other state makes those buttons do nothing. A
        // two-card 21 may be settled by now, and stays settled.
        if (statu == Statu.Wait)
        {
            statu = Statu.Ready;
        }
    }

    public void DoubleBtn()
    {
        PlayAudio(chipSound);
        if (statu == Statu.Ready) {
            StartCoroutine(Double());
        }
    }

    /// <summary>
    /// Needs the balance to cover twice the stake: with 100 held, a 50 bet doubles to 100 but a 60
    /// bet does not. When it can't, the coroutine goes straight to turning the hole card, just as
    /// Stand does.
    /// </summary>
    IEnumerator Double()
    {
        int doubleBetPrice = bet + bet;
        if(PlayerPrefs.GetInt("money")>=doubleBetPrice)
        {
            bet += bet;
            betText.text = "" + bet;
            // Disables the first child button of panels[1] so it can't be pressed again this
            // round.
            panels[1].transform.GetChild(0).GetComponent<Button>().interactable = false;
            myExtraCard = 0;
            StartCoroutine(GetNewCard(0));
            doubleBet = true;

            // Waits 2.8 seconds for the extra card to land and be scored before the dealer plays,
            // since doubleBet stops CalcScore from turning the hole card.
            yield return new WaitForSeconds(2.8f);
        }
        statu = Statu.Wait;
        computerCards[1].GetComponent<PlayingCard>().OpenCard();
    }

    public void StayBtn()
    {
        PlayAudio(chipSound);
        if (statu == Statu.Ready)
        {
            statu = Statu.Wait;
            // The turned card reports through CalcScore(false), which starts the dealer's draws in
            // CheckScores.
            computerCards[1].GetComponent<PlayingCard>().OpenCard();
        }
    }

    public void HitBtn()
    {
        PlayAudio(chipSound);
        if (statu == Statu.Ready)
        {
            // Disables the second child button of panels[1] once a card has been taken.
            panels[1].transform.GetChild(1).GetComponent<Button>().interactable = false;
            StartCoroutine(GetNewCard(0));
        }
    }

    /// <summary>
    /// An id of 0 deals to the player, and any other value deals to the computer.
    /// </summary>
    IEnumerator GetNewCard(int id)
    {
        // Before a third card, slides the second card into the 80-unit row: the player's moves
        // from -417 to -660, which is -740 + 80, and the computer's from 396 to 150, which is 70 +
        // 80.
        if(id==0 && myCards.Count==2)
        {
            myCards[1].GetComponent<PlayingCard>().Move(new Vector3(-660,0,0));
        }
        if(id==1 && computerCards.Count==2)
        {
            computerCards[1].GetComponent<PlayingCard>().Move(new Vector3(150,0,0));
        }

        // Blocks further input while the card is moving; CalcScore sets Ready again only if the
        // player is under 21 and has not doubled.
        statu = Statu.Wait;

        yield return new WaitForSeconds(0.25f);
        Card rndCard = cards[GetRandomCardIndex()];
        // Player cards arrive through the intro animation and call CalcScore(true) when it ends.
        if (id == 0)
        {
            GameObject currentCard = Instantiate(cardPrefab,myCardGroup);
            // The position uses the count before this card is added, so a third card goes to -740
            // + 2 * 80 = -580.
            currentCard.GetComponent<PlayingCard>().SetInformation(new Vector3(-740 + myCards.Count * 80, 0, 0), rndCard, true,true,true);
            yield return new WaitForSeconds(0.7f);
            // The card joins the list after 0.7 seconds, before it can report its score (0.8
            // seconds for a plain move, longer for an intro), so GetScore includes it.
            myCards.Add(currentCard);
        }
        else
        {
            GameObject currentCard = Instantiate(cardPrefab,ComputerCardGroup);
            // Dealer cards are face up and report through CalcScore(false), which returns to
            // CheckScores and so repeats the draw until the total reaches 17 or more.
            currentCard.GetComponent<PlayingCard>().SetInformation(new Vector3(70 + computerCards.Count * 80, 0, 0), rndCard, false);
            yield return new WaitForSeconds(0.7f);
            computerCards.Add(currentCard);
        }
    }

    /// <summary>
    /// Called by each card once it lands or is turned. For the player, a total of 21 or more passes
    /// to the dealer by turning the hole card, unless Double will do that. Below 21 with three or
    /// more cards, control goes back to the player; with two cards, StartGame opens the turn
    /// instead.
    /// </summary>
    public void CalcScore(bool isMe)
    {
        if (isMe)
        {
            myScore = GetScore(myCards);
            RefreshScores();
            if (myScore >= 21)
            {
                if(!doubleBet)
                {
                    computerCards[1].GetComponent<PlayingCard>().OpenCard();
                }
            }
            else if(myCards.Count>2 && !doubleBet)
            {
                statu = Statu.Ready;
            }
        }
        else
        {
            computerScore = GetScore(computerCards);
            RefreshScores();
            Debug.Log("CheckScore"+computerScore);
            CheckScores();
        }
    }

    public int GetScore(List<GameObject> cards)     // 1이 있으면 2가지 score 중에서, 21을 넘지 않으면서, 21에서 멀리 달아나지 않는 조합을 선택
    {
        // Builds every total the aces allow: each ace keeps 1 in place and appends the same total
        // plus 11. An ace then a 5 gives [1, 11], then [6, 16]; ace, ace and a 10 give [1, 11],
        // then [2, 12, 12, 22], then [12, 22, 22, 32].
        int score = 0;
        List<int> scores = new List<int>();
        scores.Add(0);
        foreach (var card in cards)
        {
            int s = 0;
            // count is fixed when the loop starts, so totals appended for this card are not
            // extended by the same card again.
            for (int i = 0, count = scores.Count; i < count; i++)
            {
                s = scores[i];
                int v = card.GetComponent<PlayingCard>().getCard().score;
                if (v == 1)
                {
                    scores.Add(s + 11);
                }
                scores[i] = s + v;
            }
        }

        // Picks the total at or under 21 that is nearest to 21, so [6, 16] yields 16; if every
        // total is over, the smallest overshoot wins, so [22, 32] yields 22. On a tie, the first
        // total found is kept.
        int overBustId = -1;
        int finalId = -1;
        int finalScore = 21;
        int overBustScore = 21;
        for (int i = 0; i < scores.Count; i++)
        {
            int s = scores[i];
            int distance = 0;
            if (s > 21)
            {
                distance = s - 21;
                if (distance < overBustScore)
                {
                    overBustScore = distance;
                    overBustId = i;
                }
            }
            else
            {
                distance = 21 - s;
                if (distance < finalScore)
                {
                    finalScore = distance;
                    finalId = i;
                }
            }
        }

        if (finalId != -1)
        {
            score = scores[finalId];
        }
        else
        {
            score = scores[overBustId];
        }
        return score;
    }

    public void CheckScores()
    {
        // Ignores calls until both hands hold two cards, which covers the computer's first card
        // landing during the deal.
        if (myCards.Count < 2 || computerCards.Count < 2)
            return;

        // A two-card 21 is settled first and pays as a blackjack, unless the computer also holds a
        // two-card 21.
        if (myCards.Count == 2 && myScore == 21)
        {
            if (computerCards.Count == 2 && computerScore == 21)
            {
                Push();
            }
            else
            {
                Blackjack();
            }
            return;
        }

        // A player bust loses before the dealer draws. The dealer then draws below 17 and stands
        // on 17 or more: a 16 draws again, while 17 against the player's 18 is a win.
        if (myScore > 21)
        {
            Lose();
        }
        else if (computerScore < 17)
        {
            StartCoroutine(GetNewCard(1));
        }
        else if (computerScore > 21)
        {
            Win();
        }
        else if (myScore > computerScore)
        {
            Win();
        }
        else if(myScore == computerScore)
        {
            Push();
        }
        else
        {
            Lose();
        }
    }

    void Win()
    {
        statu = Statu.Win;
        if (isBet50Plus)
        {
            ShowGameResult(gameResultStrings[1]);
        }
        else
        {
            ShowGameResult("Win");
        }

        // The stake was never deducted, so a win adds it once: a 40 bet turns 500 into 540.
        PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money")+ bet);
        PlayerPrefs.Save();
        StartCoroutine(RestartGame());
    }

    void Lose()
    {
        statu = Statu.Lose;
        if (isBet50Plus)
        {
            ShowGameResult(gameResultStrings[2]);
        }
        else
        {
            ShowGameResult("Lose");
        }
        // Subtracts the stake, which is already doubled if Double ran.
        PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") - bet);
        PlayerPrefs.Save();
        StartCoroutine(RestartGameAfterAudio());
    }

    void Push()
    {
        // A push leaves the balance unchanged.
        statu = Statu.Push;
        ShowGameResult(gameResultStrings[3]);
        StartCoroutine(RestartGame());
    }

    void Blackjack()
    {
        statu = Statu.Win;
        ShowGameResult(gameResultStrings[0]);
        // Adds twice the stake: a 40 bet turns 500 into 580.
        PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money")+ bet*2);
        PlayerPrefs.Save();
        StartCoroutine(RestartGame());
    }

    void ShowGameResult(string str)
    {
        // Shows the first child image of checkScore and puts the text into its second child.
        checkScore.transform.GetChild(0).GetComponent<Image>().enabled = true;
        checkScore.transform.GetChild(1).GetComponent<Text>().enabled = true;
        checkScore.transform.GetChild(1).GetComponent<Text>().text = str;
    }

    /// <summary>
    /// Editor context-menu action that wipes every saved value, so the next Menu start grants the
    /// starting 1000 again.
    /// </summary>
    [ContextMenu("ClearPlayerPrefs")]
    void ClearPlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
    }

}
