/*
 * Checks the house's camera and floor changes. Horizontal drags pan and a release pulls the camera
 * back within its limits, vertical swipes and the up and down buttons change floor through the
 * elevator, a tap on an over object zooms in, and room tracking logs what is entered. Up and Down
 * are the HUD buttons' screen points, and Cam and House look the camera and Moving up again on
 * each use.
 */
using System.Linq;
using UnityEngine;
using UnityHost;
using Xunit;

// The house's camera and touch dispatch (Moving, TouchManager, the HUD buttons).
public class HouseTests
{
    static readonly Vector2 Up = new Vector2(1770, 670), Down = new Vector2(1770, 410);
    static Transform Cam => Play.Find("Root/Main Camera").transform;
    static Moving House => Play.Get<Moving>("Root/House");

    [Fact]
    public void HorizontalDragPansWithTheFingerAndReleaseKeepsTheLimits()
    {
        Play.Start();
        Play.Drag(new Vector2(1200, 540), new Vector2(600, 540));
        // Dragging 600 pixels left moves the camera 600/108 units right of its start at 8.5, at
        // 108 pixels per unit.
        Assert.Equal(8.5f + 600 / 108f, Cam.position.x, 2);
        Assert.Equal(-20.4f, Cam.position.y, 2);

        // Dragging past the left end overshoots below -1, and a second later the camera settles at
        // 0.
        Play.Drag(new Vector2(200, 540), new Vector2(1900, 540));
        Assert.True(Cam.position.x < -1);
        Host.Run(1);
        Assert.Equal(0, Cam.position.x, 2);

        // Without vertical movement, the pan stops at the house's right border.
        House.VerticalMovement = false;
        Play.Drag(new Vector2(1900, 540), new Vector2(100, 540));
        Assert.Equal(House.MaxXHouse, Cam.position.x, 2);

        // A second house, as another scene would bring, leaves the first one's sound in place.
        AudioSource sound = Moving.globalAudio;
        new GameObject("House2").AddComponent<Moving>();
        Assert.Same(sound, Moving.globalAudio);
    }

    [Fact]
    public void VerticalSwipeMovesOneFloorAndAShortOneSnapsBack()
    {
        Play.Start();
        // A 500 pixel downward swipe goes to floor 1, raising the camera from -20.4 to -13.6, and
        // the elevator follows.
        Play.Drag(new Vector2(700, 800), new Vector2(700, 300));
        Host.Run(1);
        Assert.Equal(1, House.currentFloor);
        Assert.Equal(-13.6f, Cam.position.y, 2);
        Assert.Equal(1, Play.Get<LiftasManager>("Elevator").currentFloor);

        // A 100 pixel swipe moves the camera only part of the way, and then it returns to floor
        // 1's height.
        Play.Drag(new Vector2(700, 700), new Vector2(700, 600));
        Assert.True(Cam.position.y > -13.4f);
        Host.Run(1);
        Assert.Equal(1, House.currentFloor);
        Assert.Equal(-13.6f, Cam.position.y, 2);

        // Left by a swipe, floor 0's down button works again.
        Play.Tap(Down);
        Assert.Equal(0, House.currentFloor);
    }

    [Fact]
    public void UpAndDownButtonsGoToTheNextFloorThroughTheElevator()
    {
        Play.Start();
        LiftasManager lift = Play.Get<LiftasManager>("Elevator");
        Button up = Play.Get<Button>("up_button"), down = Play.Get<Button>("down_button");
        Assert.True(Play.Find("CharsTable/Panel").activeSelf);

        // The tap sets currentFloor at once, closes the elevator and hides the panel, while the
        // camera holds its height for the first 0.4 seconds.
        Play.Tap(Up);
        Assert.Equal(1, House.currentFloor);
        Assert.False(lift.open);
        Assert.False(Play.Find("CharsTable/Panel").activeSelf);
        Host.Run(0.4f);
        Assert.Equal(-20.4f, Cam.position.y, 2);
        Assert.False(down.isActive);
        Play.Drag(new Vector2(1200, 540), new Vector2(600, 540));   // ignored while changing floor
        Host.Run(1);
        // A second later the camera is at floor 1, the elevator is open there and down is active
        // again.
        Assert.Equal(new Vector3(8.5f, -13.6f, -10), Cam.position);
        Assert.True(lift.open && lift.currentFloor == 1 && down.isActive);

        Play.Tap(Up); Host.Run(1.5f);
        Play.Tap(Up); Host.Run(1.5f);
        Assert.Equal(3, House.currentFloor);
        // Floor 3 is the top, so the up button is off.
        Assert.False(up.isActive);

        // Pressed on the down button, lifted off it: nothing.
        Play.Touch(TouchPhase.Began, Down);
        Play.Touch(TouchPhase.Moved, new Vector2(1500, 410));
        Play.Touch(TouchPhase.Ended, new Vector2(1500, 410));
        Host.Run(1);
        Assert.Equal(3, House.currentFloor);

        Play.Tap(Down);
        // A real tap goes down at once, and up comes back after about 1.1 seconds.
        Assert.Equal(2, House.currentFloor);
        Host.Run(1.1f);
        Assert.True(up.isActive);
    }

    [Fact]
    public void TapOnAnOverObjectZoomsTheCameraInOnItsFloor()
    {
        Play.Start(floor: 3);
        Play.Tap("Floor3/Window");
        // The zoom sets cameraScale to 1080 / 6.8, about 158.8, and centres y on 0.
        Assert.Equal(1080 / 6.8f, House.cameraScale, 2);
        Assert.Equal(0, Cam.position.y, 2);
    }

    [Fact]
    public void RoomTrackingPrintsTheFloorsAndRoomsEntered()
    {
        Play.Start();
        Play.Drag(new Vector2(600, 540), new Vector2(1200, 540));
        Play.Tap(Up);
        Host.Run(1);
        // Only lines starting with FLOOR count: panning on floor 0 enters two rooms, then the
        // floor change logs floor 1 and its room.
        Assert.Equal(new[] { "FLOOR>>0", "FLOOR TRACKED Floor_1_1", "FLOOR TRACKED Floor_1_0", "FLOOR>>1", "FLOOR TRACKED Floor_2_0" },
            Play.Output.Split('\n').Where(l => l.StartsWith("FLOOR")));
    }
}
