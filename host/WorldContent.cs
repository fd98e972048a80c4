// Content of mainMenuScene, every map scene (one builder for all map ids), and the fighter, weapon, booster,
// balloon and benchmark prefabs (one builder for every id of a kind).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds every world scene and prefab through delegates registered with UnityStub.Engine: the main
/// menu scene, one scene per map id read from the built-in config XML, and one prefab builder per
/// fighter id, weapon and booster enum value, projectile type, plus the cloud, comic balloon and
/// benchmark. Each builder creates objects with Content and Point, wires the serialized fields the
/// game's code reads, then ends with Content.Activate for scene roots or Content.Prefab for
/// prefabs, so any reference still null gets a blank placeholder. Unfill runs after that fill for
/// fields the game assigns at run time, removing their placeholders again. BOUNDS_MIN and
/// BOUNDS_MAX are the shared arena rectangle that positions the camera limits, the walls and the
/// menu's cloud path, and PROJECTILES joins projectile registration to the weapons that load those
/// prefabs.
/// </summary>
public static class WorldContent
{
    // Assets that prefabs and scenes reference directly (not loaded by the game's code by path).
    private const string PROJECTILES = "Prefabs/Projectiles/";
    /// <summary>
    /// The same path registers the cloud prefab below and is loaded into CloudManager.cloudPrefab
    /// in the menu, so both uses must stay equal.
    /// </summary>
    private const string CLOUD = "Prefabs/Effects/Cloud";

    // The arena every map shares: the camera keeps to these world bounds; walls stand on them.
    private static readonly Vector2 BOUNDS_MIN = new Vector2(-24f, -13.5f);
    /// <summary>
    /// With BOUNDS_MIN the arena is 48 by 27 units centred on the origin; Arena takes its wall
    /// lengths from that size.
    /// </summary>
    private static readonly Vector2 BOUNDS_MAX = new Vector2(24f, 13.5f);

    /// <summary>
    /// Only delegates are handed to the engine here; each scene or prefab is built when the engine
    /// calls its delegate under the registered name.
    /// </summary>
    public static void Register()
    {
        UnityStub.Engine.RegisterScene("mainMenuScene", MainMenuScene);
        foreach (string map in ConfigIds("maps"))
        {
            // A copy per map for the lambda to capture, so each registered scene builds the
            // hazards of its own id.
            string id = map;
            // Every map scene is the shared arena followed by that map's hazards; an id with no
            // case in Hazards gets only an empty Hazards root.
            UnityStub.Engine.RegisterScene(map, () => { Arena(); Hazards(id); });
        }
        foreach (string hero in ConfigIds("characters"))
        {
            string id = hero;
            UnityStub.Engine.RegisterPrefab(DataManager.PathData.PrefabDataCharacterPath + id, () => Fighter(id));
        }
        // Used for name lookups only; each booster lambda captures it and looks the name up again
        // when the prefab is built.
        ItemManager items = new ItemManager();
        // Covers each integer value from 0 up to one below the count member, casting the loop
        // counter as the enum.
        for (ItemManager.Weapon w = 0; w < ItemManager.Weapon.__WEAPONS_COUNT; w++)
        {
            if (w != ItemManager.Weapon.RANDOM_UNLOCKED)
            {
                // A `for` counter is one variable shared by all iterations, so without this copy
                // every lambda would see w after the loop, equal to __WEAPONS_COUNT.
                ItemManager.Weapon weapon = w;
                // The weapon name becomes the path suffix; Weapon names the prefab's root after
                // the part following the last '/'.
                string name = items.GetWeaponName(w);
                UnityStub.Engine.RegisterPrefab(DataManager.PathData.PrefabDataWeaponsPath + name, () => Weapon(weapon, name));
            }
        }
        for (ItemManager.Booster b = 0; b < ItemManager.Booster.__BOSTERS_COUNT; b++)
        {
            // Same reason as the weapon copy: b is shared across iterations, so each lambda needs
            // its own value.
            ItemManager.Booster booster = b;
            UnityStub.Engine.RegisterPrefab("Prefabs/Boosters/" + items.GetBoosterName(b), () => Booster(booster, items.GetBoosterName(booster)));
        }
        foreach (BaseProjectileControl.ProjectileType p in Enum.GetValues(typeof(BaseProjectileControl.ProjectileType)))
        {
            BaseProjectileControl.ProjectileType type = p;
            // The key uses the enum's name, e.g. PROJECTILES + LASER_RAY; Weapon loads projectiles
            // by the same concatenation, so the two always match.
            UnityStub.Engine.RegisterPrefab(PROJECTILES + p, () => Projectile(type));
        }
        UnityStub.Engine.RegisterPrefab(CLOUD, () => Content.Prefab(Content.Make("Cloud", null, typeof(SpriteRenderer), typeof(MoveingCloud))));
        UnityStub.Engine.RegisterPrefab("Prefabs/Effects/ComicSpeechBalloon", ComicBalloon);
        UnityStub.Engine.RegisterPrefab("Prefabs/Debug/Benchmark", Benchmark);
    }

    // The ids of a config collection category ("maps": also the scene names; "characters").
    private static List<string> ConfigIds(string category)
    {
        XmlDocument doc = new XmlDocument();
        // The whole built-in config is read from Resources and parsed on each call, once per
        // category.
        doc.LoadXml(Resources.Load<TextAsset>(DataManager.PathData.ConfigBuildInFilePath).text);
        List<string> ids = new List<string>();
        // The category text sits inside single quotes in the XPath, so it must hold no quote;
        // callers pass only "maps" and "characters". A category that matches nothing gives an
        // empty list, and then nothing is registered for it.
        foreach (XmlElement item in doc.SelectNodes("//collectionsCategory[@categoryName='" + category + "']/categoryItem"))
        {
            ids.Add(item.GetAttribute("collectibleId"));
        }
        return ids;
    }

    // ---- main menu ----

    // The menu canvas: MenuInputController with its buttons, notification icons, vote panel, currency counters;
    // and the drifting clouds. The background fight is the "mainMenu" mission's map, loaded beside it.
    private static void MainMenuScene()
    {
        // Content.Canvas builds the root inactive, so every field below is set before any Awake
        // runs; Activate at the end wakes it.
        GameObject canvas = Content.Canvas("MainMenuCanvas", typeof(DeviceScaller));
        MenuInputController menu = Content.Ui("MenuInputController", canvas, typeof(MenuInputController)).GetComponent<MenuInputController>();
        // The order matters: indexes 3 and 4 are the buttons that get the notification icons
        // below, and the first four fill the top row.
        string[] names = { "PlayButton", "PvPButton", "CollectionButton", "DailyMissionsButton", "LotteryButton", "EveryplayButton", "SettingButton", "ShopButton" };
        List<GameObject> buttons = new List<GameObject>(Content.Buttons(menu.gameObject, names));
        for (int i = 0; i < buttons.Count; i++)
        {
            // Four buttons per row 330 px apart: x runs -500, -170, 160, 490, and the first four
            // sit at y -150, the rest at -300. For example i = 5 (EveryplayButton) lands at (-170,
            // -300). Buttons 300 wide leave 30 px gaps.
            Place(buttons[i], new Vector2(-500f + (i % 4) * 330f, i < 4 ? -150f : -300f), new Vector2(300f, 120f));
        }
        // Icons are children of DailyMissionsButton and LotteryButton, so they move and hide with
        // those buttons.
        menu.DailyMissionNotificationIco = Content.Ui("DailyMissionNotificationIco", buttons[3], typeof(Image));
        menu.FreeSpinNotificationIco = Content.Ui("FreeSpinNotificationIco", buttons[4], typeof(Image));

        // The vote: two hero cards (the switch's HeroItemLeft/Right) and the panels shown after a vote.
        VotePanelControl vote = Content.Ui("VotePanel", canvas, typeof(Animator), typeof(VotePanelControl)).GetComponent<VotePanelControl>();
        menu.votePanel = vote;
        // The same Animator added to the panel object two lines up; VotePanelControl reaches it
        // only through this field.
        vote.VoteAnimator = vote.GetComponent<Animator>();
        vote.leftColor = Color.blue;
        vote.rightColor = Color.red;
        vote.votePanel = Content.Ui("votePanel", vote.gameObject);
        // Built with Content.Buttons so each card has an Image for the head and a child Text for
        // the name; they also join the menu's button list.
        GameObject[] heroes = Content.Buttons(vote.votePanel, "HeroItemLeft", "HeroItemRight");
        buttons.AddRange(heroes);
        vote.leftHeroHead = heroes[0].GetComponent<Image>();
        vote.rightHeroHead = heroes[1].GetComponent<Image>();
        // includeInactive is needed because the whole canvas was built inactive, and the plain
        // lookup would skip the card's Text.
        vote.leftHeroName = heroes[0].GetComponentInChildren<Text>(true);
        vote.rightHeroName = heroes[1].GetComponentInChildren<Text>(true);
        vote.infoPanel = Content.Ui("infoPanel", vote.gameObject);
        vote.infoPanel_VoteEnded = Content.Ui("infoPanel_VoteEnded", vote.infoPanel);
        vote.votedEndedText = Content.Ui("votedEndedText", vote.infoPanel_VoteEnded, typeof(Text)).GetComponent<Text>();
        vote.infoPanel_AlreadyVoted = Content.Ui("infoPanel_AlreadyVoted", vote.infoPanel);
        vote.votedForHeroName = Content.Ui("votedForHeroName", vote.infoPanel_AlreadyVoted, typeof(Text)).GetComponent<Text>();
        vote.votedForHeroHead = Content.Ui("votedForHeroHead", vote.infoPanel_AlreadyVoted, typeof(Image)).GetComponent<Image>();
        // What the panel's animation does (both panels start hidden): VotePanelVisible shows the vote on true
        // and the info panel on false, InfoPanelVisible shows the info panel.
        vote.votePanel.SetActive(false);
        vote.infoPanel.SetActive(false);
        // The Animator's parameterSet hook is called with the parameter's name and value.
        // InfoPanelVisible shows the info panel whatever its value, even false, and leaves the
        // vote panel as it is; a VotePanelVisible value that is not a bool throws on the cast.
        vote.VoteAnimator.parameterSet = (name, value) =>
        {
            if (name == "VotePanelVisible")
            {
                vote.votePanel.SetActive((bool)value);
                vote.infoPanel.SetActive(!(bool)value);
            }
            else if (name == "InfoPanelVisible")
            {
                vote.infoPanel.SetActive(true);
            }
        };
        // Taken after AddRange, so it holds the eight menu buttons and then the two hero cards,
        // ten in all.
        menu.myButtons = buttons.ToArray();

        // The counters; their icons are where ShopManager flies collected currency to.
        Content.Counters(canvas);
        // Activate comes after every field is set; FillNulls then gives placeholders only to the
        // references still null.
        Content.Activate(canvas);

        // A root of its own, outside the canvas and its RectTransform, so clouds use world
        // positions.
        CloudManager clouds = Content.Root("Clouds", typeof(CloudManager)).GetComponent<CloudManager>();
        clouds.cloudPrefab = Resources.Load<GameObject>(CLOUD);
        clouds.startPositionHelper = Content.Make("startPositionHelper", clouds.gameObject);
        // Starts at (28, 13.5), four units past the arena's right edge at its top; the end helper
        // is at (-28, 2), four past the left edge.
        clouds.startPositionHelper.transform.position = new Vector3(BOUNDS_MAX.x + 4f, BOUNDS_MAX.y);
        clouds.endPositionHelper = Content.Make("endPositionHelper", clouds.gameObject);
        clouds.endPositionHelper.transform.position = new Vector3(BOUNDS_MIN.x - 4f, 2f);
        clouds.spritesList.Add(Resources.Load<Sprite>("Sprites/Clouds/Cloud"));
        clouds.colorsList.Add(Color.white);
        clouds.waitTime = new Vector2(0f, 3f);
        clouds.speed = new Vector2(0.5f, 1.5f);
        Content.Activate(clouds.gameObject);
    }

    /// <summary>
    /// A new RectTransform is anchored at its parent's centre, so position is an offset from that
    /// centre in pixels.
    /// </summary>
    private static void Place(GameObject go, Vector2 position, Vector2 size)
    {
        RectTransform rect = go.GetComponent<RectTransform>();
        rect.anchoredPosition = position;
        rect.sizeDelta = size;
    }

    // ---- maps ----

    // A map scene (every map id, and any scene that fights): MainCamera, BattleInspector, PlayersAnchor,
    // LayoutDescriptor with its spawn points, and the walls on the world bounds.
    public static void Arena()
    {
        // Built inactive so BaseCamera and BaseCameraOperator are configured before they wake.
        GameObject cam = Content.Root("MainCamera", typeof(Camera), typeof(BaseCamera), typeof(BaseCameraOperator), typeof(PixelateEffect));
        // The tag is what lets Camera.main find this camera.
        cam.tag = "MainCamera";
        // Everything else sits on z = 0, because Point always sets z to 0; the camera stands 10
        // units in front of that plane.
        cam.transform.position = new Vector3(0f, 0f, -10f);
        // Half-height 10 gives a view 20 units tall, inside the arena's 27 and between zoomMin 6
        // and zoomMax 12.
        cam.GetComponent<Camera>().orthographicSize = 10f;
        BaseCamera camera = cam.GetComponent<BaseCamera>();
        // Keyframe(time, value, inTangent, outTangent): tangent 1 at both ends makes a straight 0
        // to 1 line. The accelerate curve starts flat and ends steep, slowdown the reverse, the
        // two-argument keys leave tangents at zero for a smooth ease in and out, and shake falls
        // from 1 to 0.
        camera.linearCurve = Curve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
        camera.accelerateCurve = Curve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 2f, 2f));
        camera.slowdownCurve = Curve(new Keyframe(0f, 0f, 2f, 2f), new Keyframe(1f, 1f, 0f, 0f));
        camera.acceleratedSlowdownCurve = Curve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        camera.shakeCurve = Curve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
        BaseCameraOperator op = cam.GetComponent<BaseCameraOperator>();
        // The operator drives this BaseCamera, the one on the same object.
        op.MainCamera = camera;
        op.cameraBoundsMinXY = BOUNDS_MIN;
        op.cameraBoundsMaxXY = BOUNDS_MAX;
        op.zoomMin = 6f;
        op.zoomMax = 12f;
        Content.Activate(cam);

        GameObject layout = Content.Root("LayoutDescriptor", typeof(LayoutDescriptor));
        LayoutDescriptor desc = layout.GetComponent<LayoutDescriptor>();
        // Every weapon category is allowed on every map.
        desc.availableWeapons = (ItemManager.WeaponCategory[])Enum.GetValues(typeof(ItemManager.WeaponCategory));
        desc.minMaxWeapons = new Vector2(1f, 3f);
        desc.minMaxBoosters = new Vector2(0f, 2f);
        // Player 1 spawns on the left (x -12) and player 2 on the right (x 12), each at heights 0
        // and 5; the AI enemies spawn high, at y 9.
        desc.Player1SpawnPoints = new[] { Point("Player1SpawnPoint1", layout, -12f, 0f), Point("Player1SpawnPoint2", layout, -12f, 5f) };
        desc.Player2SpawnPoints = new[] { Point("Player2SpawnPoint1", layout, 12f, 0f), Point("Player2SpawnPoint2", layout, 12f, 5f) };
        desc.EnemyAISpawnPoints = new[] { Point("EnemyAISpawnPoint1", layout, 0f, 9f), Point("EnemyAISpawnPoint2", layout, 18f, 9f) };
        // Five pickup spots as x, y pairs; the loop gives the first three weapons and the two high
        // corner spots (-16, 8) and (16, 8) boosters.
        float[,] spots = { { -8f, -6f }, { 8f, -6f }, { 0f, 3f }, { -16f, 8f }, { 16f, 8f } };
        for (int i = 0; i < spots.GetLength(0); i++)
        {
            GameObject spot = Point("SpawnPoint" + (i + 1), layout, spots[i, 0], spots[i, 1]);
            spot.AddComponent<SpawnPoint>().itemType = i < 3 ? ItemManager.GettableItemType.ITEM_WEAPON : ItemManager.GettableItemType.ITEM_BOOSTER;
            // A fighter takes the spot's pickup by entering its trigger.
            spot.AddComponent<BoxCollider2D>().isTrigger = true;
        }

        GameObject inspector = Content.Root("BattleInspector", typeof(BattleInspector));
        inspector.GetComponent<BattleInspector>().layoutDesc = desc;
        // Filled by hand rather than through Activate, because Activate would fill again and
        // recreate the placeholders Unfill removes next.
        Content.FillNulls(inspector, 0);
        // The fighters these point at are spawned at run time: left empty in the scene.
        Unfill(inspector.GetComponent<BattleInspector>(), "Player1", "Player2");
        // Plain SetActive, for the same reason: the inspector must wake with Player1 and Player2
        // still null.
        inspector.SetActive(true);
        Content.Activate(Content.Root("PlayersAnchor"));
        // The layout wakes last among these roots; its SpawnPoint children get their own null
        // references filled here.
        Content.Activate(layout);

        GameObject walls = Content.Root("Walls");
        walls.layer = LayerMask.NameToLayer("Obstacles");
        // (48, 27): each wall spans the full side it stands on.
        Vector2 size = BOUNDS_MAX - BOUNDS_MIN;
        // A wall is centred on the bound line with thickness 1, so half of it lies inside the
        // arena; the ground's top face is at y -13.
        Wall("Ground", walls, new Vector2(0f, BOUNDS_MIN.y), new Vector2(size.x, 1f));
        Wall("Ceiling", walls, new Vector2(0f, BOUNDS_MAX.y), new Vector2(size.x, 1f));
        Wall("LeftWall", walls, new Vector2(BOUNDS_MIN.x, 0f), new Vector2(1f, size.y));
        Wall("RightWall", walls, new Vector2(BOUNDS_MAX.x, 0f), new Vector2(1f, size.y));
        Content.Activate(walls);
    }

    // The hazards a map's config description names: the foundry's fire vents, saw and rolling spikes,
    // the skyport's trains and the harbour's cranes (a crate on a rope, a crate carried along a jib, a chain).
    private static void Hazards(string map)
    {
        GameObject hazards = Content.Root("Hazards");
        hazards.layer = LayerMask.NameToLayer("Obstacles");
        // Only these three map ids get hazards; any other id leaves the root empty.
        switch (map)
        {
            case "Map_02_01":
                FlameVent(hazards, -6f);
                // Point sets the world position, so the three-headed vent stands at (6, -12.5)
                // whatever its parent.
                GameObject vents = Point("FlameThrower_3head", hazards, 6f, -12.5f);
                vents.AddComponent<ShakeBehaviour>();
                vents.AddComponent<PulseBehaviour>();
                FlameThrower_3head three = vents.AddComponent<FlameThrower_3head>();
                // FlameHead offsets from the vent's own position: heads at x 5, 6 and 7, each at y
                // -12.5 + 0.8 = -11.7.
                three.head1 = FlameHead("Head1", vents, -1f);
                three.head2 = FlameHead("Head2", vents, 0f);
                three.head3 = FlameHead("Head3", vents, 1f);
                Killer("Saw", hazards, new Vector2(-16f, -11f), new Vector2(2f, 2f), Obstacle.ObstacleType.SAW).AddComponent<RotateBehaviour>().speed = 360f;
                // Four units wide and one high on the floor at x 16, mirroring the saw's side of
                // the map.
                GameObject spikes = Killer("SpikeRoll", hazards, new Vector2(16f, -12f), new Vector2(4f, 1f), Obstacle.ObstacleType.SPIKE_BOX);
                spikes.AddComponent<Animator>();
                spikes.AddComponent<SpikeRoll>().randomStart = true;
                break;
            case "Map_02_02":
                // The killing train crosses the deck low, a harmless cargo car high; both start off the left edge.
                TrainDriveThrough train = Killer("Train", hazards, new Vector2(-36f, -11f), new Vector2(8f, 2f), Obstacle.ObstacleType.TRAIN).AddComponent<TrainDriveThrough>();
                train.isKillingTrain = true;
                train.deltaX = 72f;
                train.breakTime = 3f;
                // The cargo car has a solid collider but no KillingObject, unlike the train; it
                // uses the same start and delta, with speed 20 and a first delay of 1.
                ObjectDriveThrough cargo = Point("CargoCar", hazards, -36f, 10f).AddComponent<ObjectDriveThrough>();
                cargo.gameObject.AddComponent<SpriteRenderer>();
                cargo.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(6f, 2f);
                cargo.deltaX = 72f;
                cargo.speed = 20f;
                cargo.firstDelay = 1f;
                break;
            case "Map_01_02":
                // The crate hangs from the crane by a rope whose line a hit cuts (RopeCollider removes the rope).
                Rigidbody2D crate = Point("Crate", hazards, 0f, 4f).AddComponent<Rigidbody2D>();
                crate.bodyType = RigidbodyType2D.Kinematic;
                crate.gameObject.AddComponent<SpriteRenderer>();
                crate.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
                // The rope point is at (0, 12), exactly the 8 units above the crate that
                // joint.distance gives.
                GameObject rope = Point("Rope", hazards, 0f, 12f);
                rope.AddComponent<DistanceJoint2D>();
                Rope joint = rope.AddComponent<Rope>();
                joint.actualRope = rope;
                joint.connectedBody = crate;
                joint.distance = 8f;
                // The line's trigger collider is what RopeCollider sits beside; the LineRenderer
                // draws the rope 0.2 wide.
                GameObject line = Content.Make("RopeLine", rope, typeof(LineRenderer), typeof(BoxCollider2D), typeof(RopeCollider));
                line.GetComponent<LineRenderer>().startWidth = 0.2f;
                line.GetComponent<BoxCollider2D>().isTrigger = true;
                // A crane carries a crate to and fro along its jib; its path is built as the editor saved it.
                WaypointPathGenerator jib = Point("CraneJib", hazards, -18f, 9f).AddComponent<WaypointPathGenerator>();
                // The walker starts on the jib's own point, (-18, 9), the start of the single
                // 8-unit segment to the right.
                jib.walker = Point("CarriedCrate", hazards, -18f, 9f);
                jib.walker.AddComponent<SpriteRenderer>();
                jib.walker.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
                jib.pathType = WaypointPathGenerator.PathType.PING_PONG;
                jib.PathList.Add(new WaypointPathGenerator.PathDefinition { moveType = WaypointPathGenerator.MoveType.LINE, pathDirection = WaypointPathGenerator.PathDirection.RIGHT, length = 8f });
                jib.PointList = new List<GameObject>();
                // The path is generated here, while the scene is built, from PathList and the
                // empty PointList just given.
                jib.GeneratePath();
                // A hook rides a loop of four quarter arcs round one centre, EndToStart the last; its path was
                // built where the editor stood it, then the crane was placed on the map.
                WaypointPathGenerator loop = Point("HookLoop", hazards, 0f, 0f).AddComponent<WaypointPathGenerator>();
                // The Hook is a child of hazards and not of the loop, so moving the loop
                // afterwards does not move the Hook itself.
                loop.walker = Point("Hook", hazards, 0f, 0f);
                loop.walker.AddComponent<SpriteRenderer>();
                loop.walker.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
                loop.pathType = WaypointPathGenerator.PathType.LOOP;
                loop.PointList = new List<GameObject>();
                // Three of the quarter arcs go up, right and down; EndToStart holds the fourth,
                // left, which closes the loop.
                foreach (WaypointPathGenerator.PathDirection way in new[] { WaypointPathGenerator.PathDirection.UP, WaypointPathGenerator.PathDirection.RIGHT, WaypointPathGenerator.PathDirection.DOWN })
                {
                    loop.PathList.Add(new WaypointPathGenerator.PathDefinition { moveType = WaypointPathGenerator.MoveType.SMALL_CIRCLE_INSIDE, pathDirection = way });
                }
                loop.EndToStart = new WaypointPathGenerator.PathDefinition { moveType = WaypointPathGenerator.MoveType.SMALL_CIRCLE_INSIDE, pathDirection = WaypointPathGenerator.PathDirection.LEFT };
                loop.GeneratePath();
                // Moved only after GeneratePath, so the path was generated at the origin.
                loop.transform.position = new Vector3(-10f, -6f, 0f);
                // Another crane's chain hangs free, built as the editor saved it.
                Chain2DGenerator chain = Point("CraneChain", hazards, 14f, 12f).AddComponent<Chain2DGenerator>();
                // Both link sizes are the same, 0.3 by 0.6.
                chain.SizeA = chain.SizeB = new Vector2(0.3f, 0.6f);
                chain.numberOfLinks = 6;
                chain.linksOverlap = 20;
                // Anchors are generated before the chain, in the order the two calls must keep
                // here.
                chain.GenerateAnchors();
                chain.GenerateChain();
                break;
        }
        // Point and Content.Make leave new objects on the default layer, so every descendant
        // (including inactive ones and the root) is moved to Obstacles here. Placeholders that
        // Activate adds come after this loop.
        foreach (Transform child in hazards.GetComponentsInChildren<Transform>(true))
        {
            child.gameObject.layer = hazards.layer;
        }
        Content.Activate(hazards);
    }

    // A fire vent on the floor: its lid (a body the burst throws off) and the anchor the fires start at.
    private static void FlameVent(GameObject parent, float x)
    {
        // The vent's base at y -12.5 sits half a unit above the ground's top face at -13.
        GameObject vent = Point("FlameThrower", parent, x, -12.5f);
        vent.AddComponent<SpriteRenderer>();
        vent.AddComponent<ShakeBehaviour>();
        vent.AddComponent<PulseBehaviour>();
        FlameThrower flame = vent.AddComponent<FlameThrower>();
        // Children take world coordinates from Point, so the same x is passed again: the fire
        // anchor is 0.8 above the vent, the lid 0.5 above it.
        flame.ParticleAnchor = Point("ParticleAnchor", vent, x, -11.7f).transform;
        flame.CapGameObject = Point("Cap", vent, x, -12f);
        flame.CapGameObject.AddComponent<SpriteRenderer>();
        flame.CapGameObject.AddComponent<ShakeBehaviour>();
        flame.CapGameObject.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 0.4f);
        // With simulation off the lid rests on the vent and ignores physics until simulation is
        // switched on.
        flame.CapGameObject.AddComponent<Rigidbody2D>().simulated = false;
    }

    // One head of a three-headed vent: its fire, a burst.
    private static ParticleControl FlameHead(string name, GameObject vents, float dx)
    {
        // For example Head1 of the vent at (6, -12.5) is placed at (5, -11.7).
        GameObject head = Point(name, vents, vents.transform.position.x + dx, vents.transform.position.y + 0.8f);
        // MainModule is a struct, but its property setters write through to the particle system,
        // so changing this copy changes the burst.
        ParticleSystem.MainModule burst = head.AddComponent<ParticleSystem>().main;
        burst.loop = false;
        burst.duration = 1f;
        head.AddComponent<ParticleControl>().particleType = ParticleManager.ParticleType.FLAME_THROWER_BURST;
        // Its fire's particles burn a fighter they reach (Character.OnParticleCollision); they stop with the burst.
        ParticleSystem.MainModule fire = Content.Make("Flame_colider", head, typeof(ParticleSystem)).GetComponent<ParticleSystem>().main;
        fire.loop = false;
        // The fire lasts exactly as long as the burst, one second.
        fire.duration = burst.duration;
        return head.GetComponent<ParticleControl>();
    }

    // A trigger that kills the fighter entering it.
    private static GameObject Killer(string name, GameObject parent, Vector2 position, Vector2 size, Obstacle.ObstacleType type)
    {
        GameObject go = Point(name, parent, position.x, position.y);
        go.AddComponent<SpriteRenderer>();
        BoxCollider2D trigger = go.AddComponent<BoxCollider2D>();
        trigger.isTrigger = true;
        trigger.size = size;
        // The obstacle type tags which hazard killed the fighter; the trigger size sets the deadly
        // area.
        go.AddComponent<KillingObject>().obstacleType = type;
        return go;
    }

    private static AnimationCurve Curve(params Keyframe[] keys)
    {
        return new AnimationCurve(keys);
    }

    /// <summary>
    /// Sets the world position after parenting; in a prefab the root is at the origin, so these
    /// coordinates are also the local ones.
    /// </summary>
    private static GameObject Point(string name, GameObject parent, float x, float y)
    {
        GameObject go = Content.Make(name, parent);
        go.transform.position = new Vector3(x, y, 0f);
        return go;
    }

    private static void Wall(string name, GameObject parent, Vector2 position, Vector2 size)
    {
        GameObject wall = Point(name, parent, position.x, position.y);
        // A new child does not inherit its parent's layer, so each wall copies the Obstacles
        // layer.
        wall.layer = parent.layer;
        wall.AddComponent<BoxCollider2D>().size = size;
    }

    // ---- prefabs ----

    // Clears references FillNulls gave a placeholder though the game sets them at run time.
    private static void Unfill(Component component, params string[] fields)
    {
        foreach (string name in fields)
        {
            // GetField with no binding flags finds public fields only; a non-public or misspelled
            // name gives null and the next line throws.
            FieldInfo field = component.GetType().GetField(name);
            UnityEngine.Object placeholder = field.GetValue(component) as UnityEngine.Object;
            Component c = placeholder as Component;
            // A component placeholder lives on its own child object, so that whole object is
            // destroyed; a GameObject placeholder is destroyed itself. Destruction is immediate,
            // so the placeholder is gone before the scene or prefab is used.
            UnityEngine.Object.DestroyImmediate(c != null ? c.gameObject : placeholder);
            field.SetValue(component, null);
        }
    }

    // A fighter ("Prefabs/Characters/<id>"): a flying body (gravity, drag, thrust at the two drag points),
    // the rig, the weapon arm with its attach point and the three weapon nodes.
    private static GameObject Fighter(string id)
    {
        GameObject root = Content.Make(id, null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Character), typeof(CharacterInputControl), typeof(CharacterAnimation));
        // Light gravity: the thrust (CharacterInputControl.Acceleration 25) lifts it, a turn without thrust sinks it.
        root.GetComponent<Rigidbody2D>().gravityScale = 0.4f;
        root.GetComponent<Rigidbody2D>().drag = 1f;
        root.GetComponent<Rigidbody2D>().angularDrag = 1f;
        root.GetComponent<BoxCollider2D>().size = new Vector2(1f, 1.6f);
        CharacterAnimation anim = root.GetComponent<CharacterAnimation>();
        anim.charRig = Content.Make("Rig", root, typeof(Animator), typeof(SpriteRenderer));
        // The arm sits 0.2 above the body's centre, and the attach point is a child of it, so
        // turning the arm carries the weapon.
        anim.weaponAttachParent = Point("WeaponArm", root, 0f, 0.2f);
        // Placed for the prefab's LEFT facing; Character.SetOrientation mirrors it.
        anim.weaponAttach = Point("WeaponAttach", anim.weaponAttachParent, -0.7f, 0.2f);
        anim.weaponNodeUp = Point("WeaponNodeUp", root, 0f, 1.1f).transform;
        anim.weaponNodeLeft = Point("WeaponNodeLeft", root, -0.7f, 0f).transform;
        anim.weaponNodeRight = Point("WeaponNodeRight", root, 0.7f, 0f).transform;
        // The target starts on the left node, matching the prefab's LEFT facing.
        anim.weaponTargetTransform = anim.weaponNodeLeft;
        root.GetComponent<Character>().WeaponAttachTransform = anim.weaponAttach.transform;
        // The bump strength against other fighters: the prefab's Weight (CharacterInputControl.Weight 1).
        root.GetComponent<Character>().pushBackForce = 1f;
        CharacterInputControl input = root.GetComponent<CharacterInputControl>();
        input.leftDragTransform = Point("LeftDrag", root, -0.4f, -0.6f).transform;
        input.rightDragTransform = Point("RightDrag", root, 0.4f, -0.6f).transform;
        // Prefab fills every null reference first; Unfill then clears trailParticle, which the
        // game sets at run time.
        Content.Prefab(root);
        Unfill(root.GetComponent<Character>(), "trailParticle");
        return root;
    }

    // A weapon ("Prefabs/Weapons/<category>/<name>"): its class by type, a kinematic body the attach pose moves,
    // a collider; guns a muzzle and their projectile, chain weapons the anchor and the hanging end.
    private static GameObject Weapon(ItemManager.Weapon type, string path)
    {
        Type cls = WeaponClass(type);
        // Content.Make skips a type already present, so the weapon class is added once even where
        // it is also a listed component.
        GameObject root = Content.Make(path.Substring(path.LastIndexOf('/') + 1), null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(Animator), cls);
        root.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        root.GetComponent<BoxCollider2D>().size = new Vector2(0.4f, 1.4f);
        BaseWeaponControl weapon = root.GetComponent<BaseWeaponControl>();
        weapon.weaponType = type;
        Animator animator = root.GetComponent<Animator>();
        BaseRangedWeapon gun = weapon as BaseRangedWeapon;
        if (gun != null)
        {
            gun.ProjectileSpawnPosition = Point("ProjectileSpawnPosition", root, 0.8f, 0.1f).transform;
            gun.ShootingInterval = 1.5f;
            gun.ProjectileVelocity = 15f;
            // IGNI_SPAWN gets no projectile prefab from this lookup; every other gun loads the
            // prefab ProjectileOf names.
            if (type != ItemManager.Weapon.IGNI_SPAWN)
            {
                gun.ProjectilePrefab = Resources.Load<GameObject>(PROJECTILES + ProjectileOf(type));
            }
            Content.SetField(gun, "AnimController", animator);
            if (type == ItemManager.Weapon.MINIGUN || type == ItemManager.Weapon.UZI)
            {
                Content.SetField(gun, "WeaponSprite", Content.Make("WeaponSprite", root, typeof(SpriteRenderer), typeof(Animator)));
                gun.ShootingInterval = 0.15f;
            }
        }
        BaseChainWeapon chain = weapon as BaseChainWeapon;
        if (chain != null)
        {
            // No joint solving in this engine: the end hangs as a kinematic child of the anchor.
            chain.AnchorObject = Content.Make("AnchorObject", root, typeof(Rigidbody2D));
            chain.AnchorObject.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            GameObject end = Content.Make("ChainEnd", chain.AnchorObject, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(HingeJoint2D), typeof(SpriteRenderer), typeof(ChainWeaponEndControl));
            // The end hangs 1.5 units below the anchor, and the hinge names the anchor's body as
            // its connected body.
            end.transform.localPosition = new Vector3(0f, -1.5f, 0f);
            end.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            end.GetComponent<HingeJoint2D>().connectedBody = chain.AnchorObject.GetComponent<Rigidbody2D>();
            end.GetComponent<ChainWeaponEndControl>().ParentWeaponScript = chain;
            end.GetComponent<ChainWeaponEndControl>().Anchor = chain.AnchorObject;
            // Only a GravityBallWeapon keeps the end in its own field; other chain weapons reach
            // it through ChainWeaponEndControl.
            GravityBallWeapon ball = chain as GravityBallWeapon;
            if (ball != null)
            {
                ball.ChainWeaponEndObject = end;
            }
            if (type == ItemManager.Weapon.NUNCHAKU)
            {
                NunchakuMovement spin = root.AddComponent<NunchakuMovement>();
                spin.rotatingPart = end.GetComponent<HingeJoint2D>();
                // Equal and opposite speeds for the two spin directions of the hinge.
                spin.clockwiseSpeed = -600f;
                spin.antiClockwiseSpeed = 600f;
            }
        }
        return Content.Prefab(root);
    }

    private static Type WeaponClass(ItemManager.Weapon type)
    {
        switch (type)
        {
            case ItemManager.Weapon.PIKE: return typeof(PikeWeapon);
            case ItemManager.Weapon.CHAINBALL:
            case ItemManager.Weapon.NUNCHAKU:
            // All three of these share the plain chain class; only the two gravity weapons get the
            // subclass.
            case ItemManager.Weapon.PIZZA: return typeof(BaseChainWeapon);
            case ItemManager.Weapon.GRAVITYBALL:
            case ItemManager.Weapon.GRAVITYMOUSE: return typeof(GravityBallWeapon);
            case ItemManager.Weapon.PISTOL: return typeof(PistolWeapon);
            case ItemManager.Weapon.MINIGUN: return typeof(MiniGunWeapon);
            case ItemManager.Weapon.LASERGUN: return typeof(LaserGunWeapon);
            case ItemManager.Weapon.IGNI_SPAWN: return typeof(IgniSignWeapon);
            case ItemManager.Weapon.BATARANG_LAUNCHER: return typeof(BatarangWeapon);
            case ItemManager.Weapon.BOW: return typeof(BowWeapon);
            case ItemManager.Weapon.UZI: return typeof(UziWeapon);
            // Any weapon not listed here, including later enum values, becomes a plain melee
            // weapon.
            default: return typeof(BaseMeleeWeapon);
        }
    }

    private static BaseProjectileControl.ProjectileType ProjectileOf(ItemManager.Weapon type)
    {
        switch (type)
        {
            case ItemManager.Weapon.MINIGUN: return BaseProjectileControl.ProjectileType.MINIGUN_BULLET;
            case ItemManager.Weapon.LASERGUN: return BaseProjectileControl.ProjectileType.LASER_RAY;
            case ItemManager.Weapon.BATARANG_LAUNCHER: return BaseProjectileControl.ProjectileType.BATARANG;
            case ItemManager.Weapon.BOW: return BaseProjectileControl.ProjectileType.EXPLODING_ARROW;
            case ItemManager.Weapon.UZI: return BaseProjectileControl.ProjectileType.UZI_BULLET;
            // PISTOL and any other gun without a case here load the pistol bullet.
            default: return BaseProjectileControl.ProjectileType.PISTOL_BULLET;
        }
    }

    // A projectile: its control by type, a body that flies (the arrow falls, others go straight) and a collider;
    // the laser ray is a trigger that grows on its weapon, the arrow bursts through a blast trigger.
    private static GameObject Projectile(BaseProjectileControl.ProjectileType type)
    {
        Type cls = type == BaseProjectileControl.ProjectileType.BATARANG ? typeof(BatarangControl)
            : type == BaseProjectileControl.ProjectileType.EXPLODING_ARROW ? typeof(ExplodingArrowControl)
            : type == BaseProjectileControl.ProjectileType.LASER_RAY ? typeof(LaserRayControl) : typeof(BaseProjectileControl);
        GameObject root = Content.Make(type.ToString(), null, typeof(BoxCollider2D), cls);
        BaseProjectileControl projectile = root.GetComponent<BaseProjectileControl>();
        projectile.projectileType = type;
        projectile.ProjectileSprite = Content.Make("ProjectileSprite", root, typeof(SpriteRenderer));
        BoxCollider2D collider = root.GetComponent<BoxCollider2D>();
        collider.size = new Vector2(0.3f, 0.3f);
        if (type == BaseProjectileControl.ProjectileType.LASER_RAY)
        {
            collider.isTrigger = true;
            collider.size = new Vector2(12f, 0.4f);
            // The offset moves the 12-unit trigger forward by half its length, so it spans x 0 to
            // 12 from the root instead of being centred on it.
            collider.offset = new Vector2(6f, 0f);
        }
        else
        {
            // Only non-laser projectiles get a body; the arrow falls at full gravity, the others
            // fly straight.
            root.AddComponent<Rigidbody2D>().gravityScale = type == BaseProjectileControl.ProjectileType.EXPLODING_ARROW ? 1f : 0f;
        }
        BatarangControl batarang = projectile as BatarangControl;
        if (batarang != null)
        {
            // The spin is on the sprite child, so the root's collider and flight direction do not
            // rotate.
            projectile.ProjectileSprite.AddComponent<RotateBehaviour>().speed = 720f;
            batarang.glowSprite = Content.Make("glowSprite", root, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        }
        ExplodingArrowControl arrow = projectile as ExplodingArrowControl;
        if (arrow != null)
        {
            // The explosion starts 0.4 ahead of the arrow's centre, and the blast trigger covers 4
            // by 4 units around the root.
            arrow.explosionSource = Point("explosionSource", root, 0.4f, 0f).transform;
            BoxCollider2D blast = Content.Make("Blast", root, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
            blast.isTrigger = true;
            blast.size = new Vector2(4f, 4f);
        }
        Content.Prefab(root);
        // The Shooter field is cleared after the fill, since the firing weapon sets it at run
        // time.
        Unfill(projectile, "Shooter");
        return root;
    }

    // A booster ("Prefabs/Boosters/<name>"): its effect by type; speed boosters scale the drag, deadly touch
    // kills through a KillingObject trigger on the same object.
    private static GameObject Booster(ItemManager.Booster type, string name)
    {
        Type cls = type == ItemManager.Booster.SHIELD ? typeof(ShieldBooster)
            : type == ItemManager.Booster.INVERT_STEER ? typeof(InvertSteerBooster)
            : type == ItemManager.Booster.DEADLY_TOUCH ? typeof(DeadlyTouchBooster) : typeof(SpeedBooster);
        GameObject root = Content.Make(name, null, cls);
        BaseBoosterEffect booster = root.GetComponent<BaseBoosterEffect>();
        booster.boosterType = type;
        booster.boosterDuration = 5f;
        // An empty array by default: FillNulls handles only object and component references, so an
        // array left null would stay null.
        booster.disableBoostersArray = new ItemManager.Booster[0];
        SpeedBooster speed = booster as SpeedBooster;
        if (speed != null)
        {
            // SPEED_UP scales by 1.5; every other type that falls back to SpeedBooster, SLOW_DOWN
            // among them, scales by 0.5.
            speed.speedFactor = type == ItemManager.Booster.SPEED_UP ? 1.5f : 0.5f;
            // Each speed booster lists the opposite one to disable, so speed up and slow down
            // cancel each other.
            speed.disableBoostersArray = new[] { type == ItemManager.Booster.SPEED_UP ? ItemManager.Booster.SLOW_DOWN : ItemManager.Booster.SPEED_UP };
        }
        if (type == ItemManager.Booster.DEADLY_TOUCH)
        {
            // The trigger, 1.6 by 2, is a little larger than the fighter's 1 by 1.6 collider, so
            // touching the booster's holder reaches it.
            root.AddComponent<BoxCollider2D>().isTrigger = true;
            root.GetComponent<BoxCollider2D>().size = new Vector2(1.6f, 2f);
            root.AddComponent<KillingObject>().obstacleType = Obstacle.ObstacleType.DEADLY_TOUCH;
        }
        return Content.Prefab(root);
    }

    // The comic balloon a hit shows: background and foreground sprites, the four words, each side's colour.
    private static GameObject ComicBalloon()
    {
        GameObject root = Content.Make("ComicSpeechBalloon", null, typeof(ComicSpeechBalloon));
        ComicSpeechBalloon balloon = root.GetComponent<ComicSpeechBalloon>();
        balloon.background = Content.Make("background", root, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        balloon.foreground = Content.Make("foreground", root, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        balloon.zap = Resources.Load<Sprite>("Sprites/Effects/Zap");
        balloon.bang = Resources.Load<Sprite>("Sprites/Effects/Bang");
        balloon.kaboom = Resources.Load<Sprite>("Sprites/Effects/Kaboom");
        balloon.pow = Resources.Load<Sprite>("Sprites/Effects/Pow");
        balloon.Player_1 = Color.blue;
        balloon.Player_2 = Color.red;
        // The balloon grows from a tenth of its size.
        balloon.startScale = 0.1f;
        return Content.Prefab(root);
    }

    // The benchmark charts: "Background" and "Labels" areas, the canvas showing them, their own camera.
    private static GameObject Benchmark()
    {
        // The class is fetched by its name from the assembly that holds BenchmarkManager; its
        // fields are then set through SetField, which reaches non-public fields and skips missing
        // ones.
        Type cls = typeof(BenchmarkManager).Assembly.GetType("Benchmark");
        GameObject root = Content.Make("Benchmark", null, cls);
        // The benchmark's own layer, apart from the game's layers, for its own camera.
        root.layer = LayerMask.NameToLayer("benchmark");
        // A chart area 12 by 6 beside a labels strip 4 by 6.
        Content.Make("Background", root, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().size = new Vector2(12f, 6f);
        Content.Make("Labels", root, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().size = new Vector2(4f, 6f);
        Component benchmark = root.GetComponent(cls);
        Content.SetField(benchmark, "benchmarkCanvas", Content.Make("BenchmarkCanvas", root, typeof(RectTransform), typeof(Canvas), typeof(RawImage)).GetComponent<Canvas>());
        Content.SetField(benchmark, "benchmarkCamera", Content.Make("BenchmarkCamera", root, typeof(Camera)).GetComponent<Camera>());
        return Content.Prefab(root);
    }
}
