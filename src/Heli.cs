/*
 * Flies a helicopter while it is carried and lands it after a drop. Picking it up spins the rotor
 * at 1400 degrees per second, shows a white overlay and starts the engine sound. Dropping it stops
 * tweens and lowers the body at DropSpeed until it falls below the drop target's y, which stops
 * the sound, the rotor and the overlay.
 */
using UnityEngine;

public class Heli : MonoBehaviour {
    Dragable drg;
    public bool animate = false;
    public float DropSpeed = 1f;
    public Transform wing;
    public bool droping;
    public GameObject white;
    public AudioSource engineAudio;

    void Start () {
        drg = GetComponent<Dragable>();
        drg.OnThisPickedUp+= Drg_OnThisPickedUp;
        drg.OnThisDroped += Drg_OnThisDroped;
        white.SetActive(false);
    }

    private void Drg_OnThisDroped()
    {
       droping = true;
       // Stopping tweens on this object leaves the vertical motion to the manual descent in
       // Update.
       iTween.Stop(gameObject);
    }

    private void Drg_OnThisPickedUp()
    {
        animate = true;
        droping = false;
        white.SetActive(true);
        if (!engineAudio.isPlaying) {
            engineAudio.Play();   
        }
    }

	// Update is called once per frame
	void Update () {
	    if (animate) {
	        wing.Rotate(0, 0, 1400*Time.deltaTime);
	    }
	    if (droping) {
	        transform.position -= new Vector3(0, DropSpeed * Time.deltaTime, 0);
	        if (drg.destinationPoint.y > transform.position.y) {
	            engineAudio.Stop();
                droping = false;
	            animate = false;
	            wing.rotation = new Quaternion();
	            white.SetActive(false);
            }
	    }
	}
}
