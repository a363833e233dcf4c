/*
 * Start records each element's anchored position as its shown place. ShowElements then tweens
 * every element from where it is now to that place, or to that place plus m_Offset, reusing or
 * adding a TweenAnchorPosition per element.
 */
using UnityEngine;

/// <summary>
/// Slides HUD elements out of the way (by m_Offset) and back to where they started.
/// </summary>
public class SlideUIElements : MonoBehaviour
{
    public RectTransform[] m_Elements;
    public Vector2 m_Offset = new Vector2(0, -300);
    public float m_Duration = 0.5f;

    private Vector2[] m_ShownPositions;

    void Start()
    {
        // ShowElements depends on this array, so it must not run before Start.
        m_ShownPositions = new Vector2[m_Elements.Length];
        for(int i = 0;i < m_Elements.Length;i++)
        {
            m_ShownPositions[i] = m_Elements[i].anchoredPosition;
        }
    }

    public void ShowElements(bool value)
    {
        for(int i = 0;i < m_Elements.Length;i++)
        {
            TweenAnchorPosition tween = m_Elements[i].GetComponent<TweenAnchorPosition>();
            if(tween == null)
            {
                tween = m_Elements[i].gameObject.AddComponent<TweenAnchorPosition>();
            }
            tween.duration = m_Duration;
            tween.method = UITweener.Method.EaseInOut;
            // Starting from the current position lets a call mid-slide turn back without a jump.
            tween.from = m_Elements[i].anchoredPosition;
            // With the default offset, an element shown at (0, 50) hides at (0, -250).
            tween.to = value ? m_ShownPositions[i] : m_ShownPositions[i] + m_Offset;
            // Reset applies the factor-0 value at once because the tween will play forward.
            tween.Reset();
            tween.Play(true);
        }
    }
}
