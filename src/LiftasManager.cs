using UnityEngine;

//! \file
//! the elevator: one cabin that rides to the floor Moving goes to and opens its doors there

public class LiftasManager : MonoBehaviour
{
    public Transform cabin;                 //! the cabin, a child moving between the floors
    public Transform leftDoor;              //! its doors, children of the cabin, placed closed
    public Transform rightDoor;
    public float floor0Y = -20.4f;          //! cabin's local y on floor 0
    public float step = 6.8f;               //! height of a floor
    public float doorShift = 0.4f;          //! how far each door slides aside to open
    public float speed = 20f;               //! cabin speed, units a second
    public float doorSpeed = 1f;            //! door speed, units a second

    public int currentFloor;                //! floor the cabin goes to or stands at
    public bool open;                       //! doors open (once the cabin stands at currentFloor)

    private float leftX;
    private float rightX;

    void Awake()
    {
        // Closed x positions; every door target is measured from these.
        leftX = leftDoor.localPosition.x;
        rightX = rightDoor.localPosition.x;
    }

    void Start()
    {
        // Stands open on the floor the house opens at.
        currentFloor = ApplicationModel.nextFloor;
        Vector3 p = cabin.localPosition;
        // Floor n stands at floor0Y + n × step, e.g. floor 2 at -20.4 + 13.6 = -6.8.
        p.y = floor0Y + currentFloor * step;
        cabin.localPosition = p;
        open = true;
    }

    public void chageFloor(int floor)
    {
        // The doors start shutting in the same frame the cabin starts moving; they do not close
        // before it leaves.
        currentFloor = floor;
        open = true;
    }

    public void CloseCurrentCabin()
    {
        open = false;
    }

    void Update()
    {
        float y = floor0Y + currentFloor * step;
        Vector3 p = cabin.localPosition;
        // MoveTowards never overshoots and returns the target itself once within reach, so the
        // exact comparison below holds on arrival.
        p.y = Mathf.MoveTowards(p.y, y, speed * Time.deltaTime);
        cabin.localPosition = p;

        // The doors open only once the cabin has arrived.
        float shift = (open && p.y == y) ? doorShift : 0;
        // Left door opens toward smaller x, right toward larger.
        SlideDoor(leftDoor, leftX - shift);
        SlideDoor(rightDoor, rightX + shift);
    }

    void SlideDoor(Transform door, float x)
    {
        Vector3 p = door.localPosition;
        p.x = Mathf.MoveTowards(p.x, x, doorSpeed * Time.deltaTime);
        door.localPosition = p;
    }
}
