/*
 * Holds a car's colour, taken from its child sprite at start and changed, with the sprite, by
 * SetColor.
 */
using UnityEngine;

//! a car the colour spray paints
public class Car : MonoBehaviour
{
    public Color color;
    private SpriteRenderer sprite;

    void Start()
    {
        sprite = GetComponentInChildren<SpriteRenderer>();
        color = sprite.color;
    }

    public void SetColor(Color newColor)
    {
        color = newColor;
        sprite.color = newColor;
    }
}
