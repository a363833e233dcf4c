using UnityEngine;

/// <summary>
/// Tweens the RectTransform's anchoredPosition from 'from' to 'to'.
/// </summary>
public class TweenAnchorPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Apply(float factor)
    {
        GetComponent<RectTransform>().anchoredPosition = Vector3.Lerp(from, to, factor);
    }
}
