/*
 * Plays the guitar when it is dropped on a hand. Dropping it on an object named HandLeft or
 * HandRight rotates it to 70 or -70 degrees and turns the sound volume and particles on. Picking
 * it up mutes the source and stops the particles.
 */
using UnityEngine;

public class Guitar : MonoBehaviour {

    Dragable drg;
    public AudioSource sourse;
    public ParticleSystem particles;
    // Use this for initialization
    void Start () {
        drg = GetComponent<Dragable>();
        drg.OnThisDroped += Drg_OnThisDroped;
        drg.OnThisPickedUp += Drg_OnThisPickedUp;
        var part = particles.emission;
        part.enabled = false;
    }

    void Drg_OnThisPickedUp()
    {
        // Muting by volume, rather than stopping the source, leaves its playback running.
        sourse.volume = 0;
        var part = particles.emission;
        part.enabled = false;
    }

    void Drg_OnThisDroped()
    {
        if (drg.destinationObject != null) {
            if (drg.destinationObject.name == "HandLeft") {
                iTween.RotateTo(gameObject,new Vector3(0, 0, 70), 0.5f);
                sourse.volume = 1;
                var part = particles.emission;
                part.enabled = true;
            }
            if (drg.destinationObject.name == "HandRight") {
                iTween.RotateTo(gameObject, new Vector3(0, 0, -70), 0.5f);
                sourse.volume = 1;
                var part = particles.emission;
                part.enabled = true;

            }
        }
    }

    // Update is called once per frame
    void Update () {

    }
}
