using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tweens a UI graphic's (Text, Image) colour from 'from' to 'to'.
/// </summary>
public class TweenTextColor : UITweener
{
    public Color from;
    public Color to;

    protected override void Apply(float factor)
    {
        GetComponent<Graphic>().color = Color.Lerp(from, to, factor);
    }

    /// <summary>
    /// Tweens from the graphic's current colour to 'to'.
    /// </summary>
    public static TweenTextColor Begin(GameObject go, float duration, Color to)
    {
        TweenTextColor tween = go.GetComponent<TweenTextColor>();
        if(tween == null)
        {
            tween = go.AddComponent<TweenTextColor>();
        }
        tween.duration = duration;
        tween.from = go.GetComponent<Graphic>().color;
        tween.to = to;
        tween.Reset();
        tween.Play(true);
        return tween;
    }
}
