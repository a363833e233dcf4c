using System.Collections.Generic;
using UnityEngine;

//! \file
//! HUD touch dispatcher: hands the touches that begin on a HUD Button to that button

public class TouchManager : MonoBehaviour
{
    public bool isTouching;                                         //! a finger holds a HUD button

    private Camera cam;
    private Dictionary<int, Button> held = new Dictionary<int, Button>();   //! finger id -> its button

    void Start()
    {
        cam = GetComponent<Camera>();
    }

    // Runs in Update so Moving reads isTouching in LateUpdate of the same frame.
    void Update()
    {
        List<int> ended = new List<int>();
        foreach (Touch i in Input.touches)
        {
            TouchInfo touchInfo = new TouchInfo();
            touchInfo.create(i.fingerId, cam.ScreenToWorldPoint(i.position), i.phase);
            touchInfo.touchPosition = i.position;

            if (i.phase == TouchPhase.Began)
            {
                RaycastHit2D hit = Physics2D.Raycast(touchInfo.position, Vector2.zero);
                if (hit.collider && hit.collider.GetComponent<Button>() != null)
                {
                    held[i.fingerId] = hit.collider.GetComponent<Button>();
                }
            }

            Button button;
            if (held.TryGetValue(i.fingerId, out button))
            {
                button.OnTouch(touchInfo);
                if (i.phase == TouchPhase.Ended || i.phase == TouchPhase.Canceled)
                {
                    ended.Add(i.fingerId);
                }
            }
        }

        // Still true in the frame the finger lifts, so Moving doesn't take that end as its own.
        isTouching = held.Count > 0;
        foreach (int id in ended)
        {
            held.Remove(id);
        }
    }
}
