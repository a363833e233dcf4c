/*
 * Handles a trigger area named "grass". It destroys that object and raises the particle emission
 * rate to 100, and a coroutine lowers the rate to 15 half a second later. Other trigger areas are
 * ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Grass : MonoBehaviour
{

    public ParticleSystem particles;
    public void Trig(TrigerArea trg)
    {
        if (trg.gameObject.name == "grass")
        {

            Destroy(trg.gameObject);
            StartCoroutine(Emit(5, 0.5f));
            var emision = particles.emission;
            emision.rate = new ParticleSystem.MinMaxCurve(100);

        }
    }

    IEnumerator Emit(int count, float delay)
    {
        yield return new WaitForSeconds(delay);  //"ожидаем" - корутина приостанавливается и выполняется остальной код
        var emision = particles.emission;
        emision.rate = new ParticleSystem.MinMaxCurve(15);
    }
}
