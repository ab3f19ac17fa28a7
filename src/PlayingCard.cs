/*
 * Animates one dealt card to its place on the table, then reports to the Game component on the
 * main camera so the hand is rescored. SetInformation must be called first; it chooses between a
 * plain move and an intro that shows the card's two images side by side with its audio before the
 * card flies to place. Computer cards dealt face down report nothing on landing; OpenCard flips
 * them later and reports then.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PlayingCard : MonoBehaviour {

    public GameObject cardIntroPrefab;
    Vector2 targetPos;
    bool isMine;
    bool isOpen;

    AudioClip cardSound;
    Card card;

    void OnEnable()     // 활성화될 때 호출됨
    {
 
    }
	
    void Start()        // 오브젝트가 생성되면 호출됨
    {
        
    }

    public Card getCard()
    {
        return card;
    }

    /// <summary>
    /// isMine means the player's hand. With isIntro set, the card arrives through the intro animation
    /// instead of moving straight to its place.
    /// </summary>
    public void SetInformation(Vector3 pos, Card card, bool isMine, bool isOpen=true, bool isIntro=false)
    {
        targetPos = pos;
        this.card = card;
        this.isMine = isMine;
        this.isOpen = isOpen;
        // Names the object after the card's image, so the hierarchy shows which card it is.
        name = card.chinese_image.name;
        if (!isIntro)
        {
            if(isOpen)
            {
                GetComponent<Image>().sprite = card.chinese_image;
            }
            else
            {
                GetComponent<Image>().sprite = Game.backSprite;
            }
            StartCoroutine(Move());
        }
        else
        {
            StartCoroutine(MoveIntro());
        }
    }

    /// <summary>
    /// Player cards always report; computer cards report only when dealt face up, so a face-down
    /// card adds nothing to the dealer's total until it is turned.
    /// </summary>
    void CalcScore()
    {
        if (isMine)
        {
            Camera.main.GetComponent<Game>().CalcScore(true);
        }
        else
        {
            if (isOpen)
            {
                Camera.main.GetComponent<Game>().CalcScore(false);
            }
        }
    }

    IEnumerator Move()
    {
        // Waits 0.8 seconds, longer than the 0.5-second tween, so the card is in place and already
        // in Game's hand list before it is scored.
        TweenPosition.Begin(gameObject, 0.5f, targetPos);
        yield return new WaitForSeconds(0.8f);

        CalcScore();
    }

    /// <summary>
    /// Repositions the card without scoring it; GetNewCard uses this to shift a hand's second card.
    /// </summary>
    public void Move(Vector3 toPos)
    {
        TweenPosition.Begin(gameObject, 0.25f, toPos);
    }

    IEnumerator MoveIntro()
    {
        GameObject introObject = Instantiate(cardIntroPrefab, GameObject.Find("Canvas").transform);
        introObject.transform.localScale = Vector3.one;

        GameObject engObj = introObject.transform.GetChild(0).gameObject;
        GameObject chnObj = introObject.transform.GetChild(1).gameObject;

        chnObj.GetComponent<Image>().sprite = card.chinese_image;
        engObj.GetComponent<Image>().sprite = card.english_image;

        TweenPosition.Begin(chnObj, 0.3f, new Vector2(-400, 0));
        TweenPosition.Begin(engObj, 0.3f, new Vector2(400, 0));

        // The pause grows with the clip: a 1-second clip keeps the images apart for 1.5 seconds,
        // and the whole intro then takes 2.6 seconds.
        yield return new WaitForSeconds(0.4f);
        GetComponent<AudioSource>().PlayOneShot(card.audioClip);
        yield return new WaitForSeconds(card.audioClip.length + 0.5f);

        TweenPosition.Begin(chnObj, 0.2f, Vector3.zero);
        TweenPosition.Begin(engObj, 0.2f, Vector3.zero);
        yield return new WaitForSeconds(0.4f);

        TweenAlpha.Begin(introObject, 0.3f, 1);
        TweenScale.Begin(chnObj, 0.3f, Vector3.one);
        TweenScale.Begin(engObj, 0.3f, Vector3.one);

        TweenPosition.Begin(chnObj, 0.3f, targetPos);
        TweenPosition.Begin(engObj, 0.3f, targetPos);
        yield return new WaitForSeconds(0.3f);

        // Puts the face image on the real card and snaps it into place before scoring; the intro
        // copy is destroyed a tenth of a second later.
        gameObject.GetComponent<Image>().sprite = card.chinese_image;
        TweenPosition.Begin(gameObject, 0, targetPos);
        CalcScore();
        Destroy(introObject, 0.1f);
    }

    IEnumerator ChangeSprite()
    {
        // Flips the card by squeezing its width to zero, swapping in the face image and widening
        // it back, then reports through CalcScore(false) after 0.5 seconds.
        TweenScale.Begin(gameObject, 0.25f, new Vector3(0, 1, 1));
        yield return new WaitForSeconds(0.25f);
        gameObject.GetComponent<Image>().sprite = card.chinese_image;
        TweenScale.Begin(gameObject, 0.25f, new Vector3(1, 1, 1));
        yield return new WaitForSeconds(0.25f);
        Camera.main.GetComponent<Game>().CalcScore(false);
    }

    public void OpenCard()
    {
        StartCoroutine(ChangeSprite());
    }
}
