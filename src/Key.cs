/*
 * Makes the object named car_key_place blink while this draggable is held, and stops the blinking
 * when it is dropped.
 */
using UnityEngine;

public class Key : MonoBehaviour {
    Dragable drg;
    Blink blink;
	// Use this for initialization
	void Start () {
        drg = GetComponent<Dragable>();
        drg.OnThisPickedUp += Drg_OnThisPickedUp;
        drg.OnThisDroped += Drg_OnThisDroped;
        // The lookup runs once, so that object must exist when Start runs.
        blink = GameObject.Find("car_key_place").GetComponent<Blink>();

    }

    private void Drg_OnThisDroped()
    {
        blink.StopBlinking();
    }

    private void Drg_OnThisPickedUp()
    {
        blink.StartBlinking();
    }

    // Update is called once per frame
    void Update () {
		
	}
}
