using UnityEngine;

/// <summary>
/// Bobs an unlock button up and down around where it started.
/// </summary>
public class MoveBanner : MonoBehaviour
{
    public float m_Amplitude = 0.1f;
    public float m_Speed = 3f;

    private Vector3 m_StartPosition;

    void Awake()
    {
        // Awake, not Start: AdsController calls Update right after switching the object on.
        m_StartPosition = transform.localPosition;
    }

    public void Update()
    {
        transform.localPosition = m_StartPosition + new Vector3(0, Mathf.Sin(Time.time * m_Speed) * m_Amplitude, 0);
    }
}
