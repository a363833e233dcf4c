using UnityEngine;

/// <summary>
/// Holds data only, the clip, with no behaviour of its own.
/// </summary>
public class Cd : MonoBehaviour
{
    public AudioClip melody;        //! what the CD player plays for this disc
}
