// The house scene as the Unity scene holds it: every object the game's jobs need, with the names,
// child paths, fields, colliders, tags and layers the scripts look up, and the scene's own wiring
// (UI buttons' onClick). Sprites and sounds are blank placeholders (the art is missing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MailChimp;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityHost;

public static class Scene
{
    /// <summary>
    /// The height of one floor. Floor f sits at -(3 - f) * Step, so floor 3 is at 0 and floor 0 at
    /// -20.4, which is also the main camera's starting height.
    /// </summary>
    public const float Step = 6.8f;
    /// <summary>
    /// One 1x1 sprite shared by every Pic; each HUD button also uses it as its active sprite.
    /// </summary>
    static readonly Sprite blank = Sprite.Create(new Texture2D(1, 1) { name = "blank" }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));

    /// <summary>
    /// Passes BuildObjects to Host.Load as a delegate. Program calls this once, before the first
    /// command.
    /// </summary>
    public static void Build() => Host.Load(BuildObjects);

    // The world line of floor f's ground (floor 0 is the bottom one, floor 3 the top).
    public static float Ground(int f) => -(3 - f) * Step - 2.5f;

    /// <summary>
    /// The parent is set before the position, so every x, y, z given to Obj, Pic and the helpers
    /// built on them is a world position, not an offset from the parent.
    /// </summary>
    static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, float z = 0)
    {
        var g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.position = new Vector3(x, y, z);
        return g;
    }

    /// <summary>
    /// Pic is Obj plus a SpriteRenderer showing the blank sprite. Its z defaults to 0.5; smaller z
    /// values are nearer the cameras, which stand at z -10.
    /// </summary>
    static GameObject Pic(string name, Transform parent, float x, float y, float z = 0.5f)
    {
        GameObject g = Obj(name, parent, x, y, z);
        g.AddComponent<SpriteRenderer>().sprite = blank;
        return g;
    }

    /// <summary>
    /// Size and offset are local to the object. The offset lets one object carry two colliders in
    /// different places, as the fridge and the drawer do.
    /// </summary>
    static BoxCollider2D Collider(GameObject g, float w, float h, float ox = 0, float oy = 0)
    {
        var c = g.AddComponent<BoxCollider2D>();
        c.size = new Vector2(w, h);
        c.offset = new Vector2(ox, oy);
        return c;
    }

    static AudioClip Clip(string name) => new AudioClip { name = name };
    static AudioSource Audio(GameObject g) => g.AddComponent<AudioSource>();
    /// <summary>
    /// The particles live on a child named Particles at z -0.5. Setting enabled on the emission
    /// module value writes through to the system, as Unity's module structs do.
    /// </summary>
    static ParticleSystem Particles(Transform parent, float x, float y, bool emitting = true)
    {
        var p = Obj("Particles", parent, x, y, -0.5f).AddComponent<ParticleSystem>();
        var emission = p.emission;
        emission.enabled = emitting;
        return p;
    }

    /// <summary>
    /// Reaches public and non-public instance fields alike. If the type lacks the named field,
    /// GetField returns null and SetValue throws NullReferenceException, which stops the build.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    // A surface items fall onto.
    static GameObject Surface(string name, Transform parent, float x, float top, float w)
    {
        // The collider is 0.5 high and centred 0.25 below top, so its upper edge lies exactly on
        // top. For Ground(0) = -22.9, it spans -23.4 to -22.9. The DropArea tag marks it as a
        // place to drop items.
        GameObject g = Obj(name, parent, x, top - 0.25f, 1);
        Collider(g, w, 0.5f);
        g.tag = "DropArea";
        return g;
    }

    // A dragable item of w by h standing on the line y.
    static Dragable Item(string name, Transform parent, float x, float y, float w, float h, string id)
    {
        // The centre is raised by h / 2 so the bottom rests on y, and z -1 puts the item in front
        // of the 0.5 scenery. AutoSetup runs last, once the collider, id and scaleOnPress are set.
        GameObject g = Pic(name, parent, x, y + h / 2, -1);
        Collider(g, w, h);
        var d = g.AddComponent<Dragable>();
        d.id = id;
        d.scaleOnPress = 1.1f;
        d.AutoSetup();
        return d;
    }

    // A box whose items stand on the line y, taking them through a Holder collider below that line.
    static Box Holder(GameObject g, float w, float h, params string[] ids)
    {
        // The collider is shifted down by h / 2 so its top edge lies on the object's line.
        // KeyHolder at g + 2.5 with h 0.2 covers g + 2.3 to g + 2.5. box.width is 80% of the
        // collider width, and with no ids given the array is empty.
        Collider(g, w, h, 0, -h / 2);
        g.AddComponent<ObjectType>().type = ColliderType.Holder;
        var box = g.AddComponent<Box>();
        box.width = w * 0.8f;
        box.ids = ids;
        return box;
    }

    /// <summary>
    /// The Fluid picture sits at z -1.01, just in front of the item at -1. The Mouth collider is
    /// typed Glass and sits 0.3 above the item's centre at z -0.99.
    /// </summary>
    static Glass Fillable(Dragable d, Color color, float amount)
    {
        var glass = d.gameObject.AddComponent<Glass>();
        glass.fluid = Pic("Fluid", d.transform, d.transform.position.x, d.transform.position.y, -1.01f).GetComponent<SpriteRenderer>();
        glass.color = color;
        glass.amount = amount;
        GameObject mouth = Obj("Mouth", d.transform, d.transform.position.x, d.transform.position.y + 0.3f, -0.99f);
        Collider(mouth, 0.4f, 0.3f);
        mouth.AddComponent<ObjectType>().type = ColliderType.Glass;
        return glass;
    }

    /// <summary>
    /// Passing false to SetParent keeps the local values, and a null parent makes a root. x and y
    /// become the anchored position; w and h become the size.
    /// </summary>
    static GameObject UI(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 40)
    {
        var g = new GameObject(name);
        var rect = g.AddComponent<RectTransform>();
        rect.SetParent(parent, false);
        rect.anchoredPosition = new Vector2(x, y);
        rect.sizeDelta = new Vector2(w, h);
        return g;
    }

    static Text Label(string name, Transform parent, string text = "", float y = 0, float h = 40)
    {
        Text t = UI(name, parent, 0, y, 600, h).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// A listener is added only when one is passed, so buttons built without one have no listener
    /// from the scene.
    /// </summary>
    static UnityEngine.UI.Button UIButton(string name, Transform parent, UnityAction onClick = null, float x = 0, float y = 0)
    {
        var b = UI(name, parent, x, y).AddComponent<UnityEngine.UI.Button>();
        b.gameObject.AddComponent<Image>();
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    // A touch button on the HUD (the project's Button, reached through TouchManager).
    static global::Button HudButton(string name, Transform parent, float x, float y)
    {
        // Built as a world object with a 1.2 square collider near the HUD camera's x, not as a UI
        // element. Its child image shows the blank sprite.
        GameObject g = Obj(name, parent, x, y);
        Collider(g, 1.2f, 1.2f);
        g.layer = 5;
        var b = g.AddComponent<global::Button>();
        b.image = Pic("image", g.transform, x, y);
        b.ActiveSprite = blank;
        // A second texture named "inactive" keeps the inactive sprite apart from the shared blank
        // one.
        b.InactiveSprite = Sprite.Create(new Texture2D(1, 1) { name = "inactive" }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        // The id is the object's name, such as up_button.
        b.id = name;
        return b;
    }

    static void BuildObjects()
    {
        // First in the script execution order: its Start sets the remote config defaults that
        // other scripts read in theirs (LocalizedTextReplaceNumber).
        new GameObject("RemoteConfig").AddComponent<InitRemoteConfig>();
        // Root holds both cameras, the house and the character table, so their paths begin with
        // "Root/".
        GameObject root = new GameObject("Root");
        // x 8.5 is the middle of the 34-wide floors, which span -8.5 to 25.5. y -20.4 is floor 0's
        // level.
        GameObject mainCamera = Obj("Main Camera", root.transform, 8.5f, -20.4f, -10);
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<ZoomManager>();
        // At x 1000, the HUD camera looks at an area far to the right of the house, which is why
        // every HUD piece is placed near x 1000.
        GameObject hud = Obj("Hud Camera", root.transform, 1000, 0, -10);
        hud.AddComponent<Camera>();
        hud.AddComponent<TouchManager>();

        // Moving on House is limited to 0 to 17 across and 3 * Step = 20.4 up, the distance from
        // floor 0 to floor 3.
        Moving moving = Obj("House", root.transform).AddComponent<Moving>();
        moving.commonAudioSource = Audio(mainCamera);
        moving.minimumH = 0;
        moving.maximumH = 17;
        moving.maximumV = 3 * Step;
        moving.floorDimensions = new Rect[4];
        var floors = new Transform[4];
        for (int f = 0; f < 4; f++)
        {
            // Each floor's origin is at -(3 - f) * Step. Its rect starts Step / 2 below that
            // origin and is Step - 1 = 5.8 high, so floor 0 covers y -23.8 to -18.0.
            floors[f] = Obj("Floor" + f, moving.transform, 0, -(3 - f) * Step).transform;
            // Items are carried at most 4.9 above the ground, within reach of the drop's ray (5).
            moving.floorDimensions[f] = new Rect(-8.5f, -(3 - f) * Step - Step / 2, 34, Step - 1);
            // The ground surface is 34 wide around x 8.5, covering the rect's full width from -8.5
            // to 25.5.
            Surface("Ground", floors[f], 8.5f, Ground(f), 34);
        }

        // The character table sits at the main camera's start point, z -4 in front of the house,
        // with its panel 3 below. It starts opened.
        GameObject chars = Obj("CharsTable", root.transform, 8.5f, -20.4f, -4);
        chars.AddComponent<CharacterSelect>().panel = Pic("Panel", chars.transform, 8.5f, -23.4f, -4);
        chars.GetComponent<CharacterSelect>().opened = true;
        moving.CharsTable = chars;

        // BuildHud must run before BuildGate, which finds PlayButton by name with GameObject.Find.
        BuildElevator(moving.transform);
        BuildHud(hud.transform);
        BuildGarage(floors[0]);
        BuildLivingRoom(floors[1]);
        BuildKitchen(floors[2]);
        BuildMusicRoom(floors[3]);
        BuildGate();
        BuildAds(hud.transform);
        BuildGrownUps();
        BuildPromotion(hud.transform, floors[3]);
        BuildDownloads(floors[0]);

        GameObject reporter = new GameObject("Reporter");
        reporter.AddComponent<Reporter>();
        reporter.AddComponent<ReporterGUI>();
    }

    static void BuildElevator(Transform house)
    {
        // The elevator hangs off House at x -4, left of the floors. Its cabin starts at y -20.4,
        // floor 0's level, and the two doors are cabin children 0.4 to each side at z 0.7, in
        // front of it.
        GameObject elevator = Obj("Elevator", house, -4, 0, 0.8f);
        var lift = elevator.AddComponent<LiftasManager>();
        lift.cabin = Pic("Cabin", elevator.transform, -4, -20.4f, 0.8f).transform;
        lift.leftDoor = Pic("LeftDoor", lift.cabin, -4.4f, -20.4f, 0.7f).transform;
        lift.rightDoor = Pic("RightDoor", lift.cabin, -3.6f, -20.4f, 0.7f).transform;
    }

    static void BuildHud(Transform hud)
    {
        // The up and down buttons share x 1007.5, at 1.2 above and below the HUD camera's centre
        // line.
        HudButton("up_button", hud, 1007.5f, 1.2f);
        HudButton("down_button", hud, 1007.5f, -1.2f).SetActive(false);
        // Record and PlayButton sit 2.5 apart along the HUD's bottom. Record also gets
        // Playcecorded.
        HudButton("Record", hud, 992.5f, -3.8f).gameObject.AddComponent<Playcecorded>();
        HudButton("PlayButton", hud, 995, -3.8f);
    }

    static void BuildGarage(Transform floor)
    {
        // g is floor 0's ground, -22.9, and the garage is placed relative to it.
        float g = Ground(0);
        // The hook takes only the id "key", which is the id the Key item carries.
        Box hook = Holder(Obj("KeyHolder", floor, 1, g + 2.5f, 0.6f), 0.8f, 0.2f, "key");
        hook.gameObject.AddComponent<KeyHolder>();
        Item("Key", floor, 3, g, 0.5f, 0.3f, "key").gameObject.AddComponent<Key>();
        Pic("Car", floor, 6.5f, g + 1, 0.9f);
        Pic("car_key_place", floor, 6, g + 1.2f, 0.8f).AddComponent<Blink>();

        // The mower's particles are its child, so they move with it.
        Dragable mower = Item("Mower", floor, 10, g, 1.2f, 0.8f, "mower");
        mower.gameObject.AddComponent<Grass>().particles = Particles(mower.transform, 10, g);
        // Makes three grass patches at x 12.5, 14 and 15.5. Each is a 1.2 by 1.5 collider typed
        // TriggerArea with a TrigerArea script.
        for (int i = 0; i < 3; i++)
        {
            GameObject grass = Pic("grass", floor, 12.5f + 1.5f * i, g + 0.5f, 0.8f);
            Collider(grass, 1.2f, 1.5f);
            grass.AddComponent<ObjectType>().type = ColliderType.TriggerArea;
            grass.AddComponent<TrigerArea>();
        }
        // The Cloud and Windmill are placed at world y -17.5 and -18, above floor 0's ground, far
        // back at z 2 and 1.5.
        Pic("Cloud", floor, 4, -17.5f, 2).AddComponent<Cloud>();
        Pic("Windmill", floor, 16, -18, 1.5f).AddComponent<Rotate>();
    }

    static void BuildLivingRoom(Transform floor)
    {
        float g = Ground(1);
        // The fire object is both the Fire and a Holder that takes only logs, with its collider
        // top at g + 0.4. The two flames stand 0.5 higher.
        GameObject fireplace = Obj("Fire", floor, 2, g + 0.4f, 0.5f);
        Fire fire = fireplace.AddComponent<Fire>();
        Holder(fireplace, 1.6f, 0.4f, "log");
        fire.fires = new[] { Pic("Flame1", fireplace.transform, 1.6f, g + 0.9f), Pic("Flame2", fireplace.transform, 2.4f, g + 0.9f) };
        fire.maxSize = 2;
        // Three logs stand at x 4.5, 5.3 and 6.1. All share the id "log", so any of them fits the
        // fire.
        for (int i = 0; i < 3; i++) Item("Log" + i, floor, 4.5f + 0.8f * i, g, 0.7f, 0.25f, "log");

        GameObject easelObject = Pic("Easel", floor, 10, g + 2.5f, 0.6f);
        Collider(easelObject, 3, 2.5f);
        Easel easel = easelObject.AddComponent<Easel>();
        easel.paper = Obj("Paper", easelObject.transform, 10, g + 2.5f, 0.55f).transform;
        // The Line starts at x -100, outside every floor's -8.5 to 25.5 span.
        easel.line = Pic("Line", floor, -100, g, 0.5f).transform;
        easel.audioS = Audio(easelObject);
        easel.particle = Particles(easelObject.transform, 10, g + 2.5f);
        easel.selectAudio = Clip("select");
        Color[] colors = { Color.red, Color.blue, Color.green, new Color(1, 0.8f, 0) };
        easel.colorsList = new ColorSelector[colors.Length];
        // Makes one 0.6 by 0.5 pencil per colour as children of the easel, at x 8.8, 9.6, 10.4 and
        // 11.2. Each ColorSelector's index matches its colour's index in colors.
        for (int i = 0; i < colors.Length; i++)
        {
            GameObject pencil = Pic("Color" + i, easelObject.transform, 8.8f + 0.8f * i, g + 0.6f, 0.4f);
            Collider(pencil, 0.6f, 0.5f);
            easel.colorsList[i] = pencil.AddComponent<ColorSelector>();
            easel.colorsList[i].color = colors[i];
        }
    }

    static void BuildKitchen(Transform floor)
    {
        float g = Ground(2);
        // The fridge is drawn at z -1.5, in front of the items at -1. It carries two colliders: a
        // closed one, 2 by 4 and centred, and an open one, 1 by 4 and shifted 1.5 right, where the
        // open doors picture sits.
        GameObject fridgeObject = Pic("Fridge", floor, 0.5f, g + 2, -1.5f);
        var doors = fridgeObject.AddComponent<BoxDoors>();
        doors.closeCollider = Collider(fridgeObject, 2, 4);
        doors.openCollider = Collider(fridgeObject, 1, 4, 1.5f);
        doors.closedDoors = Pic("ClosedDoors", fridgeObject.transform, 0.5f, g + 2, -1.6f);
        doors.openDoors = Pic("OpenDoors", fridgeObject.transform, 2, g + 2, -1.6f);
        // Both shelves are Holders with no ids. Their lines are g + 2.5 and g + 0.8, and allboxes
        // lists them.
        Box top = Holder(Obj("ShelfTop", fridgeObject.transform, 0.5f, g + 2.5f, -0.5f), 1.8f, 0.2f);
        Box bottom = Holder(Obj("ShelfBottom", fridgeObject.transform, 0.5f, g + 0.8f, -0.5f), 1.8f, 0.2f);
        doors.allboxes = new[] { top, bottom };
        // The apple and orange share the top shelf, 0.4 to each side of its centre. The lemon sits
        // on the bottom shelf.
        Fruit("Apple", floor, top, -0.4f, Color.red);
        Fruit("Orange", floor, top, 0.4f, new Color(1, 0.6f, 0));
        Fruit("Lemon", floor, bottom, 0, new Color(1, 0.92f, 0.016f));
        var fridge = fridgeObject.AddComponent<Fridge>();
        // The fridge particles start with emission off.
        fridge.particles = Particles(fridgeObject.transform, 0.5f, g + 4, false);
        fridge.startClip = Clip("fridge");

        GameObject juicer = Pic("JuiceMachine", floor, 4, g + 2.2f, 0.5f);
        // The juicer takes only the id "fruit".
        Box juicerBox = Holder(juicer, 1, 0.3f, "fruit");
        juicerBox.destinationRotation = Vector3.zero;
        Audio(juicer);
        Particles(juicer.transform, 4, g + 1.4f);
        // The glass holder below the juicer takes a glass or a bottle, one at a time. JuiceMachine
        // reaches it through holder.
        Box juiceHolder = Holder(Obj("GlassHolder", floor, 4, g + 0.2f, 0.5f), 0.8f, 0.2f, "glass", "bottle");
        juiceHolder.capacity = 1;
        var juiceMachine = juicer.AddComponent<JuiceMachine>();
        juiceMachine.holder = juiceHolder;
        GameObject juiceButton = Pic("JuiceButton", juicer.transform, 4.6f, g + 2.6f, 0.4f);
        Collider(juiceButton, 0.3f, 0.3f);
        juiceButton.AddComponent<JuiceMashineClick>().jm = juiceMachine;
        // An empty glass with white fluid. Its id "glass" fits both the juice holder and the cup
        // holder.
        Fillable(Item("Glass", floor, 2.8f, g, 0.5f, 0.7f, "glass"), Color.white, 0);
        Dragable bottle = Item("Bottle", floor, 5.6f, g, 0.4f, 1, "bottle");
        // The bottle carries the rotateCCForSpill tag and starts with amount 60 of light blue
        // fluid.
        bottle.tags = new[] { ItemTag.rotateCCForSpill };
        Fillable(bottle, new Color(0.6f, 0.8f, 1), 60);

        GameObject coffee = Pic("CoffeeMachine", floor, 7.5f, g + 1.5f, 0.5f);
        var coffeeMachine = coffee.AddComponent<CoffeMashine>();
        coffeeMachine.waterflow = Pic("Waterflow", coffee.transform, 7.5f, g + 1.4f, 0.45f);
        // The flow starts 0.1 high, the same value as defScale.
        coffeeMachine.waterflow.transform.localScale = new Vector3(1, 0.1f, 1);
        coffeeMachine.endpos = new Vector3(0, -0.9f, 0);
        coffeeMachine.defScale = 0.1f;
        coffeeMachine.endScale = 1;
        coffeeMachine.color = new Color32(110, 60, 20, 255);
        coffeeMachine.audioS = Audio(coffee);
        // The cup holder is a child of the coffee machine and takes one item with the id "glass".
        Box cupHolder = Holder(Obj("CupHolder", coffee.transform, 7.5f, g + 0.2f, 0.5f), 0.8f, 0.2f, "glass");
        cupHolder.capacity = 1;
        GameObject coffeeButton = Pic("CoffeeButton", coffee.transform, 8.1f, g + 2.2f, 0.4f);
        Collider(coffeeButton, 0.3f, 0.3f);
        coffeeButton.AddComponent<CofeeClick>().jm = coffeeMachine;
        // The cup also has the id "glass", so both holders accept it just as they accept the
        // glass.
        Fillable(Item("Cup", floor, 9, g, 0.5f, 0.6f, "glass"), Color.white, 0);

        // The tap's collider is typed Water, and its Glass has capacity and amount both set to
        // 1000000.
        GameObject tap = Pic("Tap", floor, 9.5f, g + 2.8f, 0.6f);
        Collider(tap, 0.6f, 0.8f);
        tap.AddComponent<ObjectType>().type = ColliderType.Water;
        Glass water = tap.AddComponent<Glass>();
        water.fluid = Pic("Water", tap.transform, 9.5f, g + 2.6f, 0.6f).GetComponent<SpriteRenderer>();
        water.capacity = water.amount = 1000000;
        water.color = new Color(0.6f, 0.8f, 1);

        GameObject stove = Pic("Kaitlente", floor, 11, g + 1, 0.5f);
        // The stove plate takes a pot or the teapot, one at a time.
        Box plate = Holder(stove, 1.2f, 0.3f, "pot", "teapot");
        plate.capacity = 1;
        Audio(stove);
        Kaitlente kaitlente = stove.AddComponent<Kaitlente>();
        kaitlente.fire = Pic("Flame", stove.transform, 11, g + 0.8f, 0.45f).GetComponent<SpriteRenderer>();
        Particles(stove.transform, 11, g + 1.8f, false);
        // The pot is a box (the stove listens to it); its Holder collider, the inside, lies behind it.
        Dragable pot = Item("Pot", floor, 12.6f, g, 1, 0.6f, "pot");
        // The inside collider is 0.8 by 0.1, with its top 0.2 above the pot's base. It sits at z
        // -0.95, behind the pot at -1.
        GameObject inside = Obj("Inside", pot.transform, 12.6f, g + 0.2f, -0.95f);
        Collider(inside, 0.8f, 0.1f, 0, -0.05f);
        inside.AddComponent<ObjectType>().type = ColliderType.Holder;
        Box potBox = pot.gameObject.AddComponent<Box>();
        // 0.64 is 80% of the 0.8 inside collider, the same ratio Holder uses. The pot takes fruit
        // and sausages.
        potBox.width = 0.64f;
        potBox.ids = new[] { "fruit", "sausage" };
        Dragable teapot = Item("TeaPot", floor, 13.8f, g, 0.8f, 0.7f, "teapot");
        TeaPot tp = teapot.gameObject.AddComponent<TeaPot>();
        tp.particles = Particles(teapot.transform, 13.8f, g + 0.9f, false);
        tp.audioS = Audio(teapot.gameObject);

        // Left of the HUD's down button, which would cover what lies on it.
        GameObject grill = Pic("Grilis", floor, 15, g + 1, 0.5f);
        // The grill is a Holder with no ids.
        Holder(grill, 1.4f, 0.3f);
        Audio(grill);
        Particles(grill.transform, 15, g + 1.6f, false);
        grill.AddComponent<Grilis>();
        Item("Sausage", floor, 17, g, 0.6f, 0.2f, "sausage");

        // The cabinet's two colliders are the same size. The open one is shifted 1.2 right, the
        // same distance as openPosition.
        GameObject cabinet = Obj("Drawer", floor, 19.5f, g + 1.2f, 0.5f);
        Drawer drawer = cabinet.AddComponent<Drawer>();
        drawer.closeColider = Collider(cabinet, 1.4f, 0.5f);
        drawer.openColider = Collider(cabinet, 1.4f, 0.5f, 1.2f);
        drawer.closePosition = Vector3.zero;
        drawer.openPosition = new Vector3(1.2f, 0, 0);
        drawer.drawer = Pic("DrawerBox", cabinet.transform, 19.5f, g + 1.2f, 0.5f);
        // The drawer box is a Holder whose collider is switched off right away, so it starts
        // disabled.
        Holder(drawer.drawer, 1.2f, 0.3f);
        drawer.drawer.GetComponent<Collider2D>().enabled = false;
        Audio(cabinet);
        drawer.openAudio = Clip("drawer_open");
        drawer.closeAudio = Clip("drawer_close");
    }

    static void Fruit(string name, Transform floor, Box shelf, float dx, Color color)
    {
        // The fruit stands on the shelf's line at the shelf's x plus dx, and is added to
        // shelf.list.
        Dragable fruit = Item(name, floor, shelf.transform.position.x + dx, shelf.transform.position.y, 0.4f, 0.4f, "fruit");
        fruit.color = color;
        shelf.list.Add(fruit.transform);
    }

    static void BuildMusicRoom(Transform floor)
    {
        float g = Ground(3);
        // The drum's collider top is at g + 1, where DrumBox sits, and that box holds one item.
        GameObject drumObject = Pic("Drum", floor, 1, g + 0.5f, 0.5f);
        Collider(drumObject, 1.2f, 1);
        Drum drum = drumObject.AddComponent<Drum>();
        drum.box = Holder(Obj("DrumBox", drumObject.transform, 1, g + 1, 0.6f), 1.2f, 0.2f);
        drum.box.capacity = 1;
        drum.clip = Clip("drum");
        drum.toScale = new Vector3(1.15f, 0.85f, 1);
        drum.toMove = new Vector3(0, 0.1f, 0);

        GameObject player = Pic("CdPlayer", floor, 4, g + 0.8f, 0.5f);
        // The CD player takes only the id "cd". Arm is its hand.
        Holder(player, 1, 0.3f, "cd");
        CdPlayer cdPlayer = player.AddComponent<CdPlayer>();
        cdPlayer.hand = Pic("Arm", player.transform, 4.5f, g + 0.9f, 0.45f).transform;
        cdPlayer.audioS = Audio(player);
        // The rack's top at g + 1 is the line the three discs stand on, at x 5.9, 6.5 and 7.1, all
        // within its span of 5.6 to 7.4. Each disc is listed in the Discs BoxWithItems and has its
        // own melody clip.
        Surface("CdRack", floor, 6.5f, g + 1, 1.8f);
        cdPlayer.cdBox = Obj("Discs", floor, 6.5f, g + 1).AddComponent<BoxWithItems>();
        for (int i = 0; i < 3; i++)
        {
            Dragable disc = Item("Disc" + i, floor, 5.9f + 0.6f * i, g + 1, 0.4f, 0.4f, "cd");
            disc.gameObject.AddComponent<Cd>().melody = Clip("melody" + i);
            cdPlayer.cdBox.list.Add(disc.gameObject);
        }

        GameObject musician = Pic("Musician", floor, 9, g + 1, 0.9f);
        // The two hands are DropArea surfaces at g + 1.2, 1 apart, and children of the musician.
        Surface("HandLeft", musician.transform, 8.5f, g + 1.2f, 0.5f);
        Surface("HandRight", musician.transform, 9.5f, g + 1.2f, 0.5f);
        Dragable guitar = Item("Guitar", floor, 11, g, 0.5f, 1.2f, "guitar");
        Guitar guitarScript = guitar.gameObject.AddComponent<Guitar>();
        // Its tune loops from the start, silent until the guitar is in a hand.
        guitarScript.sourse = Audio(guitar.gameObject);
        guitarScript.sourse.loop = true;
        guitarScript.sourse.volume = 0;
        guitarScript.sourse.Play();
        guitarScript.particles = Particles(guitar.transform, 11, g + 1);

        Dragable clock = Item("Clock", floor, 13, g, 0.6f, 0.8f, "clock");
        clock.gameObject.AddComponent<Animation>();
        Clock clockScript = clock.gameObject.AddComponent<Clock>();
        // The Pendulum and the helicopter's Rotor sit at z -1.01, just in front of their items.
        clockScript.clokcSprite = Pic("Pendulum", clock.transform, 13, g + 0.3f, -1.01f).transform;
        clockScript.audioS = Audio(clock.gameObject);

        Dragable heli = Item("Heli", floor, 15, g, 1, 0.5f, "heli");
        Heli heliScript = heli.gameObject.AddComponent<Heli>();
        heliScript.wing = Pic("Rotor", heli.transform, 15, g + 0.5f, -1.01f).transform;
        heliScript.white = Pic("Smoke", heli.transform, 15, g - 0.1f, -1.01f);
        heliScript.engineAudio = Audio(heli.gameObject);

        // The window sits at world y 1.5, which is 4 above floor 3's ground at -2.5. Its collider
        // carries the Over tag.
        GameObject window = Pic("Window", floor, 3, 1.5f, 2);
        Collider(window, 2, 1.5f);
        window.tag = "Over";
        Pic("Cloud", floor, 3, 2.5f, 1.9f).AddComponent<Cloud>();
        Pic("Fan", floor, 8, 3, 1.5f).AddComponent<Fan>();
        Pic("FanBlades", floor, 8, 3.2f, 1.4f).AddComponent<Rotate>();
    }

    static void BuildGate()
    {
        GameObject canvas = new GameObject("GateCanvas");
        GameObject gate = UI("KidLock2", canvas.transform);
        KidLock2 kidLock = gate.AddComponent<KidLock2>();
        // Questions and answers pair up by index, so "What is 7 + 5?" expects "12".
        kidLock.m_Questions = new[] { "What is 7 + 5?", "What is 9 + 9?", "What is 6 x 4?", "What is 30 - 13?" };
        kidLock.m_Answers = new[] { "12", "18", "24", "17" };
        kidLock.m_PlayButton = GameObject.Find("PlayButton").GetComponent<global::Button>();
        kidLock.m_Fade = UI("Fade", gate.transform, 0, 0, 1920, 1080).AddComponent<Image>();
        // The fade starts fully transparent.
        kidLock.m_Fade.color = new Color(0, 0, 0, 0);
        GameObject panel = UI("Panel", gate.transform, 0, 500, 800, 600);
        panel.AddComponent<TweenAnchorPosition>().enabled = false;
        // Builds keys 1 to 9 in a 3 by 3 grid. x is -120, 0 or 120 from (i - 1) % 3, and y is 100,
        // 0 or -100 by row, so "5" lands at 0, 0 and "9" at 120, -100. None gets a listener.
        for (int i = 1; i <= 9; i++) UIButton(i.ToString(), panel.transform, null, (i - 1) % 3 * 120 - 120, 100 - (i - 1) / 3 * 100);
        Label("QuestionText", panel.transform, "", 240);
        Label("AnswerText", panel.transform, "", 180);
        UIButton("Back", panel.transform, null, -340, 240);
        UIButton("BackgroundBack", panel.transform, null, 0, -260);
    }

    static void BuildAds(Transform hud)
    {
        GameObject adsObject = new GameObject("Ads");
        adsObject.AddComponent<AdsInitialize>();
        adsObject.AddComponent<CrossPromoteVideo>();

        GameObject kidLock = new GameObject("KidLock");
        kidLock.AddComponent<KidLock>();
        // The KidLock object starts inactive. The ads button reaches it through m_KidLock.
        kidLock.SetActive(false);
        global::Button adsHudButton = HudButton("AdsButton", hud, 992.5f, 3.8f);
        adsHudButton.gameObject.AddComponent<AdsButton>().m_KidLock = kidLock.GetComponent<KidLock>();
        // Online and Offline overlay the ads button 0.1 in front. The controller lists them as its
        // available and unavailable objects.
        GameObject online = Pic("Online", adsHudButton.transform, 992.5f, 3.8f, -0.1f);
        GameObject offline = Pic("Offline", adsHudButton.transform, 992.5f, 3.8f, -0.1f);

        // A root canvas, 1920 by 1080. The floor banner and the all banner sit at x -400 and 400
        // under Locks, which the controller lists as one object to deactivate.
        GameObject canvas = UI("AdsCanvas", null, 0, 0, 1920, 1080);
        AdsController controller = canvas.AddComponent<AdsController>();
        GameObject locks = UI("Locks", canvas.transform);
        MoveBanner floorBanner = UI("UnlockFloor", locks.transform, -400, 300).AddComponent<MoveBanner>();
        MoveBanner allBanner = UI("UnlockAll", locks.transform, 400, 300).AddComponent<MoveBanner>();
        Label("UnlockText", allBanner.transform, "Watch an ad and play everything for 20 minutes!").gameObject.AddComponent<LocalizedTextReplaceNumber>();
        controller.m_ObjectsToDeactivate.Add(locks);
        controller.m_UnlockFloorButtons = new[] { floorBanner };
        controller.m_UnlockAllButtons = new[] { allBanner };
        controller.m_AnimationObject = UI("UnlockAnimation", canvas.transform);
        // The unlock animation, lock animation and timer all start inactive. The timer's label is
        // m_Timer.
        controller.m_AnimationObject.SetActive(false);
        controller.m_LockAnimationObject = UI("LockAnimation", canvas.transform);
        controller.m_LockAnimationObject.SetActive(false);
        controller.m_TimerObject = UI("Timer", canvas.transform, 0, 480);
        controller.m_Timer = Label("Text", controller.m_TimerObject.transform);
        controller.m_TimerObject.SetActive(false);
        controller.m_AdsButtons.Add(adsHudButton.gameObject);
        controller.m_AvailableObjects.Add(online);
        controller.m_UnavailableObjects.Add(offline);
    }

    static void BuildGrownUps()
    {
        GameObject grownUpsObject = new GameObject("GrownUps");
        GrownUps grownUps = grownUpsObject.AddComponent<GrownUps>();
        // The grown-ups camera starts disabled.
        Obj("Camera", grownUpsObject.transform, 0, 100, -10).AddComponent<Camera>().enabled = false;
        // The panel sits at x 1244 inside the 1920-wide UI and starts inactive.
        GameObject panel = UI("Panel", UI("UI", grownUpsObject.transform, 0, 0, 1920, 1080).transform, 1244, 0, 1400, 1000);
        panel.AddComponent<TweenAnchorPosition>().enabled = false;
        panel.SetActive(false);
        Label("Title", panel.transform, "", 440);
        UIButton("Back", panel.transform, null, -640, 440);
        // SlideContent starts 0 high under the 1300 by 800 Scroll View. Its rows below are all
        // created at anchored position 0, 0.
        Transform content = UI("SlideContent", UI("Scroll View", panel.transform, 0, -40, 1300, 800).transform, 0, 0, 1300, 0).transform;
        Label("Text1", content, "", 0, 200);
        Label("Text2", content, "", 0, 200);
        for (int i = 1; i <= 4; i++) Label("Text", UI("HowToPlay" + i, content, 0, 0, 1300, 60).transform);
        Transform footer = UI("Footer", content, 0, 0, 1300, 60).transform;
        UIButton("Footer", footer);
        Label("Text", footer);
        Label("Instructions", content, "", 0, 120);
        UIButton("ButtonInstagram", UI("Instagram", content, 0, 0, 1300, 80).transform);
        UIButton("ButtonFacebook", UI("Facebook", content, 0, 0, 1300, 80).transform);
        Transform subscribe = UI("Subscribe", content, 0, 0, 1300, 120).transform;
        UI("InputSubscribe", subscribe).AddComponent<InputField>();
        Transform send = UIButton("ButtonSubscribe", subscribe).transform;
        // Makes one inactive label per SubscribeState value, named Text plus the value and showing
        // it.
        foreach (SubscribeState s in Enum.GetValues(typeof(SubscribeState))) Label("Text" + s, send, s.ToString()).gameObject.SetActive(false);

        // The JSON files are read from a Resources folder beside the program's binaries.
        // File.ReadAllText throws if either file is absent.
        string data = Path.Combine(AppContext.BaseDirectory, "Resources");
        grownUps.m_JsonData = new TextAsset(File.ReadAllText(Path.Combine(data, "GrownUpData.json")));
        grownUps.m_JsonDataFree = new TextAsset(File.ReadAllText(Path.Combine(data, "GrownUpDataFree.json")));
        MailchimpPlugin mailChimp = new GameObject("MailChimp").AddComponent<MailchimpPlugin>();
        mailChimp.m_ApiKey = "example-us1";
        mailChimp.m_ListId = "house-news";
        grownUps.m_MailChimp = mailChimp;
        // GrownUpsButton and ParentsButton are root UI buttons. Of the two, only ParentsButton
        // gets a listener here.
        grownUps.m_Button = UIButton("GrownUpsButton", null).gameObject;
        UIButton("ParentsButton", null, grownUps.SaveDialogOpen);
    }

    static void BuildPromotion(Transform hud, Transform musicRoom)
    {
        // One AppInfo is shared by the side banner, the more-apps icon and the push notification
        // script.
        var app = new AppInfo { AppName = "House", OS = "Android" };
        // Below the screen until the sign's tap slides it up into view, while the top bar slides up out of it.
        GameObject bannerObject = UI("SideBanner", null, 0, -1080, 1600, 800);
        SideBanner banner = bannerObject.AddComponent<SideBanner>();
        banner.m_Info = app;
        UI("Layout", bannerObject.transform).AddComponent<GridLayoutGroup>();
        GameObject template = UI("BannerTemplate", bannerObject.transform);
        Transform outline = UI("Outline", template.transform).transform;
        Label("AppName", outline);
        UI("Icon", outline).AddComponent<Image>();
        UIButton("Button", outline);
        UI("Mask", template.transform);
        // The banner template is built and then deactivated, and is kept in m_BannerReference.
        template.SetActive(false);
        banner.m_BannerReference = template;
        // Close calls the banner's HideBanners.
        UIButton("Close", bannerObject.transform, banner.HideBanners, 760, 360);
        GameObject topBar = UI("TopBar", UI("HudUI", null, 0, 0, 1920, 1080).transform, 0, 480, 1920, 120);
        SlideUIElements slide = bannerObject.AddComponent<SlideUIElements>();
        slide.m_Elements = new[] { (RectTransform)topBar.transform, (RectTransform)bannerObject.transform };
        // The offset of 0, 1080 equals the banner's starting depth below the screen, so shifting
        // by it brings the banner to y 0.
        slide.m_Offset = new Vector2(0, 1080);

        GameObject sign = Obj("SideBannerButton", musicRoom, 19.5f, 1.5f, 0.5f);
        // The sign's collider starts disabled, and its background and sign template start hidden.
        Collider(sign, 1.5f, 0.8f).enabled = false;
        SideBannerButton signs = sign.AddComponent<SideBannerButton>();
        signs.m_Banner = banner;
        Pic("Background", sign.transform, 19.5f, 1.5f, 0.55f).SetActive(false);
        GameObject signTemplate = Obj("Sign", sign.transform, 19.5f, 1.5f, 0.5f);
        Pic("Icon", signTemplate.transform, 19.1f, 1.5f, 0.45f);
        Obj("AppName", signTemplate.transform, 19.8f, 1.5f, 0.45f).AddComponent<TextMesh>();
        signTemplate.SetActive(false);
        signs.m_SignReference = signTemplate;

        // The icon uses its own SpriteRenderer as m_Sprite and sits at the HUD's top right, at
        // 1007.5, 3.8.
        GameObject icon = Pic("MoreAppsIcon", hud, 1007.5f, 3.8f);
        MoreAppsIcon moreApps = icon.AddComponent<MoreAppsIcon>();
        moreApps.m_DataUrl = "https://promo-backend.example/MoreAppsIcon";
        moreApps.m_Info = app;
        moreApps.m_Sprite = icon.GetComponent<SpriteRenderer>();
        // The window's canvas is drawn by the HUD camera, which also takes the touches of its entry's buttons.
        GameObject window = UI("MoreAppsWindow", hud, 0, 0, 1920, 1080);
        MoreAppsIOS store = moreApps.m_MoreAppsWindow = window.AddComponent<MoreAppsIOS>();
        store.m_FeaturedText = Label("Featured", window.transform, "", 460);
        store.m_Sprite = UI("MainBannerImage", window.transform, 0, 200, 1200, 400).AddComponent<Image>();
        GameObject entry = UI("MainBanner", window.transform, 0, -120, 1200, 160);
        store.m_MainBanner = entry.AddComponent<MoreAppsButton>();
        store.m_MainBanner.m_AppName = Label("AppName", entry.transform, "", 40);
        store.m_MainBanner.m_Description = Label("Description", entry.transform, "", -20);
        store.m_MainBanner.m_Icon = UI("Icon", entry.transform, -520, 0, 120, 120).AddComponent<Image>();
        // Open and WatchVideo are HUD touch buttons placed at world x 1002 and 998 under the
        // entry.
        store.m_MainBanner.m_Open = HudButton("Open", entry.transform, 1002, -2);
        store.m_MainBanner.m_WatchVideo = HudButton("WatchVideo", entry.transform, 998, -2);
        store.m_BannerTemplate = UIButton("BannerTemplate", UI("Apps", window.transform, 0, -380, 1800, 240).transform).gameObject;
        store.m_BannerTemplate.SetActive(false);
        // Close deactivates the window directly, and the window itself starts inactive.
        UIButton("Close", window.transform, () => window.SetActive(false), 900, 480);
        window.SetActive(false);

        GameObject push = new GameObject("PushNotification");
        CustomPushNotificationOpen pushScript = push.AddComponent<CustomPushNotificationOpen>();
        // PushBanner is both a RawImage and a UI Button, with a child Close button. It starts
        // inactive.
        GameObject pushBanner = UI("PushBanner", push.transform);
        pushBanner.AddComponent<RawImage>();
        UIButton("Close", pushBanner.transform);
        pushBanner.AddComponent<UnityEngine.UI.Button>();
        pushBanner.SetActive(false);
        // m_Info and m_Banner are written through Set, which also reaches non-public fields.
        Set(pushScript, "m_Info", app);
        Set(pushScript, "m_Banner", pushBanner.transform);
    }

    static void BuildDownloads(Transform garage)
    {
        new GameObject("GameData").AddComponent<GameData>().isAndroidFull = true;
        GameObject downloader = new GameObject("FileDownloader");
        // The image placer sits in the garage at world x 19, y -19.
        var placer = Obj("MoreAppsPlace", garage, 19, -19, 0.5f).AddComponent<ImagePlacer>();
        GameObject intro = new GameObject("Intro");
        var introButton = intro.AddComponent<MoreAppsButtonIntro>();
        introButton.moreAppsButton = UI("MoreAppsButton", intro.transform);
        introButton.moreAppsButton.SetActive(false);
        SpriteRenderer moreAppsImage = introButton.moreAppsButton.AddComponent<SpriteRenderer>();
        GameObject page = UI("GrownUpsPage", null);
        var manager = page.AddComponent<GrownUpsManager>();
        manager.title = Label("Title", page.transform);
        manager.content = Label("Content", page.transform);
        manager.content2 = Label("Content2", page.transform);
        manager.footer = Label("Footer", page.transform);
        manager.noInternetMessage = Label("NoInternet", page.transform, "No connection").gameObject;
        // The no-connection message starts hidden.
        manager.noInternetMessage.SetActive(false);

        var fromInternet = downloader.AddComponent<LoadFromInternet>();
        var locally = downloader.AddComponent<LoadLocaly>();
        FileDownloader fileDownloader = downloader.AddComponent<FileDownloader>();
        // Both loaders share the same placer, intro image and grown-ups manager. Only
        // LoadFromInternet gets the FileDownloader.
        fromInternet.imagePlacer = locally.imagePlacer = placer;
        fromInternet.moreAppsImage = locally.moreAppsImage = moreAppsImage;
        fromInternet.grownUpsStuffManager = locally.grownUpsStuffManager = manager;
        fromInternet.fileDownloader = fileDownloader;
    }
}
