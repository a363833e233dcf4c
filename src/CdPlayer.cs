/*
 * Turns a Box into a CD player: a dropped disc is spun each frame, its Cd melody plays after one
 * second, and the hand swings to -12 degrees. Removing the disc stops audio and returns the hand
 * to 10 degrees. Starting to drop a disc while one is loaded removes the loaded one from cdBox's
 * list and destroys it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CdPlayer : MonoBehaviour
{
    Box box;
    public Dragable StartCd;
    Dragable cd;
    public BoxWithItems cdBox;
    public Transform hand;
    public AudioSource audioS;
	// Use this for initialization
	void Start () {
        box = GetComponent<Box>();
        box.destinationRotation = new Vector3(60, 0, 0);

        box.OnItemDroped += Box_OnItemDroped;
        box.OnItemRemoved += Box_OnItemRemoved;
        box.OnItemStartDroping += Box_OnItemStartDroping;
        if (StartCd)
        {
            Invoke("StartCD", 0.5f);
        }
	}

    private void StartCD()
    {
        box.Add(StartCd, Vector3.zero);
        StartCd.holder = box;
    }

    private void Box_OnItemStartDroping(Dragable item)
    {
        if (cd != null)
        {
            print(cdBox + " " + cd);
            cdBox.list.Remove(cd.gameObject);
            cd.Destroy(0.1f);
        }
    }

    private void Box_OnItemRemoved(Dragable item)
    {
        cd = null;
        iTween.RotateTo(hand.gameObject, new Vector3(0, 0, 10), 1);
        audioS.Stop();
    }

    private void Box_OnItemDroped(Dragable item)
    {
        cd = item;

        iTween.ScaleTo(item.gameObject, new Vector3(1, 1, 1), 0.5f);
        iTween.RotateTo(hand.gameObject, iTween.Hash("rotation", new Vector3(0, 0, -12), "time", 1, "delay",0.5f));

        // The dropped item must carry a Cd component, or this line throws.
        audioS.clip = cd.GetComponent<Cd>().melody;
        audioS.PlayDelayed(1);
    }

    // Update is called once per frame
    void Update () {
        if (cd != null)
        {
            // Spins at 40 degrees per second around z, so about 0.67 degrees per frame at 60 fps.
            cd.transform.Rotate(new Vector3(0, 0, 40) * Time.deltaTime);
        }
	}
}
