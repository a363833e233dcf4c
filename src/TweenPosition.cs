/*
 * Moves a transform in world space by the factor UITweener samples. Begin reuses or adds the
 * component, sets its fields and restarts it forward.
 */
using UnityEngine;

/// <summary>
/// Tweens the world position from 'from' to 'to'.
/// </summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Apply(float factor)
    {
        transform.position = Vector3.Lerp(from, to, factor);
    }

    /// <summary>
    /// Note the argument order: to comes before from. On a reused tween, the callback replaces any
    /// earlier onFinished.
    /// </summary>
    public static TweenPosition Begin(GameObject go, float duration, Vector3 to, Vector3 from, System.Action callback, Method method)
    {
        TweenPosition tween = go.GetComponent<TweenPosition>();
        if(tween == null)
        {
            tween = go.AddComponent<TweenPosition>();
        }
        tween.duration = duration;
        tween.from = from;
        tween.to = to;
        tween.onFinished = callback;
        tween.method = method;
        // Reset puts the object at 'from' straight away.
        tween.Reset();
        tween.Play(true);
        return tween;
    }
}
