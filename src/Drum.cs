/*
 * Plays a drum hit when pressed, but only while its Box holds no items. The hit scales and moves
 * the drum toward target values over 0.3 seconds. A second pair of tweens, delayed by 0.3 seconds,
 * then brings it back to unit scale and the start position.
 */
using UnityEngine;

public class Drum : MonoBehaviour, IClickable {

    public Box box;
    public AudioClip clip;
    public Vector3 toScale;
    public Vector3 toMove;
    private Vector3 pos;
    public void Press(TouchInfo ti)
    {
        if (box.list.Count == 0) {
            // Resetting to unit scale makes each hit start from rest size, even if an earlier hit
            // is still animating.
            transform.localScale = new Vector3(1, 1, 1);
            Moving.PlaySound(clip, 1f);
            iTween.ScaleTo(gameObject, iTween.Hash("scale", toScale, "time", 0.3f, "ease", iTween.EaseType.easeInOutCirc));
            iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1, 1, 1), "time", 0.3f, "delay", 0.3f, "ease", iTween.EaseType.easeInOutCirc));
            iTween.MoveTo(gameObject, iTween.Hash("position", pos + toMove, "time", 0.3f, "ease", iTween.EaseType.easeInOutCirc));
            iTween.MoveTo(gameObject, iTween.Hash("position", pos   , "time", 0.3f, "delay", 0.3f, "ease", iTween.EaseType.easeInOutCirc));
        }
    }

    public void Release(TouchInfo ti)
    {
    }

    public void ReleaseOutside(TouchInfo ti)
    {
    }

    void Start()
    {
        pos = transform.position;    
    }

    void Update()
    {
    }
}
