/*
 * Acts as a paint swatch on an easel. Pressing it makes the parent Easel select it, tints the
 * brush particles with its color and starts drawing with the same touch; releases are passed to
 * the easel. Select lifts the swatch 0.15 units above its start position and Unselect returns it
 * there.
 */
using UnityEngine;

public class ColorSelector : MonoBehaviour, IClickable {
    public Easel easel;
    public Color color;
    Vector3 defPosition;
    public AudioClip clip;

    public void Press(TouchInfo ti)
    {
        easel.onColorCnage(this);
        easel.particle.startColor = color;
        easel.StartDraw(ti);
        Moving.PlaySound(easel.selectAudio, 1f);
    }

    public void Release(TouchInfo ti)
    {
        easel.Release(ti);
    }

    public void ReleaseOutside(TouchInfo ti)
    {
        easel.Release(ti);
    }


    public void Select()
    {
        iTween.MoveTo(gameObject,new Vector3(defPosition.x,defPosition.y+0.15f,defPosition.z),0.5f);
    }

    public void Unselect()
    {
        iTween.MoveTo(gameObject,defPosition ,0.5f);
    }

    // Use this for initialization
    void Awake () {
        easel = GetComponentInParent<Easel>();
        // Stored before any tween moves the swatch, so Select and Unselect measure from the
        // original spot.
        defPosition = transform.position;
    }

    // Update is called once per frame
    void Update () {

    }
}
