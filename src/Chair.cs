using UnityEngine;

//! a seat for one character; its origin is where the character's bottom line rests
public class Chair : MonoBehaviour, IHolder
{
    public Dragable sitting;                //! the character on it

    private Collider2D[] colliders;

    void Awake()
    {
        // Its own, taken before anyone sits on it.
        colliders = GetComponentsInChildren<Collider2D>();
    }

    public bool Add(Dragable item, Vector3 pos)
    {
        if (sitting != null)
        {
            return false;
        }
        sitting = item;
        item.transform.parent = transform;
        // The item's own CompleteDrop (drop sound, OnThisDropEnded) ends the sit down.
        iTween.MoveTo(item.gameObject, iTween.Hash("position", transform.position + new Vector3(0, -item.bottom, -0.01f), "time", 0.3f,
            "easetype", iTween.EaseType.easeInQuad, "oncomplete", "CompleteDrop"));
        iTween.RotateTo(item.gameObject, Vector3.zero, 0.3f);
        return true;
    }

    public void Remove(Dragable item)
    {
        sitting = null;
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
        return sitting == null;
    }

    public bool NeedOverlap()
    {
        return false;
    }

    public void Activate(Collider2D coll, Dragable item)
    {
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
