/*
 * Draws freehand strokes on a paper surface from a tracked touch. StartDraw, called from a press
 * on the easel or on a color swatch, records the touch, enables the brush particles and sound, and
 * increments the shared Moving drag count. FixedUpdate then looks the touch up by finger id,
 * places the particles, and lays sprite segments between sampled points while the point is inside
 * the easel's collider. Release and ReleaseOutside end drawing and decrement the drag count, so
 * each StartDraw needs one matching release.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class Easel : MonoBehaviour, IClickable {
    public ColorSelector[] colorsList;
    public ColorSelector currentColor;
    /// <summary>
    /// Upper bound on kept segments; once it is exceeded the oldest segment is destroyed, so only
    /// the newest part of the stroke remains.
    /// </summary>
    public int linesCount = 10;
    private TouchInfo currentTouch;
    internal Moving movingManager;
    bool drawupdate;
    public Transform line;
    public Transform paper;
    List<Transform> allLines;
    Vector3 lastPoint;
    Vector3 lastPosition;
    bool isLastPoint;
    public AudioSource audioS;
    public ParticleSystem particle;
    public AudioClip selectAudio;

    // Use this for initialization
    void Start () {
        // colorsList must be non-empty, because its first swatch is selected at start.
        currentColor = colorsList[0];
        onColorCnage(currentColor);
        movingManager = gameObject.GetComponentInParent<Moving>();
        allLines = new List<Transform>();
        var emision = particle.emission;
        emision.enabled = false;
        particle.startColor = currentColor.color;
    }
    float _soundVolume;
    public float SoundVolume = 1.0f;
    void FixedUpdate()
    {
        if (drawupdate)
        {

            // The stored TouchInfo is used only for its finger id; a null result skips the step.
            TouchInfo ti = movingManager.GetTouchInfoById(currentTouch.fingerId);
            if (ti != null) {
                var pos = ti.position;
                bool onEasel = GetComponent<Collider2D>().OverlapPoint(new Vector2(pos.x, pos.y));
                particle.transform.position = new Vector3(pos.x,pos.y, -0.5f);
             if (onEasel) {
                 if (isLastPoint) {
                    Vector3 dif = pos - lastPoint;
                    var speed = (pos - lastPosition)/Time.deltaTime;
                    // Eases the volume halfway toward the pointer speed divided by 10, capped at
                    // 1, then scales it by SoundVolume. Example: at speed 5 from volume 0, 0 +
                    // (0.5 - 0) * 0.5 = 0.25.
                    _soundVolume = (_soundVolume + (Mathf.Min(speed.magnitude /10f, 1) - _soundVolume) * 0.5f) * SoundVolume;
                    audioS.volume = _soundVolume;
                    lastPosition = pos;
                    // A segment is placed only after the pointer is more than 0.1 units from the
                    // previous point, which sets the stroke's sampling spacing.
                    if (dif.magnitude > 0.1f) {
                      var newLine = Instantiate(line, lastPoint + dif / 2, Quaternion.identity);
                      newLine.GetComponent<SpriteRenderer>().color = currentColor.color;
                      newLine.parent = paper.transform;
                      // Stretches the segment along x to fill the gap: a 0.3-unit gap gives scale
                      // 0.3 / 0.2 = 1.5, centered at the gap's midpoint.
                      newLine.localScale = new Vector3(dif.magnitude / 0.2f, 1, 1);
                      newLine.rotation = Quaternion.Euler(0, 0, ((float)Math.Atan2(dif.y,dif.x) / 3.14f) *180);
                      // Zeroes local z so that, after parenting, segments lie in the paper's
                      // plane.
                      newLine.localPosition = new Vector3(newLine.localPosition.x, newLine.localPosition.y, 0);
                      allLines.Add(newLine);
                      lastPoint = pos;

                    }
                 }
                 else {
                     // Entering the easel from outside only seeds the start point, so no segment
                     // bridges the jump.
                     lastPoint = pos;
                     isLastPoint = true;
                 }
                  if (allLines.Count > linesCount)  
                  {
                      var first = allLines[0];
                        
                      allLines.RemoveAt(0);
                        
                      Destroy(first.gameObject);
                  }

                        
             }
            }
        }
    }

  
    public void onColorCnage(ColorSelector newColor)
    {
        currentColor.Unselect();
        newColor.Select();
        currentColor = newColor;
    }

    public void Press(TouchInfo ti)
    {
        StartDraw(ti);
    }

    public void StartDraw(TouchInfo ti)
    {
        var pos = ti.position;
        bool onEasel = GetComponent<Collider2D>().OverlapPoint(new Vector2(pos.x, pos.y));
        if (onEasel) {
            isLastPoint = true;
            lastPoint = ti.position;
        }
        else {
            isLastPoint = false;
        }
        var emision = particle.emission;
        emision.enabled = true;
        currentTouch = ti;
        drawupdate = true;
        // Raising the drag count and clearing moving signal the shared Moving manager that a drag
        // is active; a release must lower the count again.
        movingManager.dragCount++;
        movingManager.moving = false;
        audioS.Play();
        audioS.volume = 0;
        lastPosition = ti.position;
    }

    public void ReleaseOutside(TouchInfo ti)
    {
        drawupdate = false;
        movingManager.dragCount--;
        audioS.Stop();
        var emision = particle.emission;
        emision.enabled = false;
    }

    public void Release(TouchInfo ti)
    {
        print("Release");
        drawupdate = false;
        movingManager.dragCount--;
        audioS.Stop();
        var emision = particle.emission;
        emision.enabled = false;
    }
}
