using System.Collections.Generic;
using UnityEngine;

//! depth order of the free-standing items: the lower an item stands, the nearer the camera
public class SortUtil
{
    public List<Dragable> list = new List<Dragable>();

    //! z from the y its bottom line stands at: about -1.25..-0.95 over the house, in front of
    //! the floors (z >= 0) and behind carried items (z -5)
    public void setChild(Dragable item, Vector3 pos)
    {
        if (!list.Contains(item))
        {
            list.Add(item);
        }
        Vector3 p = item.transform.position;
        p.z = -1f + (pos.y + item.bottom) * 0.01f;
        item.transform.position = p;
    }

    public void removeFromList(Dragable item)
    {
        list.Remove(item);
    }
}
