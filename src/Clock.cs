/*
 * Runs an animation and a sound while the Dragable on the same object is held, and stops them and
 * resets the sprite two seconds after it is dropped.
 */
using UnityEngine;

public class Clock : MonoBehaviour {
    Dragable drg;
    Animation animationC;

    public Transform clokcSprite;

    public  AudioSource audioS;

    // Use this for initialization
    void Start () {
        drg = GetComponent<Dragable>();
        animationC = GetComponent<Animation>();

        drg.OnThisPickedUp += Drg_OnThisPickedUp;
        drg.OnThisDroped += Drg_OnThisDroped;
    }

    private void Drg_OnThisDroped() {
        Invoke("StopClock", 2);
    }

    public void StopClock() {
        animationC.Stop();
        clokcSprite.transform.localPosition = Vector3.zero;
        clokcSprite.rotation = Quaternion.identity;
        audioS.Stop();
    }

    private void Drg_OnThisPickedUp() {
        // Cancels a reset still pending from an earlier drop, so that it cannot cut off this new
        // pickup.
        CancelInvoke("StopClock");
        animationC.Play();
        audioS.Play();
    }

    // Update is called once per frame
    void Update () {
		
	}
}
