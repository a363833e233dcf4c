using UnityEngine;

//! a portal: an item dropped into it comes out at the exit
public class PortalManager : MonoBehaviour
{
    public Transform exit;

    public void sendObject(GameObject obj)
    {
        Dragable item = obj.GetComponent<Dragable>();
        item.portal = null;
        // NewPosition takes a position under the item's parent, the house at the origin.
        item.NewPosition(exit.position);
    }
}
