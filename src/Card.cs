using UnityEngine;

/// <summary>
/// One card of a set in Resources/Card; an ace scores 1, and J, Q and K score 10.
/// </summary>
public class Card : ScriptableObject
{
    public Sprite chinese_image;
    public Sprite english_image;
    public AudioClip audioClip;
    public int score;
    public string ENG_WIN_Sentence1;
    public string ENG_LOSE_Sentence;
}
