using System.Collections.Generic;
using UnityEngine;

//! the items that belong to something (the CD player's discs)
public class BoxWithItems : MonoBehaviour
{
    public List<GameObject> list = new List<GameObject>();

    void Start()
    {
        // Each item knows where to come back when it is destroyed.
        foreach (GameObject item in list)
        {
            item.GetComponent<Dragable>().creatorBox = this;
        }
    }

    //! an item of its own is destroyed
    public void Return(Dragable item)
    {
        list.Remove(item.gameObject);
    }
}
