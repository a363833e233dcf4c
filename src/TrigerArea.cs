using UnityEngine;

//! an area that tells the items dragged over it (they get Trig(TrigerArea))
public class TrigerArea : MonoBehaviour
{
    public void Trig(Dragable item)
    {
        item.SendMessage("Trig", this, SendMessageOptions.DontRequireReceiver);
    }
}
