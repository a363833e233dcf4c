using UnityEngine;

//! a character the child carries around the house
public class Character : MonoBehaviour
{
    public bool isTakingItems;              //! may take items
    public bool animateMovement;            //! carried, so it moves its body
    public bool disableSounds;              //! no drop sound for it

    private Transform[] parts;
    private Vector3[] poss;
    private Quaternion[] rots;

    void Start()
    {
        // The pose it starts in.
        parts = GetComponentsInChildren<Transform>();
        poss = new Vector3[parts.Length];
        rots = new Quaternion[parts.Length];
        for (int i = 1; i < parts.Length; i++)
        {
            poss[i] = parts[i].localPosition;
            rots[i] = parts[i].localRotation;
        }
    }

    //! puts its body parts back in the pose it started in
    public void ResetPoss()
    {
        for (int i = 1; i < parts.Length; i++)
        {
            parts[i].localPosition = poss[i];
            parts[i].localRotation = rots[i];
        }
    }
}
