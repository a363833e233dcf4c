/*
 * Runs steam particles and sound while the attached Box holds any item. A drop turns both on, and
 * a removal turns them off only when the box is left empty. At start, an item already in the box
 * gets this box set as its holder and the effects begin.
 */
using UnityEngine;

public class Grilis : MonoBehaviour {
    Box box;

    public ParticleSystem steamParticle;
    Box itemBox;
    AudioSource sourse;
    void Start () {
        sourse = GetComponentInChildren<AudioSource>();
        box = GetComponent<Box>();
	    box.OnItemDroped += box_OnItemDroped;
        box.OnItemRemoved += box_OnItemRemoved;
        steamParticle = GetComponentInChildren<ParticleSystem>();
        if (box.list.Count > 0) {
        	box.list[0].GetComponent<Dragable>().holder = box;
        	var part = steamParticle.emission;
            part.enabled = true;
            sourse.Play();
        }
	}

    void box_OnItemRemoved(Dragable item)
    {
        if (box.list.Count == 0) {
            var part = steamParticle.emission;
            part.enabled = false;
            sourse.Stop();
        }
    }

    void box_OnItemDroped(Dragable item)
    {
        var part = steamParticle.emission;
        part.enabled = true;
        sourse.Play();
    }
}
