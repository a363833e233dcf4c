/*
 * Makes juice from fruit dropped into its Box and pours it into the container on a separate holder
 * Box. A dropped fruit is removed from its holder, its color is taken and it is destroyed;
 * particles and sound then run for three seconds. During that time the current container receives
 * fluid of that color each frame. Removing the container clears it, and TurnOn restarts the sound
 * for one second.
 */
using System.Collections.Generic;
using UnityEngine;

public class JuiceMachine : MonoBehaviour
{
    public Box box;
    public ParticleSystem particle;
    public float time;
    public Glass glass;
    public Color color;
    public Box holder;
    AudioSource sourse;
    private bool isBottle;
    void Start()
    {
        sourse = GetComponent<AudioSource>();
        box = GetComponent<Box>();
        box.destinationScale = new Vector3(0.5f, 0.5f, 1);
        box.OnItemDroped += box_OnItemDroped;
        particle = GetComponentInChildren<ParticleSystem>();
        var emission = particle.emission;
        emission.enabled = false;
        holder.OnItemDroped += holder_OnItemDroped;
        holder.OnItemRemoved += holder_OnItemRemoved;
        if (holder.list.Count > 0) {
            glass = holder.list[0].GetComponent<Glass>();
        }

    }

    internal void TurnOn(float v)
    {
        sourse.Play();
        // Pours for one second with sound but leaves the particles and color unchanged, so the
        // last fruit's color is reused.
        time = 1f;
    }

    void holder_OnItemRemoved(Dragable item)
    {
        glass = null;
    }

    void holder_OnItemDroped(Dragable item)
    {
        glass = item.GetComponent<Glass>();
        if (item.id == "bottle") {
            isBottle = true;
        }
        else {
            isBottle = false;
        }
        print("bottle" + isBottle + " " + item.id);
    }

    void box_OnItemDroped(Dragable item)
    {
        item.holder.Remove(item);
        color = item.color;
        particle.startColor = color;
        Destroy(item.gameObject);
        var emission = particle.emission;
        emission.enabled = true;
        sourse.Play();
        time = 3.0f;
    }

    void Update()
    {
        if (time > 0)
        {
            time -= Time.deltaTime;
            if (glass != null) {
                // Bottles fill twice as fast: per second a glass gets 20 units and a bottle 40,
                // which is 60 and 120 over the three-second run.
                float c = isBottle ? 4f : 2f;
                glass.pourFluid(Time.deltaTime * 10f * c, color);
            }

            if (time <= 0)
            {
                sourse.Stop();
                var emission = particle.emission;
                emission.enabled = false;
                // Clamps the overshoot of the last frame to 0.
                time = 0;
            }

        }
    }
}
