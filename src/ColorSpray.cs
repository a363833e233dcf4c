using UnityEngine;

/// <summary>
/// Holds data only, the colour, with no behaviour of its own.
/// </summary>
public class ColorSpray : MonoBehaviour
{
    public Color color;             //! the colour it paints cars with
}
