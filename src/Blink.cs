using UnityEngine;

//! blinks its sprite (fading in and out) while blinking
public class Blink : MonoBehaviour
{
    public bool blinking;
    public float speed = 6;                 //! radians a second of the fade's wave
    private SpriteRenderer sprite;
    private Color color;
    private float time;

    void Awake()
    {
        sprite = GetComponent<SpriteRenderer>();
        color = sprite.color;
    }

    void Update()
    {
        if (blinking)
        {
            time += Time.deltaTime;
            Color c = color;
            // Alpha swings between zero and the colour's own alpha, starting full; at speed 6 it
            // first reaches zero after π/6 ≈ 0.52 s.
            c.a = color.a * (1 + Mathf.Cos(time * speed)) / 2;
            sprite.color = c;
        }
    }

    public void StartBlinking()
    {
        blinking = true;
        time = 0;
    }

    public void StopBlinking()
    {
        blinking = false;
        // Puts back the colour read in Awake.
        sprite.color = color;
    }
}
