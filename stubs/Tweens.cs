// Stand-in for the tween scripts TweenPosition, TweenScale and TweenAlpha: Begin moves, scales or fades the
// object to the target over the duration, frame by frame; a duration of 0 sets it at once.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Tween : MonoBehaviour
{
    int run;

    // Applies k from 0 to 1 over the duration, a step a frame; a newer Begin on the object stops it.
    protected static void Play<T>(GameObject go, float duration, Action<float> apply) where T : Tween, new()
    {
        T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
        tween.StartCoroutine(tween.Run(++tween.run, duration, apply));
    }

    IEnumerator Run(int id, float duration, Action<float> apply)
    {
        for (float t = Time.deltaTime; id == run; t += Time.deltaTime)
        {
            apply(t >= duration ? 1 : t / duration);
            if (t >= duration)
            {
                yield break;
            }
            yield return null;
        }
    }
}

public class TweenPosition : Tween
{
    public static void Begin(GameObject go, float duration, Vector3 pos)
    {
        Vector3 from = go.transform.localPosition;
        Play<TweenPosition>(go, duration, k => go.transform.localPosition = Vector3.Lerp(from, pos, k));
    }
}

public class TweenScale : Tween
{
    public static void Begin(GameObject go, float duration, Vector3 scale)
    {
        Vector3 from = go.transform.localScale;
        Play<TweenScale>(go, duration, k => go.transform.localScale = Vector3.Lerp(from, scale, k));
    }
}

public class TweenAlpha : Tween
{
    public static void Begin(GameObject go, float duration, float alpha)
    {
        Image image = go.GetComponent<Image>();
        if (image == null)
        {
            return;
        }
        Color from = image.color;
        Play<TweenAlpha>(go, duration, k => image.color = new Color(from.r, from.g, from.b, from.a + (alpha - from.a) * k));
    }
}
