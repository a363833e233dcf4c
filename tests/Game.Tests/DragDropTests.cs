/*
 * Drives the example scene's items through touch phases and checks what each kind of item does
 * when picked up, carried and dropped. Plain dragables fall to their floor's ground line, boxes
 * take and carry the items they allow, and appliances such as the CD player, fire, grill, stove,
 * fridge, juice and coffee machines react to what lands on them. The Put helpers make each drag
 * from a start touch, one move and an end, then run 0.6 seconds so the drop has settled before any
 * assert. Targets come from Play.ScreenOf or from At, which maps world coordinates to screen
 * points, and resting heights are compared with Scene.Ground(n).
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityHost;
using Xunit;

// Drag and drop through Moving's touch dispatch, on the example's scene.
public class DragDropTests
{
    // Picks the item up at its pivot (or below it) and lets it go at a screen point.
    static void Put(string item, Vector2 to, float below = 0)
    {
        // below moves the grab point down from the pivot, so an item holding others is grabbed on
        // itself rather than on what sits in it.
        Play.Touch(TouchPhase.Began, Play.ScreenOf(item, 0, -below));
        Play.Touch(TouchPhase.Moved, to);
        Play.Touch(TouchPhase.Ended, to);
        // 0.6 seconds lets the drop finish, so later asserts see the item at rest and reparented.
        Host.Run(0.6f);
    }

    // Lets it go with its bottom line 0.2 above the line of `onto` (raised by lift).
    static void Put(string item, string onto, float lift = 0) =>
        Put(item, Play.ScreenOf(onto, 0, lift - 0.1f - Play.Get<Dragable>(item).bottom));

    /// <summary>
    /// Projects a world point at z 0 through the main camera, so targets can be given in scene
    /// units.
    /// </summary>
    static Vector2 At(float x, float y) => Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));

    /// <summary>
    /// An enabled emission module is what these tests take as steaming, pouring or puffing.
    /// </summary>
    static bool Emitting(string path) => Play.Get<ParticleSystem>(path).emission.enabled;

    [Fact]
    public void ItemLiftsFollowsTheFingerWithinItsFloorAndFallsOntoTheGround()
    {
        Play.Start();
        Dragable key = Play.Get<Dragable>("Floor0/Key");
        AudioSource sound = Play.Get<AudioSource>("Root/Main Camera");
        // Events are recorded in order, so the assert checks that pickup, drop and drop end each
        // fire once and in that sequence.
        var events = new List<string>();
        key.OnThisPickedUp += () => events.Add("picked");
        key.OnThisDroped += () => events.Add("droped");
        key.OnThisDropEnded += () => events.Add("ended");

        Play.Touch(TouchPhase.Began, Play.ScreenOf("Floor0/Key"));
        // Moving to y 1075 aims above the floor, but the key is held with its top (position plus
        // bounds.yMax) at floorDimensions[0].yMax.
        Play.Touch(TouchPhase.Moved, new Vector2(900, 1075));
        Host.Run(0.3f);
        Assert.Equal(new[] { "picked" }, events);
        Assert.Equal("sounds/Paemimas_01", sound.lastOneShot.name);
        // While it is carried, the key is scaled past 1.05, pulled to z -5 and taken out of the
        // sort list; the drop undoes all three.
        Assert.True(key.transform.localScale.x > 1.05f);
        Assert.Equal(900, Camera.main.WorldToScreenPoint(key.transform.position).x, 1);
        Assert.Equal(Moving.instance.floorDimensions[0].yMax, key.transform.position.y + key.bounds.yMax, 3);
        Assert.Equal(-5, key.transform.position.z);
        Assert.DoesNotContain(key, Moving.instance.sortUtil.list);

        Play.Touch(TouchPhase.Ended, new Vector2(900, 1075));
        Host.Run(1);
        Assert.Equal(new[] { "picked", "droped", "ended" }, events);
        Assert.Equal("sounds/Padejimas_03_w", sound.lastOneShot.name);
        Assert.Equal(Scene.Ground(0), key.transform.position.y + key.bottom, 3);
        Assert.Equal(Vector3.one, key.transform.localScale);
        Assert.Contains(key, Moving.instance.sortUtil.list);
        // At rest, z follows the ground line as -1 + ground * 0.01; a ground of -20 would give z
        // -1.2.
        Assert.Equal(-1 + Scene.Ground(0) * 0.01f, key.transform.position.z, 3);

        // A tap without a move puts it back where it stands.
        Vector3 rest = key.transform.position;
        Play.Tap("Floor0/Key");
        Host.Run(1);
        Assert.True((key.transform.position - rest).magnitude < 0.01f);
    }

    [Fact]
    public void BoxTakesTheItemsItAllowsAndCarriesThem()
    {
        // floor 2 starts the camera on the floor with the pot, sausage, glass and kitchen
        // appliances.
        Play.Start(floor: 2);
        Box pot = Play.Get<Box>("Floor2/Pot");
        var events = new List<string>();
        pot.OnItemStartDroping += d => events.Add("start " + d.name);
        // holder is compared as IHolder to show the pot has set itself as the sausage's holder by
        // the time OnItemDroped fires.
        pot.OnItemDroped += d => events.Add("droped, held " + (d.holder == (IHolder)pot));
        pot.OnItemRemoved += d => events.Add("removed " + d.name);

        Put("Floor2/Sausage", "Pot/Inside");
        // Once taken, the sausage is a child of the pot, so it is looked up under Pot rather than
        // Floor2.
        Transform sausage = Play.Find("Pot/Sausage").transform;
        Assert.Equal(new[] { sausage }, pot.list);
        Assert.Equal(new[] { "start Sausage", "droped, held True" }, events);
        // The sausage's bottom line rests at the pot's pivot height, and its lower z draws it in
        // front of the pot.
        Assert.Equal(pot.transform.position.y, sausage.position.y + sausage.GetComponent<Dragable>().bottom, 3);
        Assert.True(sausage.position.z < pot.transform.position.z);

        // The offset is taken before the pot moves; it must still hold within 0.01 afterwards,
        // which shows the pot carries its contents.
        Vector3 offset = sausage.position - pot.transform.position;
        Put("Floor2/Pot", At(8.5f, Scene.Ground(2) + 1.5f), 0.2f);   // below what is in it
        Assert.Equal(8.5f, pot.transform.position.x, 2);
        Assert.True((sausage.position - pot.transform.position - offset).magnitude < 0.01f);

        // Dragging the sausage out empties the list, and OnItemRemoved is the last event.
        Put("Pot/Sausage", At(6, Scene.Ground(2) + 1.5f));
        Assert.Empty(pot.list);
        Assert.Equal("removed Sausage", events.Last());

        Put("Floor2/Glass", "Pot/Inside");   // not an id it takes
        Assert.Empty(pot.list);
        // The refused glass falls to the floor's ground like any plain drop.
        Assert.Equal(Scene.Ground(2), Play.Find("Floor2/Glass").transform.position.y + Play.Get<Dragable>("Floor2/Glass").bottom, 3);
    }

    [Fact]
    public void CdPlayerPlaysTheDiscPutInAndStopsWhenItIsTakenOut()
    {
        Play.Start(floor: 3);
        AudioSource music = Play.Get<AudioSource>("Floor3/CdPlayer");
        Transform arm = Play.Find("CdPlayer/Arm").transform;
        BoxWithItems discs = Play.Get<BoxWithItems>("Floor3/Discs");

        // The disc is parented to the player and its clip is set at once, but play waits for the
        // arm: 1.5 seconds later the music plays, the arm is at 348 degrees and the disc has
        // turned.
        Put("Floor3/Disc0", "Floor3/CdPlayer");
        Transform disc0 = Play.Find("CdPlayer/Disc0").transform;
        Assert.Equal("melody0", music.clip.name);
        Assert.False(music.isPlaying);
        Assert.Equal(60, disc0.eulerAngles.x, 1);   // laid with the player's rotation
        float turn = disc0.eulerAngles.z;
        Host.Run(1.5f);
        Assert.True(music.isPlaying);
        Assert.Equal(348, arm.eulerAngles.z, 1);
        Assert.NotEqual(turn, disc0.eulerAngles.z);

        // A second disc displaces the first: Disc0's object is gone, the Discs box lists two, and
        // the clip becomes melody1.
        Put("Floor3/Disc1", "Floor3/CdPlayer");
        Assert.True(disc0 == null);
        Assert.Equal(2, discs.list.Count);
        Assert.Equal("melody1", music.clip.name);
        Host.Run(1.5f);

        // Taking the disc out stops the music and swings the arm back to 10 degrees within a
        // second.
        Put("CdPlayer/Disc1", At(7.5f, 0));
        Host.Run(1);
        Assert.False(music.isPlaying);
        Assert.Equal(10, arm.eulerAngles.z, 1);
    }

    [Fact]
    public void FireGrowsWithEachLogUpToItsMaximumAndShrinksBack()
    {
        Play.Start(floor: 1);
        Fire fire = Play.Get<Fire>("Floor1/Fire");
        float size = fire.size;
        Put("Floor1/Log0", "Floor1/Fire");
        // One log adds between 0.45 and 0.5 to size.
        Assert.InRange(fire.size - size, 0.45f, 0.5f);

        Transform log = Play.Find("Fire/Log0").transform;
        Vector3 inFire = log.position;
        Play.Drag(Play.ScreenOf("Fire/Log0"), At(inFire.x + 1, inFire.y));   // it can't be picked again
        // A log inside the fire can't be dragged, so its position stays exactly the same.
        Assert.Equal(inFire, log.position);

        Put("Floor1/Log1", "Floor1/Fire");
        Put("Floor1/Log2", "Floor1/Fire");
        // Three logs would pass maxSize, so size stops at it; ten seconds later it is 0.5 lower.
        float capped = fire.size;
        Assert.Equal(fire.maxSize, capped, 1);
        Host.Run(10);
        Assert.Equal(capped - 0.5f, fire.size, 2);
    }

    [Fact]
    public void GrillAndStoveSteamWhileSomethingCooks()
    {
        Play.Start(floor: 2);
        AudioSource grill = Play.Get<AudioSource>("Floor2/Grilis"), stove = Play.Get<AudioSource>("Floor2/Kaitlente");
        SpriteRenderer flame = Play.Get<SpriteRenderer>("Kaitlente/Flame");
        // None of the three steam emitters is on at start.
        Assert.False(Emitting("Grilis/Particles") || Emitting("Kaitlente/Particles") || Emitting("TeaPot/Particles"));

        Put("Floor2/Sausage", "Floor2/Grilis");
        Assert.True(Emitting("Grilis/Particles") && grill.isPlaying);

        // The stove's flame lights for the empty pot, but steam and sound wait until the pot holds
        // something; moving the sausage from the grill into the pot stops the grill and starts the
        // stove.
        Put("Floor2/Pot", "Floor2/Kaitlente");
        Assert.True(flame.enabled);
        Assert.False(Emitting("Kaitlente/Particles") || stove.isPlaying);   // the pot is empty
        Put("Grilis/Sausage", "Pot/Inside");
        Assert.False(Emitting("Grilis/Particles") || grill.isPlaying);
        Assert.True(Emitting("Kaitlente/Particles") && stove.isPlaying);

        Put("Kaitlente/Pot", At(8.5f, Scene.Ground(2) + 1.5f), 0.2f);   // below what is in it
        // Lifting the pot off from below its contents turns the flame, the steam and the sound off
        // together.
        Assert.False(flame.enabled || Emitting("Kaitlente/Particles") || stove.isPlaying);

        AudioSource tea = Play.Get<AudioSource>("Floor2/TeaPot");
        // The teapot steams with its own particles and audio at full volume, and the stove's
        // particles stay off.
        Put("Floor2/TeaPot", "Floor2/Kaitlente");
        Host.Run(1);
        Assert.True(flame.enabled && Emitting("TeaPot/Particles") && tea.isPlaying);
        Assert.Equal(1, tea.volume, 2);
        Assert.False(Emitting("Kaitlente/Particles"));

        // Removing the teapot stops its particles at once while the sound fades, reaching volume 0
        // and stopping within two more seconds.
        Put("Kaitlente/TeaPot", At(6, Scene.Ground(2) + 1.5f));
        Assert.False(Emitting("TeaPot/Particles"));
        Assert.True(tea.isPlaying && tea.volume < 1);   // fading out
        Host.Run(2);
        Assert.False(tea.isPlaying);
        Assert.Equal(0, tea.volume, 2);
    }

    [Fact]
    public void CarriedKeyMakesItsPlaceBlinkAndTheHolderTurnsIt()
    {
        Play.Start();
        // The key place blinks only while the key is carried, dimming alpha below 0.9, and returns
        // to full alpha on release.
        Blink place = Play.Get<Blink>("car_key_place");
        SpriteRenderer sprite = place.GetComponent<SpriteRenderer>();
        Play.Touch(TouchPhase.Began, Play.ScreenOf("Floor0/Key"));
        Host.Run(0.3f);
        Assert.True(place.blinking);
        Assert.True(sprite.color.a < 0.9f);

        Play.Touch(TouchPhase.Ended, Play.ScreenOf("Floor0/Key"));
        Assert.False(place.blinking);
        Assert.Equal(1, sprite.color.a);

        // The holder takes the key as a child, lists it and turns it to 90 degrees about z; held
        // there, the place does not blink.
        Put("Floor0/Key", "Floor0/KeyHolder");
        Transform key = Play.Find("KeyHolder/Key").transform;
        Assert.Contains(key, Play.Get<Box>("Floor0/KeyHolder").list);
        Assert.Equal(90, key.eulerAngles.z, 1);
        Assert.False(place.blinking);
    }

    [Fact]
    public void FridgeRefillsItsEmptyShelvesWhenOpenedAndTakesItemsOnlyWhileOpen()
    {
        Play.Start(floor: 2);
        Host.Run(0.6f);
        Box top = Play.Get<Box>("Fridge/ShelfTop"), bottom = Play.Get<Box>("Fridge/ShelfBottom");
        Assert.False(Emitting("Fridge/Particles"));
        // Shut, the top shelf refuses the sausage and keeps its two starting items.
        Put("Floor2/Sausage", "Fridge/ShelfTop");
        Assert.Equal(2, top.list.Count);   // shut: not taken

        Play.Tap("Floor2/Fridge");
        Assert.True(Play.Find("Fridge/OpenDoors").activeSelf);
        Put("ShelfTop/Apple", At(6, Scene.Ground(2) + 1.5f));
        Put("ShelfTop/Orange", At(7, Scene.Ground(2) + 1.5f));
        Put("ShelfBottom/Lemon", At(8.5f, Scene.Ground(2) + 1.5f));
        // With both shelves emptied and the doors shut, the shelf collider is off, so closed
        // shelves can't be hit.
        Play.Tap("Fridge/OpenDoors");
        Assert.False(Play.Get<Collider2D>("Fridge/ShelfTop").enabled);

        // Opening refills the empty shelves with clones parented to each shelf, plays the fridge
        // sound and puffs particles for about a second.
        Play.Tap("Floor2/Fridge");
        Assert.Equal(new[] { "Apple(Clone)(Clone)", "Orange(Clone)(Clone)" }, top.list.Select(t => t.name));
        Assert.Equal("Lemon(Clone)(Clone)", bottom.list.Single().name);
        Assert.Equal(top.transform, top.list[0].parent);
        Assert.True(Emitting("Fridge/Particles"));
        Assert.Equal("fridge", Play.Get<AudioSource>("Root/Main Camera").lastOneShot.name);
        Host.Run(1.1f);
        Assert.False(Emitting("Fridge/Particles"));

        // Open now, the top shelf takes the sausage as a third item.
        Put("Floor2/Sausage", "Fridge/ShelfTop");
        Assert.Equal(3, top.list.Count);   // open: taken
    }

    [Fact]
    public void JuiceMachinePoursFruitIntoTheGlassAndCoffeeMachineFillsTheCup()
    {
        Play.Start(floor: 2);
        Glass glass = Play.Get<Glass>("Floor2/Glass");
        // The glass goes into the holder first, so the juice has somewhere to go.
        Put("Floor2/Glass", "Floor2/GlassHolder");
        Play.Tap("Floor2/Fridge");
        GameObject apple = Play.Find("ShelfTop/Apple");
        // The apple is destroyed as it goes in; three seconds of pouring bring the glass to about
        // 0.6, red, with a fluid scale of 0.6, and then pouring stops.
        Put("ShelfTop/Apple", "Floor2/JuiceMachine");
        Assert.True(apple == null);
        Assert.True(Emitting("JuiceMachine/Particles"));
        Host.Run(3);
        Assert.InRange(glass.getAmount(), 0.59f, 0.615f);   // three seconds of juice
        Assert.Equal(Color.red, glass.color);
        Assert.Equal(0.6f, Play.Find("Glass/Fluid").transform.localScale.y, 1);
        Assert.False(Emitting("JuiceMachine/Particles"));

        Put("GlassHolder/Glass", At(2.5f, Scene.Ground(2) + 1.5f));
        Glass bottle = Play.Get<Glass>("Floor2/Bottle");
        Put("Floor2/Bottle", "Floor2/GlassHolder");
        Put("ShelfTop/Orange", "Floor2/JuiceMachine");
        // Sampled after the orange goes in, so only what is poured during the 0.5 seconds counts.
        float before = bottle.amount;
        Host.Run(0.5f);
        Assert.Equal(20, bottle.amount - before, 0);   // twice as fast

        Glass cup = Play.Get<Glass>("Floor2/Cup");
        Transform flow = Play.Find("CoffeeMachine/Waterflow").transform;
        Put("Floor2/Cup", "CoffeeMachine/CupHolder");
        // A placed cup starts filling and widens the flow past 0.5; once it is taken out, the
        // amount freezes and the flow falls to 0.1.
        Assert.True(cup.amount > 0 && flow.localScale.y > 0.5f);
        Put("CupHolder/Cup", At(8.5f, Scene.Ground(2) + 1.5f));
        float taken = cup.amount;
        Host.Run(1);
        Assert.Equal(taken, cup.amount);
        Assert.Equal(0.1f, flow.localScale.y, 2);

        Put("Floor2/Cup", "CoffeeMachine/CupHolder");
        Host.Run(3);
        // Back in the holder, three seconds fill the cup to between 0.98 and 0.995, and the flow
        // returns to 0.1.
        Assert.InRange(cup.getAmount(), 0.98f, 0.995f);
        Assert.Equal(0.1f, flow.localScale.y, 2);
    }

    [Fact]
    public void ClockGuitarHeliAndMowerReactToBeingCarried()
    {
        Play.Start(floor: 3);
        Animation ticking = Play.Get<Animation>("Floor3/Clock");
        // A tap plays the clock's ticking and sound for about two seconds: still playing at 1.9
        // and stopped by 2.1.
        Play.Touch(TouchPhase.Began, Play.ScreenOf("Floor3/Clock"));
        Play.Touch(TouchPhase.Ended, Play.ScreenOf("Floor3/Clock"));
        Host.Run(1.9f);
        Assert.True(ticking.isPlaying && Play.Get<AudioSource>("Floor3/Clock").isPlaying);
        Host.Run(0.2f);
        Assert.False(ticking.isPlaying || Play.Get<AudioSource>("Floor3/Clock").isPlaying);

        AudioSource guitar = Play.Get<AudioSource>("Floor3/Guitar");
        // The guitar stays under Floor3 but turns to 70 degrees and plays at full volume with
        // particles; dropped elsewhere, it goes silent.
        Put("Floor3/Guitar", "Musician/HandLeft", 0.25f);
        Assert.Equal(70, Play.Find("Floor3/Guitar").transform.eulerAngles.z, 1);
        Assert.True(guitar.isPlaying && guitar.volume == 1 && Emitting("Guitar/Particles"));
        Put("Floor3/Guitar", At(11, 0));
        Assert.False(guitar.volume > 0 || Emitting("Guitar/Particles"));

        Heli heli = Play.Get<Heli>("Floor3/Heli");
        Transform rotor = Play.Find("Heli/Rotor").transform;
        // Carrying the heli spins the rotor, starts the engine and shows white; released in the
        // air, it sinks one unit in the first second, then lands within 0.03 of resting on floor
        // 3's ground, with all three reset.
        Play.Touch(TouchPhase.Began, Play.ScreenOf("Floor3/Heli"));
        Play.Touch(TouchPhase.Moved, At(15, 0.5f));
        Host.Run(0.2f);
        Assert.NotEqual(0, rotor.eulerAngles.z);
        Assert.True(heli.engineAudio.isPlaying && heli.white.activeSelf);
        Play.Touch(TouchPhase.Ended, At(15, 0.5f));
        float high = heli.transform.position.y;
        Host.Run(1);
        Assert.Equal(high - 1, heli.transform.position.y, 2);   // drifts down
        Assert.True(Host.RunUntil(() => !heli.droping, 5));
        Assert.InRange(heli.transform.position.y, Scene.Ground(3) - 0.03f - Play.Get<Dragable>("Floor3/Heli").bottom, Scene.Ground(3) - Play.Get<Dragable>("Floor3/Heli").bottom);
        Assert.Equal(0, rotor.eulerAngles.z);
        Assert.False(heli.engineAudio.isPlaying || heli.white.activeSelf);

        Play.Start();
        GameObject[] grass = Host.Objects.Where(o => o.name == "grass").ToArray();
        ParticleSystem cut = Play.Get<ParticleSystem>("Mower/Particles");
        // The mower cuts the first two grass objects but not the third, and the cut rate jumps to
        // 100, then drops to 15 after 0.6 seconds.
        Play.Drag(Play.ScreenOf("Floor0/Mower"), At(14, Scene.Ground(0) + 0.4f));
        Assert.True(grass[0] == null && grass[1] == null && grass[2] != null);
        Assert.Equal(100, cut.emission.rate.constant);
        Host.Run(0.6f);
        Assert.Equal(15, cut.emission.rate.constant);
    }

    [Fact]
    public void CarriedFillablesPourIntoAGlass()
    {
        Play.Start(floor: 2);
        Glass glass = Play.Get<Glass>("Floor2/Glass"), bottle = Play.Get<Glass>("Floor2/Bottle");
        Transform tap = Play.Find("Floor2/Tap").transform;
        // Held 0.3 below the tap, the glass takes 24 to 27 units of the tap's colour in half a
        // second.
        Play.Touch(TouchPhase.Began, Play.ScreenOf("Floor2/Glass"));
        Play.Touch(TouchPhase.Moved, At(tap.position.x, tap.position.y - 0.3f));
        Host.Run(0.5f);
        Assert.InRange(glass.amount, 24, 27);   // water from the tap
        Assert.Equal(Play.Get<Glass>("Floor2/Tap").color, glass.color);
        Play.Touch(TouchPhase.Ended, At(tap.position.x, tap.position.y - 0.3f));
        Host.Run(1);

        float inGlass = glass.amount;
        Play.Touch(TouchPhase.Began, Play.ScreenOf("Floor2/Bottle"));
        // Picked up, the bottle tips to 120 degrees without spilling; it pours only when held
        // under the glass's Mouth.
        Host.Run(0.5f);
        Assert.Equal(120, bottle.transform.eulerAngles.z, 1);   // tipped to spill
        Assert.Equal(inGlass, glass.amount);
        Vector3 mouth = Play.Find("Glass/Mouth").transform.position;
        Play.Touch(TouchPhase.Moved, At(mouth.x, mouth.y - 0.3f));
        Host.Run(0.5f);
        Assert.InRange(glass.amount - inGlass, 24, 27);
        // The bottle starts with 60, so what it keeps is 60 minus what the glass gained.
        Assert.Equal(60 - (glass.amount - inGlass), bottle.amount, 3);
        Play.Touch(TouchPhase.Ended, At(mouth.x, mouth.y - 0.3f));
        Host.Run(1);

        // A glass with an active zone fills where the zone's offset puts it.
        var zone = new GameObject("Zone").AddComponent<CircleCollider2D>();
        // Parented to the glass, centred on it and offset one unit up, the zone is the point that
        // has to reach the tap.
        zone.transform.parent = glass.transform;
        zone.transform.position = glass.transform.position;
        zone.offset = new Vector2(0, 1);
        zone.radius = 0.1f;
        Play.Get<Dragable>("Floor2/Glass").activeZone = zone;
        inGlass = glass.amount;
        Play.Touch(TouchPhase.Began, Play.ScreenOf("Floor2/Glass"));
        // 1.3 below the tap places the zone, one unit above the pivot, 0.3 below it, the spot of
        // the first fill.
        Play.Touch(TouchPhase.Moved, At(tap.position.x, tap.position.y - 1.3f));
        Host.Run(0.5f);
        Assert.InRange(glass.amount - inGlass, 24, 27);
    }
}
