using UnityEngine;

/// <summary>
/// Base of the UI tweens: runs while enabled, over duration seconds, then disables itself and
/// calls onFinished.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut
    }

    public float duration = 1f;
    public Method method = Method.Linear;
    public System.Action onFinished;

    private float m_Factor;
    private bool m_Forward = true;

    /// <summary>
    /// Back to the start of the current direction ('from' when playing forward).
    /// </summary>
    public void Reset()
    {
        m_Factor = m_Forward ? 0f : 1f;
        Apply(Sample(m_Factor));
    }

    public void Play(bool forward)
    {
        m_Forward = forward;
        enabled = true;
    }

    void Update()
    {
        m_Factor = Mathf.Clamp01(m_Factor + (m_Forward ? 1f : -1f) * Time.deltaTime / duration);
        Apply(Sample(m_Factor));

        if(m_Forward ? m_Factor >= 1f : m_Factor <= 0f)
        {
            enabled = false;
            if(onFinished != null)
            {
                onFinished();
            }
        }
    }

    float Sample(float t)
    {
        switch(method)
        {
            case Method.EaseIn:
                return t * t;
            case Method.EaseOut:
                return 1f - (1f - t) * (1f - t);
            case Method.EaseInOut:
                return t * t * (3f - 2f * t);
            default:
                return t;
        }
    }

    /// <summary>
    /// Sets the tweened value at factor (0 is 'from', 1 is 'to').
    /// </summary>
    protected abstract void Apply(float factor);
}
