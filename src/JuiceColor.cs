/*
 * Holds one color value on a game object for other scripts to read.
 */
using UnityEngine;

[AddComponentMenu("Project/JuiceColor")]
public class JuiceColor : MonoBehaviour
{

    public Color color;
    public JuiceColor() 
    {
    
    }
}
