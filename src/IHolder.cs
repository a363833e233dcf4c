using UnityEngine;

//! a place items are dropped into (a box, a seat)
public interface IHolder
{
    bool Add(Dragable item, Vector3 pos);                          //! true when it took the item
    void Remove(Dragable item);
    void SetActive(bool value);                                    //! takes items or not
    bool CompareTag(ItemTag[] tags, string id, Collider2D coll);   //! may this item go in
    bool NeedOverlap();                                            //! chosen by overlap, not by the downward ray
    void Activate(Collider2D coll, Dragable item);                 //! the item hovers over it
    /// <summary>
    /// Gives the holder's object, which the interface cannot reach through gameObject.
    /// </summary>
    GameObject GetGameObject();
}
