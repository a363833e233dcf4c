/*
 * Toggles a drawer between open and closed offsets relative to this object. Press tweens the
 * drawer and plays a sound, switches the child Box's active state and swaps which of two colliders
 * is enabled. Open does the same toggle instantly from the inspector, without touching the box or
 * the sound.
 */
using AdvancedInspector;
using UnityEngine;

public class Drawer : MonoBehaviour, IClickable {
    public Vector3 openPosition;
    public Vector3 closePosition;
    public bool open;
    public GameObject drawer;
    public Collider2D closeColider;
    public Collider2D openColider;
    public Box box;
    AudioSource sourse;
    public AudioClip openAudio;
    public AudioClip closeAudio;

    void Start () {
        sourse = GetComponent<AudioSource>();
        box = GetComponentInChildren<Box>();
        setColliders();
    }


    void setColliders()
    {
        // Exactly one collider is enabled, matching the open flag, so touches hit the shape of the
        // drawer's current state.
        openColider.enabled = open;
        closeColider.enabled = !open;
    }

    // Update is called once per frame
    void Update () {
       
    }

    public void Press(TouchInfo ti)
    {
        print("clik");
        if (open) {
            iTween.MoveTo(drawer, iTween.Hash("position", transform.position + closePosition, "time",0.7f, "onupdate", "Move","onComplete","Move"));
            sourse.PlayOneShot(closeAudio);

        }
        else {
            iTween.MoveTo(drawer, iTween.Hash("position", transform.position + openPosition, "time", 1, "onupdate", "Move", "onComplete", "Move"));
            sourse.PlayOneShot(openAudio);
        }
        // Uses the state before the flip: opening a closed drawer activates the box, and closing
        // an open one deactivates it.
        box.SetActive(!open);
        open = !open;
        setColliders();
    }

    public void ReleaseOutside(TouchInfo ti)
    {
    }

    public void Release(TouchInfo ti)
    {
    }

    [Inspect]
    public void Open()
    {
        if (open) {
            drawer.transform.position = transform.position + closePosition;
        }
        else {
            drawer.transform.position = transform.position + openPosition;
        }
        open = !open;
        setColliders();
    }
}
