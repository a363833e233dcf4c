/*
 * Lights the fire sprite when an item is dropped into this object's Box, and puts it out when the
 * item is removed. A dropped TeaPot runs its own steam. Any other item with a Box gets its drop
 * and remove events hooked up. Its contents then switch the shared steam particles and looping
 * audio on and off. Removing the outer item undoes all of this and unhooks the inner box.
 */
using UnityEngine;

public class Kaitlente : MonoBehaviour {
    Box box;
   public SpriteRenderer fire;
    public ParticleSystem steamParticle;
    Box itemBox;
    AudioSource sourse;
    TeaPot tp = null;
    // Use this for initialization
    void Start () {
        sourse = GetComponentInChildren<AudioSource>();
        box = GetComponent<Box>();
        box.OnItemDroped += Box_OnItemDroped;
        box.OnItemRemoved += Box_OnItemRemoved;
        fire.enabled = false;
        // Overwrites any value set in the Inspector with the first ParticleSystem found on this
        // object or its children.
        steamParticle = GetComponentInChildren<ParticleSystem>();
        if (box.list.Count>0)
        {
            // An item already in the box at start is handled as if just dropped, half a second
            // later.
            Invoke("StartAnimation", 0.5f);
        }

    }

    void StartAnimation()
    {
        Box_OnItemDroped(box.list[0].GetComponent<Dragable>());

    }
    private void Box_OnItemRemoved(Dragable item)
    {
        fire.enabled = false;
        var emission = steamParticle.emission;
        emission.enabled = false;
        // Unhooks the inner box so its later drops and removals stop driving this object's steam
        // and sound.
        if (itemBox!=null)
        {
            itemBox.OnItemDroped -= ItemBox_OnItemDroped;
            itemBox.OnItemRemoved -= ItemBox_OnItemRemoved;
        }
        itemBox = null;
        sourse.Stop();
        if (tp)
        {
            tp.StopSteam();
        }
        tp = null;
    }

    private void Box_OnItemDroped(Dragable item)
    {
        fire.enabled = true;
        itemBox = item.gameObject.GetComponent<Box>();
        // A TeaPot takes priority over an inner Box, and an item with neither only lights the
        // fire.
        tp = item.gameObject.GetComponent<TeaPot>();
        if (tp)
        {
            tp.StartSteam();
        }else if (itemBox != null)
        {
            itemBox.OnItemDroped += ItemBox_OnItemDroped;
            itemBox.OnItemRemoved += ItemBox_OnItemRemoved;
            // Steam starts at once only if the inner box already holds something. Otherwise
            // ItemBox_OnItemDroped starts it later.
            if (itemBox.list.Count>0)
            {
                var emission = steamParticle.emission;
                emission.enabled = true;
                sourse.Play();
            }
        }
    }

    private void ItemBox_OnItemRemoved(Dragable item)
    {
        print("itemBox_OnItemRemoved");
        if (itemBox!=null)
        {
            if (itemBox.list.Count == 0)
            {
                var emission = steamParticle.emission;
                emission.enabled = false;
                sourse.Stop();
            }
        }
    }

    private void ItemBox_OnItemDroped(Dragable item)
    {
        print("itemBox_OnItemDroped "+itemBox.list.Count);
        if (itemBox.list.Count>0)
        {
            var emission = steamParticle.emission;
            emission.enabled = true;
            sourse.Play();
        }
    }

    // Update is called once per frame
    void Update () {
		
	}
}
