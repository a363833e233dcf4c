/*
 * Restocks the fridge's boxes once all of them are empty. One second after start, Setup clones
 * every item in each door box 100 units to the left, parents each clone beside its original and
 * records the item's holding Box at the same index. When the doors open and every box is empty,
 * Restart plays a sound and bursts particles for a second. It then clones each stored copy 100
 * units back to the right into its recorded box, and reorganises and activates all boxes.
 */
using UnityEngine;

public class Fridge : MonoBehaviour
{

    public BoxDoors boxdoors;
    public GameObject[] list;
    public Box[] parentBox;

    public ParticleSystem particles;
    public AudioClip startClip;
    // Use this for initialization
    void Start()
    {
        // Capacity for stored copies: Setup fills one slot per item, and Restart skips empty
        // slots.
        list = new GameObject[30];
        parentBox = new Box[30];
        boxdoors = GetComponent<BoxDoors>();

        // Setup runs one second after start, so it snapshots the boxes' contents as they are at
        // that moment.
        Invoke("Setup", 1f);
        boxdoors.OnDoorsOpen += Boxdoors_OnDoorsOpen;
    }

    void Setup() {
        int counter = 0;
        foreach (Box box in boxdoors.allboxes) {
            foreach (Transform child in box.list)
            {
                list[counter] = Instantiate(child.gameObject,child.position - new Vector3(100, 0, 0), child.rotation);
                list[counter].transform.parent = child.parent;
                // The cast requires each item's holder to be a Box.
                parentBox[counter] = (Box)child.GetComponent<Dragable>().holder;
                counter++;
            }
        }
    }

    void Boxdoors_OnDoorsOpen()
    {
        int allcounter = 0;   
        foreach (Box box in boxdoors.allboxes)
        {
           allcounter += box.list.Count;
        }
        if (allcounter == 0) {
            Restart();
        }
    }


    [AdvancedInspector.Inspect]
    public void Restart() {

        var emision = particles.emission;
        emision.enabled = true;

        Moving.PlaySound(startClip, 1);

        Invoke("StopParticles", 1f);
        for (int i = 0; i < list.Length; i++)
        {
            if (list[i])
            {
                var obj = Instantiate(list[i], list[i].transform.position + new Vector3(100, 0, 0), list[i].transform.rotation);
                var dragable = obj.GetComponent<Dragable>();
                dragable.holder = parentBox[i];
                // The clone is added to the recorded box's list and parented to it before Organise
                // runs below.
                parentBox[i].list.Add(dragable.transform);
                dragable.transform.parent = parentBox[i].transform;
            }
        }
        
        foreach (Box box in boxdoors.allboxes)
        {
            box.Organise();
            box.SetActive(true);
        }
        
    }

    void StopParticles()
    {
        var emision = particles.emission;
        emision.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
