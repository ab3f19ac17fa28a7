using UnityEngine;

/// <summary>
/// The chip pictures, its children: shown while betting, hidden for a bet of 50 or more, whose card's
/// sound it then plays.
/// </summary>
public class Chips : MonoBehaviour
{
    Card card;

    public void ShowChips()
    {
        SetChipsActive(true);
    }

    public void HideChips(Card card)
    {
        this.card = card;
        SetChipsActive(false);
    }

    void SetChipsActive(bool isOn)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(isOn);
        }
    }

    public void PlayAudio()
    {
        GetComponent<AudioSource>().PlayOneShot(card.audioClip);
    }
}
