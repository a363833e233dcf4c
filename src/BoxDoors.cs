using UnityEngine;

//! doors over boxes (the fridge's), tapped open and shut; the boxes take items only while open
public class BoxDoors : MonoBehaviour, IClickable
{
    public delegate void DoorsAction();
    public event DoorsAction OnDoorsOpen;

    public Box[] allboxes;
    public bool open;
    public Collider2D closeCollider;        //! over the closed doors, in front of the boxes' items
    public Collider2D openCollider;         //! on the open doors, beside the boxes
    public GameObject closedDoors;          //! shown while closed
    public GameObject openDoors;            //! shown while open

    void Start()
    {
        // Brings colliders, door sprites and boxes in line with the starting open value.
        Show();
    }

    public void Press(TouchInfo ti)
    {
        open = !open;
        Show();
        // Fires only on opening, never on closing.
        if (open && OnDoorsOpen != null)
        {
            OnDoorsOpen();
        }
    }

    public void Release(TouchInfo ti)
    {
    }

    public void ReleaseOutside(TouchInfo ti)
    {
    }

    void Show()
    {
        // Exactly one collider is on, so the next tap lands on whichever doors are shown.
        closeCollider.enabled = !open;
        openCollider.enabled = open;
        closedDoors.SetActive(!open);
        openDoors.SetActive(open);
        foreach (Box box in allboxes)
        {
            box.SetActive(open);
        }
    }
}
