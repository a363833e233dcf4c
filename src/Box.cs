using System.Collections.Generic;
using UnityEngine;

//! \file
//! A place items are put into: a shelf, a pot, a slot of a machine.
//! The box's origin is the line its items stand on; they are parented to it, so a carried box
//! takes them along.

public class Box : MonoBehaviour, IHolder, IMoveable
{
    public delegate void BoxAction(Dragable item);
    public event BoxAction OnItemStartDroping;      //! an item starts going in
    public event BoxAction OnItemDroped;            //! an item has landed in its place
    public event BoxAction OnItemRemoved;           //! an item was taken out

    public List<Transform> list = new List<Transform>();     //! the items in it
    public Vector3 destinationRotation;             //! rotation given to items put in
    public Vector3 destinationScale = Vector3.one;  //! scale given to items put in
    public float width;                             //! items stand within width/2 of its x (0: all at its x)
    public string[] ids;                            //! ids of the items it takes (empty: any)
    public int capacity;                            //! most items it holds (0: no limit)
    public bool needOverlap;                        //! chosen by the item overlapping it, not by the ray below the item

    private List<Collider2D> colliders = new List<Collider2D>();

    void Awake()
    {
        // Its colliders are the Holder ones on it and its children, not those of nested boxes.
        foreach (Collider2D c in GetComponentsInChildren<Collider2D>())
        {
            ObjectType t = c.GetComponent<ObjectType>();
            if (t != null && t.type == ColliderType.Holder && c.GetComponentInParent<Box>() == this)
            {
                colliders.Add(c);
            }
        }
        // Set here so the items' Start sees them held.
        foreach (Transform item in list)
        {
            item.GetComponent<Dragable>().holder = this;
        }
    }

    void Start()
    {
        // Parented after the items' Awake, which takes their scene parent as the one to go back to.
        foreach (Transform item in list)
        {
            item.parent = transform;
        }
        Organise();
    }

    public bool Add(Dragable item, Vector3 pos)
    {
        if (!CompareTag(item.tags, item.id, null))
        {
            return false;
        }
        list.Add(item.transform);
        item.transform.parent = transform;

        iTween.MoveTo(item.gameObject, iTween.Hash("position", Place(item, pos, list.Count), "time", 0.3f, "easetype", iTween.EaseType.easeInQuad,
            "oncomplete", "ItemLanded", "oncompletetarget", gameObject, "oncompleteparams", item));
        iTween.RotateTo(item.gameObject, destinationRotation, 0.3f);
        iTween.ScaleTo(item.gameObject, destinationScale, 0.3f);

        // Raised after the tweens start, so a listener's own tween on the item wins.
        if (OnItemStartDroping != null)
        {
            OnItemStartDroping(item);
        }
        return true;
    }

    void ItemLanded(Dragable item)
    {
        // As a free drop's tween does: the drop sound and OnThisDropEnded.
        item.SendMessage("CompleteDrop");
        if (OnItemDroped != null)
        {
            OnItemDroped(item);
        }
    }

    public void Remove(Dragable item)
    {
        list.Remove(item.transform);
        if (OnItemRemoved != null)
        {
            OnItemRemoved(item);
        }
    }

    //! puts every item in its place, with the box's rotation and scale, at once
    public void Organise()
    {
        for (int i = 0; i < list.Count; i++)
        {
            Transform item = list[i];
            item.position = Place(item.GetComponent<Dragable>(), item.position, i + 1);
            item.eulerAngles = destinationRotation;
            item.localScale = destinationScale;
        }
    }

    //! where an item dropped at pos stands: its bottom line on the box's, x kept within the
    //! width, the n-th item a little in front of the ones before
    Vector3 Place(Dragable item, Vector3 pos, int n)
    {
        float x = Mathf.Clamp(pos.x, transform.position.x - width / 2, transform.position.x + width / 2);
        return new Vector3(x, transform.position.y - item.bottom, transform.position.z - 0.01f * n);
    }

    public void SetActive(bool value)
    {
        foreach (Collider2D c in colliders)
        {
            c.enabled = value;
        }
    }

    public bool CompareTag(ItemTag[] tags, string id, Collider2D coll)
    {
        if (capacity > 0 && list.Count >= capacity)
        {
            return false;
        }
        return ids == null || ids.Length == 0 || System.Array.IndexOf(ids, id) >= 0;
    }

    public bool NeedOverlap()
    {
        return needOverlap;
    }

    public void Activate(Collider2D coll, Dragable item)
    {
        // Nothing shows while an item hovers over a box.
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public void Move()
    {
        // The items are its children, so they ride along as it moves.
    }

    public void SetFloor(Rect area)
    {
        foreach (Transform item in list)
        {
            item.GetComponent<Dragable>().SetFloor(area);
        }
    }
}
