/*
 * These tests each start a fresh scene with Play.Start and drive it with simulated taps, touches
 * and drags. Host.Run advances game time so animations can play before the asserts check
 * positions, scales, colliders and audio. Messages sent with SendMessage are checked with no
 * Host.Run after them, which shows those calls jump straight to their end state.
 */
using UnityEngine;
using UnityHost;
using Xunit;

// Things in the house that react to taps, and the ones that move by themselves.
public class TapTests
{
    [Fact]
    public void TapSlidesTheDrawerOpenAndShutAndOpenSnapsIt()
    {
        // The callback sets ApplicationModel.floorX to 2.4 for this run.
        Play.Start(floor: 2, before: () => ApplicationModel.floorX = 2.4f);
        Drawer drawer = Play.Get<Drawer>("Floor2/Drawer");
        Transform box = drawer.drawer.transform;
        AudioSource audio = drawer.GetComponent<AudioSource>();

        Play.Tap("Floor2/Drawer");
        Host.Run(1.2f);
        // The box rests at 19.5 when shut and 20.7 when open, so each slide moves it 1.2 units and
        // takes less than the 1.2 seconds run here.
        Assert.Equal(20.7f, box.position.x, 2);
        Assert.True(drawer.openColider.enabled && !drawer.closeColider.enabled && box.GetComponent<Collider2D>().enabled);
        Assert.Equal("drawer_open", audio.lastOneShot.name);

        // The second tap lands 1.2 right of and 0.15 above the drawer, where the open box now sits
        // and its enabled collider can take the tap.
        Play.Tap(Play.ScreenOf("Floor2/Drawer", 1.2f, 0.15f));
        Host.Run(1);
        Assert.Equal(19.5f, box.position.x, 2);
        Assert.True(!drawer.openColider.enabled && drawer.closeColider.enabled && !box.GetComponent<Collider2D>().enabled);
        Assert.Equal("drawer_close", audio.lastOneShot.name);

        // No time passes between the message and the assert, so Open must place the box at its
        // open x straight away.
        drawer.SendMessage("Open");
        Assert.Equal(20.7f, box.position.x, 2);
    }

    [Fact]
    public void TapOnTheDrumBouncesItWhileItsBoxIsEmpty()
    {
        Play.Start(floor: 3);
        Transform drum = Play.Find("Root/House/Floor3/Drum").transform;
        AudioSource audio = Play.Get<AudioSource>("Root/Main Camera");
        Vector3 rest = drum.position;

        Play.Tap("Root/House/Floor3/Drum");
        Host.Run(0.2f);
        // After 0.2 seconds the drum is partway through its bounce, raised more than 0.05 and
        // scaled past 1.05.
        Assert.True(drum.position.y > rest.y + 0.05f);
        Assert.True(drum.localScale.x > 1.05f);

        Host.Run(0.6f);
        Assert.Equal(rest, drum.position);
        Assert.Equal(Vector3.one, drum.localScale);
        Assert.Equal("drum", audio.lastOneShot.name);

        // Dragging Disc0 into the drum's box puts one item in box.list, and that turns the bounce
        // off.
        Play.Drag(Play.ScreenOf("Disc0"), Play.ScreenOf("Drum", 0, 0.9f));
        Host.Run(1);
        Assert.Single(Play.Get<Drum>("Drum").box.list);
        int sounds = audio.oneShots;
        Play.Tap("Root/House/Floor3/Drum");
        Host.Run(0.2f);
        Assert.Equal(rest, drum.position);
        // The count of one-shots is compared rather than the last clip name, because a repeat of
        // the same clip would leave the name unchanged.
        Assert.Equal(sounds, audio.oneShots);
    }

    [Fact]
    public void PickedColourDrawsLinesOnTheEaselUntilReleased()
    {
        Play.Start(floor: 1);
        Easel easel = Play.Get<Easel>("Floor1/Easel");
        Transform red = Play.Find("Easel/Color0").transform, blue = Play.Find("Easel/Color1").transform;
        float y = blue.position.y;
        // Red starts 0.15 higher than blue, which marks it as the picked colour; touching blue
        // swaps the two heights.
        Assert.Equal(y + 0.15f, red.position.y, 2);

        Play.Touch(TouchPhase.Began, Play.ScreenOf("Easel/Color1"));
        Host.Run(0.6f);
        Assert.Equal(y + 0.15f, blue.position.y, 2);
        Assert.Equal(y, red.position.y, 2);
        Transform first = null;
        // The 24 moves step 12 pixels right while jumping between y 440 and 640, which gives long
        // strokes.
        for (int i = 0; i < 24; i++)
        {
            Play.Touch(TouchPhase.Moved, new Vector2(980 + 12 * i, i % 2 == 0 ? 440 : 640));
            if (i == 3) first = easel.paper.GetChild(0);
        }
        Assert.Equal(10, easel.paper.childCount);
        // Only the last 10 lines stay on the paper. The child saved at move 3 has been destroyed,
        // and a destroyed Unity object tests as false.
        Assert.False(first);
        foreach (Transform line in easel.paper) Assert.Equal(Color.blue, line.GetComponent<SpriteRenderer>().color);
        Assert.True(easel.particle.emissionEnabled && easel.audioS.isPlaying && easel.audioS.volume > 0.8f);
        // Moves of one pixel each bring the volume below 0.3, while the long strokes before them
        // kept it above 0.8.
        for (int i = 0; i < 10; i++) Play.Touch(TouchPhase.Moved, new Vector2(1250 + i, 640));
        Assert.True(easel.audioS.volume < 0.3f);

        Play.Touch(TouchPhase.Ended, new Vector2(1260, 640));
        Assert.False(easel.particle.emissionEnabled || easel.audioS.isPlaying);
        // Drawing on the easel must not count as dragging the house.
        Assert.Equal(0, Play.Get<Moving>("Root/House").dragCount);
    }

    [Fact]
    public void MachineButtonsRunTheFlowAndStartStopSnapsIt()
    {
        Play.Start(floor: 2);
        CoffeMashine coffee = Play.Get<CoffeMashine>("Floor2/CoffeeMachine");
        Transform flow = coffee.waterflow.transform;
        Vector3 rest = flow.position;

        Play.Tap("CoffeeButton");
        Host.Run(1.5f);
        Assert.Equal(coffee.endScale, flow.localScale.y);
        // A second tap leaves the flow at endScale for 1.5 seconds. It only returns to rest and
        // defScale in the 1.2 seconds after that.
        Play.Tap("CoffeeButton");
        Host.Run(1.5f);
        Assert.Equal(coffee.endScale, flow.localScale.y);
        Host.Run(1.2f);
        Assert.Equal(rest, flow.position);
        Assert.Equal(coffee.defScale, flow.localScale.y);

        // StartStop jumps the flow to the machine's position plus endpos at endScale, and a second
        // call jumps it back.
        coffee.SendMessage("StartStop");
        Assert.Equal(coffee.transform.position + coffee.endpos, flow.position);
        Assert.Equal(coffee.endScale, flow.localScale.y);
        coffee.SendMessage("StartStop");
        Assert.Equal(rest, flow.position);
        Assert.Equal(coffee.defScale, flow.localScale.y);

        JuiceMachine juice = Play.Get<JuiceMachine>("Floor2/JuiceMachine");
        Play.Tap("JuiceButton");
        // The juice sound starts on the tap itself, with time above 0.9, and it has stopped within
        // one second.
        Assert.True(juice.GetComponent<AudioSource>().isPlaying && juice.time > 0.9f);
        Host.Run(1);
        Assert.False(juice.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void CloudsDriftAndWrapWindmillsTurnFlamesFlicker()
    {
        Play.Start();
        Transform cloud = Play.Find("Floor0/Cloud").transform, mill = Play.Find("Windmill").transform, flame = Play.Find("Flame1").transform;
        float x = cloud.position.x, angle = mill.eulerAngles.y;
        Vector3 size = flame.localScale;
        Host.Run(1);
        // One second moves the cloud 0.1 to the right and turns the windmill 100 degrees about y.
        Assert.Equal(x + 0.1f, cloud.position.x, 3);
        Assert.Equal(angle + 100, mill.eulerAngles.y, 1);
        Assert.NotEqual(size, flame.localScale);

        // At x 13.29 the cloud is at the right edge, so within 0.2 seconds it wraps round to just
        // right of -6.36.
        cloud.position = new Vector3(13.29f, cloud.position.y, 2);
        Host.Run(0.2f);
        Assert.Equal(-6.36f + 0.01f, cloud.position.x, 2);
    }
}
