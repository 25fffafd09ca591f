// The host's part that Unity's scene files and inspector play: it builds level 0 (the loader with
// GameConfig), level 1 (the main menu) and level 2 (the race) from the game's own classes, with
// blank placeholder art, and the inspector values that a playable run needs.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the objects for each level on demand. The two static fields are filled during a build and
/// read by the helpers that follow, so the helpers must be called in an order that fills them
/// first.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The rig is turned this far around the up axis, and Host.ShipYaw subtracts it to express the
    /// ship's angle as a head yaw.
    /// </summary>
    public const float HeadYaw = 225f;          // the camera rig faces the ship
    public static GameConfig.eStereoMode Mode = GameConfig.eStereoMode.CARDBOARD;

    /// <summary>
    /// The inactive holder for template objects such as pickups, the explosion and the drone;
    /// Prefabs() sets it at the start of each level build, before any helper parents objects to it.
    /// </summary>
    static Transform _prefabs;
    /// <summary>
    /// Set by CameraRig and read later by BuildRace for the UI surface, so CameraRig must run
    /// first.
    /// </summary>
    static Transform _head;

    public static void Build(int level)
    {
        // Any level number other than 0 or 1 builds the race.
        if (level == 0) BuildLoader();
        else if (level == 1) BuildMainMenu();
        else BuildRace();
    }

    // ---- small helpers -------------------------------------------------------------------

    static GameObject Obj(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        // Passing false keeps the new object's local position and rotation rather than its world
        // ones; activity is set only after parenting.
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent) where T : Component => Obj(name, parent).AddComponent<T>();

    static Material Mat(string name) => new Material(Shader.Find("Unlit")) { name = name };

    /// <summary>
    /// A 1x1 texture whose only use is its name, which `show` prints for the front skybox.
    /// </summary>
    static Texture Tex(string name) => new Texture2D(1, 1) { name = name };

    /// <summary>
    /// A placeholder renderer with an empty mesh and a material of its own, named after the object,
    /// for slots that expect a visible model.
    /// </summary>
    static MeshRenderer Blank(string name, Transform parent)
    {
        var go = Obj(name, parent);
        go.AddComponent<MeshFilter>().mesh = new Mesh { name = name };
        var r = go.AddComponent<MeshRenderer>();
        r.sharedMaterial = Mat(name);
        return r;
    }

    static UILabel Label(string name, Transform parent, string text = "")
    {
        var label = Add<UILabel>(name, parent);
        label.text = text;
        return label;
    }

    static UISprite Sprite(string name, Transform parent, string sprite = "")
    {
        var s = Add<UISprite>(name, parent);
        s.spriteName = sprite;
        return s;
    }

    static UIPanel Panel(string name, Transform parent) => Add<UIPanel>(name, parent);

    /// <summary>
    /// Ease rises smoothly from 0 to 1; Bump rises to 1 at the halfway point and falls back to 0,
    /// for hops and landing bumps.
    /// </summary>
    static AnimationCurve Ease() => AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    static AnimationCurve Bump() => new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));

    // A menu button and its gaze target: a box on the gaze layer, in front of the head at (yaw, pitch).
    // None stands where the gaze that opened its screen rests (for the pause menu, the look down).
    static LookTimerButton Button(string name, Transform panel, GameObject target, string function, Transform gazeRoot, float yaw, float pitch)
    {
        var button = Add<LookTimerButton>(name, panel);
        Configure(button, target, function, gazeRoot, yaw, pitch);
        return button;
    }

    /// <summary>
    /// Records the handler name and the object the button is wired to, and adds the grow effect. A
    /// null gazeRoot leaves the button with no gaze box, so it can only be pressed; the PAUSE, LEFT
    /// and RIGHT screen buttons are built this way.
    /// </summary>
    static void Configure(LookTimerButton button, GameObject target, string function, Transform gazeRoot, float yaw, float pitch)
    {
        button.Target = target;
        button.FunctionName = function;
        button.ProgressPosition = button.transform;
        button.gameObject.AddComponent<GrowWhenSelected>();
        if (gazeRoot == null) return;
        var gaze = Obj(button.name + " gaze", gazeRoot);
        gaze.layer = LayerMask.NameToLayer("LookTimerCollisionObjects");
        // The box sits 2 units from the gaze root along the (pitch, yaw) direction, so yaw 0 and
        // pitch 0 give (0, 0, 2); it gets the same rotation, so it faces back toward the head.
        gaze.transform.localPosition = Quaternion.Euler(pitch, yaw, 0f) * new Vector3(0f, 0f, 2f);
        gaze.transform.localRotation = Quaternion.Euler(pitch, yaw, 0f);
        var box = gaze.AddComponent<BoxCollider>();
        box.size = new Vector3(0.4f, 0.4f, 0.05f);
        gaze.AddComponent<LookTimerCollisionItem>().Button = button;
    }

    /// <summary>
    /// Centres count buttons on yaw 0, 14 degrees apart: with 5 buttons, index 0 gives (0 - 2) * 14
    /// = -28 and index 4 gives 28, and a single button gives 0.
    /// </summary>
    static float Spread(int index, int count) => (index - (count - 1) * 0.5f) * 14f;

    // ---- level 0 -------------------------------------------------------------------------

    static void BuildLoader()
    {
        var go = Obj("Config", null);
        var config = go.AddComponent<GameConfig>();
        config.Mode = Mode;
        // The three ships unlock at scores of 0, 10000 and 30000; each scale left unset keeps its
        // default value.
        config.Ships.Add(new GameConfig.ShipData { Name = "HOUND", ShipID = GameConfig.eShipModel.HOUND, ScoreUnlock = 0 });
        config.Ships.Add(new GameConfig.ShipData { Name = "VIPER", ShipID = GameConfig.eShipModel.VIPER, ScoreUnlock = 10000, SpeedScale = 1.1f, SteerSpeedScale = 1.1f });
        config.Ships.Add(new GameConfig.ShipData { Name = "ONYX", ShipID = GameConfig.eShipModel.ONYX, ScoreUnlock = 30000, SpeedScale = 1.2f, PickupDurationScale = 1.5f });
        go.AddComponent<GameInput>();
    }

    // ---- what both levels share ----------------------------------------------------------

    static Transform CameraRig(bool race)
    {
        // The rig root carries the camera manager and is turned by HeadYaw; the head is tagged
        // MainCamera so that Camera.main, which Host.Frame and Host.Gaze use, finds it.
        var rig = Add<InGameCameraManager>("CameraRig", null).transform;
        rig.localRotation = Quaternion.AngleAxis(HeadYaw, Vector3.up);
        var head = Add<Camera>("Head", rig);
        head.tag = "MainCamera";
        _head = head.transform;
        // The magnet camera effect is added only when building the race.
        if (race) head.gameObject.AddComponent<MagnetEffectCamera>();
        var pointer = Add<Pointer>("Pointer", head.transform);
        pointer.Cursor = Blank("Cursor", pointer.transform).transform;
        var timer = Add<LookTimer>("LookTimer", rig);
        Blank("Progress", timer.transform).gameObject.AddComponent<Pulse>();
        return rig;
    }

    static Transform UIRoot()
    {
        // The UI root has its own camera and draws into a 1024x1024 render texture; the black 2D
        // fade lives under it.
        var ui = Obj("UI", null);
        ui.AddComponent<Camera>();
        ui.AddComponent<UICamera>();
        ui.AddComponent<UIRenderingManager>().UIRenderTExture = new RenderTexture(1024, 1024, 0);
        var fade = Add<FadeToBlackManager2D>("Fade2D", ui.transform);
        fade.Fade = Add<UITexture>("Black", fade.transform);
        fade.Fade.color = Color.black;
        return ui.transform;
    }

    static void Prefabs()
    {
        // Creating the holder inactive keeps the template components under it switched off.
        _prefabs = Obj("Prefabs", null, false).transform;
    }

    static T Pickup<T>(string name) where T : Pickup
    {
        // Needs _prefabs, so Prefabs() must run before Track() calls this.
        var pickup = Add<T>(name, _prefabs);
        pickup.Model = Blank(name + " model", pickup.transform).transform;
        return pickup;
    }

    static TrackGenerator Track()
    {
        // The segment and pickup pools are created as root objects next to the generator.
        Add<TrackSegmentPool>("SegmentPool", null);
        Add<PickupPool>("PickupPool", null);
        var track = Add<TrackGenerator>("Track", null);
        var centre = Obj("TrackCentre", track.transform);
        centre.AddComponent<Rigidbody>().isKinematic = true;
        track.TrackCentre = centre.transform;
        // With 5-degree segments, one full turn of the cylinder holds 72 segments.
        track.SegmentSizeDegrees = 5f;
        track.CylinderRadius = 200f;
        track.LaneSpacing = 10f;
        track.LaneStartAngle = -5f;
        track.LaneEndAngle = 5f;
        track.StartTrackBeta = 10f;
        track.DefaultLaneMaterial = Mat("Lane");
        track.DefaultWallMaterial = Mat("Wall");
        track.BridgeMatLeft = Mat("BridgeLeft"); track.BridgeMatCentre = Mat("BridgeCentre"); track.BridgeMatRight = Mat("BridgeRight");
        track.SafeZoneMatLeft = Mat("SafeLeft"); track.SafeZoneMatCentre = Mat("SafeCentre"); track.SafeZoneMatRight = Mat("SafeRight");
        track.SlowZoneMatLeft = Mat("SlowLeft"); track.SlowZoneMatCentre = Mat("SlowCentre"); track.SlowZoneMatRight = Mat("SlowRight");
        track.JumpMatLeft = Mat("JumpLeft"); track.JumpMatCentre = Mat("JumpCentre"); track.JumpMatRight = Mat("JumpRight");
        track.ChevronMatLeft = Mat("ChevronLeft"); track.ChevronMatCentre = Mat("ChevronCentre"); track.ChevronMatRight = Mat("ChevronRight");
        track.GapMat = Mat("Gap");
        // Each pickup template gets a placeholder model under the inactive holder.
        track.OrbPrefab = Pickup<Orb>("Orb");
        track.MinePrefab = Pickup<Mine>("Mine");
        track.ShieldPrefab = Pickup<Shield>("Shield");
        track.MagnetPrefab = Pickup<Magnet>("Magnet");
        track.JumpEffect = Add<JumpPadEffect>("JumpEffect", _prefabs);
        track.JumpEffect.PSystem = Add<ParticleSystem>("Sparks", track.JumpEffect.transform);
        track.GatePrefab = Add<GateRuntime>("Gate", _prefabs);
        return track;
    }

    static ShipPhysics Ship(TrackGenerator track, BossPhysics boss)
    {
        var physics = Add<ShipPhysics>("ShipPhysics", null);
        physics.Track = track;
        physics.Boss = boss;
        physics.HeadTrackingInputScheme = true;
        // The hierarchy runs ShipPhysics, then Ship, then Effects, then Models; the boost trail
        // and model selector hang under Effects.
        physics.Ship = Obj("Ship", physics.transform).transform;
        physics.SecondaryEffectsTransform = Obj("Effects", physics.Ship).transform;
        physics.ShipSelector = Add<ShipModelSelector>("Models", physics.SecondaryEffectsTransform);
        // The model order HOUND, VIPER, ONYX matches the ship list in BuildLoader; `show` prints
        // the name of whichever model is active.
        foreach (var ship in new[] { "HOUND", "VIPER", "ONYX" })
            physics.ShipSelector.Ships.Add(Blank(ship, physics.ShipSelector.transform).gameObject);
        physics.BoostTrail = Add<ParticleSystem>("BoostTrail", physics.SecondaryEffectsTransform);
        physics.EnergyOrbStartPos = Obj("EnergyOrbStart", physics.Ship).transform;
        var vac = Add<VacuumDisc>("Vac", physics.transform);
        vac.DiscMat = Mat("Disc");
        physics.Vac = vac.transform;
        physics.BlobShadow = Blank("BlobShadow", physics.Ship).transform;
        physics.FallExplosion = Add<Explosion>("FallExplosion", _prefabs);
        physics.LaneTransitionCurve = Ease();
        physics.LaneTransitionHopCurve = Bump();
        physics.LaneTransitionFlipCurve = Ease();
        physics.LandBumpCurve = Bump();
        physics.InvincibleFlashCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        return physics;
    }

    static BossPhysics Boss()
    {
        var boss = Add<BossPhysics>("Boss", null);
        boss.Boss = Blank("BossShip", boss.transform).transform;
        boss.Laser = Add<WSP_HighRezLaser>("BossLaser", boss.Boss);
        // The boss laser's target is a separate root object, not a child of the boss.
        boss.Laser.CurrentTarget = Obj("BossLaserTarget", null).transform;
        return boss;
    }

    static void Skybox()
    {
        var sky = Add<SkyboxTransitionManager>("Skybox", null);
        sky.SkyboxMatFront = Mat("SkyFront"); sky.SkyboxMatBack = Mat("SkyBack"); sky.SkyboxMatLeft = Mat("SkyLeft");
        sky.SkyboxMatRight = Mat("SkyRight"); sky.SkyboxMatBottom = Mat("SkyBottom"); sky.SkyboxMatTop = Mat("SkyTop");
        sky.SkyboxTransitionMatFront = Mat("SkyFront2"); sky.SkyboxTransitioMatBack = Mat("SkyBack2"); sky.SkyboxTransitioMatLeft = Mat("SkyLeft2");
        sky.SkyboxTransitioMatRight = Mat("SkyRight2"); sky.SkyboxTransitioMatBottom = Mat("SkyBottom2"); sky.SkyboxTransitioMatTop = Mat("SkyTop2");
        // Four skybox sets, each using one placeholder texture named after the set for all six
        // faces.
        foreach (var name in new[] { "Nebula", "Red Giant", "Ice Field", "Deep Space" })
            sky.Skyboxes.Add(new SkyboxTransitionManager.SkyBoxTextures { Front = Tex(name), Back = Tex(name), Left = Tex(name), Right = Tex(name), Bottom = Tex(name), Top = Tex(name) });
        sky.NormalSkybox = Obj("NormalSkybox", sky.transform);
        sky.TransitionSkybox = Obj("TransitionSkybox", sky.transform);
    }

    static FadeBlank Fade(Transform rig)
    {
        var fade = Add<FadeBlank>("FadeBlank", rig);
        fade.FadeRenderer = Blank("FadeSphere", fade.transform);
        fade.ScoreScreenUIMat = Mat("ScoreScreenUI");
        fade.MainMenuUIMat = Mat("MainMenuUI");
        fade.IntroUIMat = Mat("IntroUI");
        fade.PauseMenuPivot = Obj("PauseMenuPivot", rig).transform;
        fade.PauseDownIndicator = Obj("PauseDownIndicator", rig);
        return fade;
    }

    static MainMenuItem Menu(MainMenuUIManager manager, MainMenuUIManager.eID id, out Transform panel)
    {
        // Each menu screen is a MainMenuItem named after its id, with a panel child that the
        // caller fills through the out parameter.
        var item = Add<MainMenuItem>(id.ToString(), manager.transform);
        item.ID = id;
        item.ParentPanel = Panel(id + " panel", item.transform);
        panel = item.ParentPanel.transform;
        return item;
    }

    // ---- level 1: the main menu ----------------------------------------------------------

    static void BuildMainMenu()
    {
        // Prefabs() has to come first, because Track() and Ship() parent their templates to
        // _prefabs.
        Prefabs();
        var menu = Add<MainMenu>("MainMenu", null);
        var rig = CameraRig(false);
        var ui = UIRoot();
        var gaze = Add<LookTimerCollisionManager>("GazeTargets", rig);
        // Eight slots, indexed by each enum value cast to int, so every MainMenuUIManager.eID
        // value must lie between 0 and 7.
        var gazeRoots = new Transform[8];
        foreach (MainMenuUIManager.eID id in Enum.GetValues(typeof(MainMenuUIManager.eID)))
        {
            // Each screen gets its own gaze root under the collision manager, and that screen's
            // gaze boxes are placed under it.
            gazeRoots[(int)id] = Obj(id + " gaze", gaze.transform).transform;
            gaze.MenuItems.Add(gazeRoots[(int)id].gameObject);
        }

        var track = Track();
        var boss = Boss();
        menu.Boss = boss;
        var ship = Ship(track, boss);
        Skybox();
        Blank("BlankoutCube", rig).gameObject.AddComponent<BlankoutCubeIntro>();

        var manager = Add<MainMenuUIManager>("MainMenuUI", ui);

        Menu(manager, MainMenuUIManager.eID.INTRO, out var introPanel);
        var intro = introPanel.gameObject.AddComponent<MainMenuIntro>();
        intro.Intro1 = Add<UITexture>("Studio logo", introPanel);
        intro.Intro2 = Add<UITexture>("Game logo", introPanel);

        Menu(manager, MainMenuUIManager.eID.MAIN, out var mainPanel);
        var main = mainPanel.gameObject.AddComponent<MainMenuMain>();
        Label("Title", mainPanel, "RADIAL RACER");
        // These two arrays are parallel: index i pairs a button with its handler, and Spread(i, 5)
        // sets their yaws from -28 to 28 at pitch 15.
        string[] mains = { "PLAY", "OPTIONS", "RECORDS", "TIPS", "QUIT" };
        string[] handlers = { "PlayGame", "Options", "Records", "Tips", "Quit" };
        for (int i = 0; i < mains.Length; i++)
            Button(mains[i], mainPanel, main.gameObject, handlers[i], gazeRoots[(int)MainMenuUIManager.eID.MAIN], Spread(i, mains.Length), 15f);

        var options = Menu(manager, MainMenuUIManager.eID.OPTIONS, out var optionsPanel);
        var sound = optionsPanel.gameObject.AddComponent<MainMenuSound>();
        Label("Caption", optionsPanel, "OPTIONS");
        // The local function captures optionsPanel, so each slider reports to the panel, where
        // MainMenuSound lives, under the given handler name.
        UISlider Slider(string name, string handler)
        {
            var slider = Add<UISlider>(name, optionsPanel);
            slider.eventReceiver = optionsPanel.gameObject;
            slider.functionName = handler;
            Label(name + " caption", slider.transform, name);
            return slider;
        }
        sound.MasterVolumeSlider = Slider("MASTER", "setMasterVolume");
        sound.MusicVolumeSlider = Slider("MUSIC", "setMusicVolume");
        sound.SFXVolumeSlider = Slider("SFX", "setSFXVolume");
        sound.DCToggle = Add<UIToggle>("DC toggle", optionsPanel);
        sound.DCInfo = Label("DC info", optionsPanel);
        var optionsGaze = gazeRoots[(int)MainMenuUIManager.eID.OPTIONS];
        // DISTORTION calls its handler on the panel that holds MainMenuSound, while BACK calls
        // Back on the OPTIONS menu item.
        Button("DISTORTION", optionsPanel, optionsPanel.gameObject, "ToggleDC", optionsGaze, -7f, 15f);
        Button("BACK", optionsPanel, options.gameObject, "Back", optionsGaze, 7f, 15f);

        var records = Menu(manager, MainMenuUIManager.eID.RECORDS, out var recordsPanel);
        var recordsScript = recordsPanel.gameObject.AddComponent<MainMenuRecords>();
        Label("Caption", recordsPanel, "RECORDS");
        recordsScript.HighScoreLabel = Label("HIGH SCORE", recordsPanel);
        recordsScript.LongestRunLabel = Label("LONGEST RUN", recordsPanel);
        recordsScript.MostOrbsLabel = Label("MOST ORBS", recordsPanel);
        Button("BACK", recordsPanel, records.gameObject, "Back", gazeRoots[(int)MainMenuUIManager.eID.RECORDS], 0f, 0f);

        var select = Menu(manager, MainMenuUIManager.eID.SHIPSELECT, out var selectPanel);
        Label("Caption", selectPanel, "CHOOSE YOUR SHIP");
        var selectGaze = gazeRoots[(int)MainMenuUIManager.eID.SHIPSELECT];
        var carousel = Add<Carousel>("SELECT", selectPanel);
        carousel.Parent = Obj("Ships", carousel.transform).transform;
        carousel.SwishCurve = Ease();
        carousel.ShipSelector = ship.ShipSelector;
        carousel.LockedInfo = Label("Locked", selectPanel);
        // ShipID is taken from the index, so each item's name matches its ID only while eShipModel
        // lists HOUND, VIPER and ONYX as 0, 1 and 2; the items stand 300 units apart.
        string[] ships = { "HOUND", "VIPER", "ONYX" };
        for (int i = 0; i < ships.Length; i++)
        {
            var item = Add<CarouselItem>(ships[i], carousel.Parent);
            item.gameObject.AddComponent<UILabel>().text = ships[i];
            item.ShipID = (GameConfig.eShipModel)i;
            item.transform.localPosition = new Vector3(i * 300f, 0f, 0f);
            carousel.Items.Add(item);
        }
        Button("PREVIOUS", selectPanel, carousel.gameObject, "Previous", selectGaze, -21f, 15f);
        // The carousel itself acts as the confirm button, so its gaze box at -7 sits between
        // PREVIOUS at -21 and NEXT at 7, with BACK at 21, keeping the 14-degree spacing.
        Configure(carousel.gameObject.AddComponent<LookTimerButton>(), carousel.gameObject, "Loadgame", selectGaze, -7f, 15f);
        Button("NEXT", selectPanel, carousel.gameObject, "Next", selectGaze, 7f, 15f);
        Button("BACK", selectPanel, select.gameObject, "Back", selectGaze, 21f, 15f);

        var tutorials = Menu(manager, MainMenuUIManager.eID.TUTORIALS, out var tutorialsPanel);
        // Backing out of the tutorial screen returns to ship selection.
        tutorials.BackID = MainMenuUIManager.eID.SHIPSELECT;
        Label("Tip", tutorialsPanel, "STEER BY LOOKING AT WHERE YOU WANT THE SHIP TO GO");
        Label("Tip2", tutorialsPanel, "LOOK DOWN TO PAUSE");
        // CONTINUE calls its handler on the MainMenu object, not on the screen's item.
        Button("CONTINUE", tutorialsPanel, menu.gameObject, "LoadGame", gazeRoots[(int)MainMenuUIManager.eID.TUTORIALS], -7f, 0f);
        Button("BACK", tutorialsPanel, tutorials.gameObject, "Back", gazeRoots[(int)MainMenuUIManager.eID.TUTORIALS], 7f, 0f);

        var tips = Menu(manager, MainMenuUIManager.eID.TUTORIALSMAIN, out var tipsPanel);
        var tipsCarousel = Add<GenericCarousel>("Tips", tipsPanel);
        tipsCarousel.Parent = Obj("Pages", tipsCarousel.transform).transform;
        tipsCarousel.SwishCurve = Ease();
        tipsCarousel.ForceFocus = true;
        string[] pages = { "LOOK AT A LANE TO MOVE TO IT", "ORBS FILL YOUR ENERGY FOR A TURBO", "MINES HIT THE BOSS, MAGNETS PULL ORBS, SHIELDS PROTECT YOU", "LOOK DOWN TO PAUSE" };
        for (int i = 0; i < pages.Length; i++)
        {
            // The pages stand 400 units apart, and each icon's sprite is named Tip1 to Tip4 after
            // its page.
            var page = Add<GenericCarouselItem>("Page " + (i + 1), tipsCarousel.Parent);
            page.transform.localPosition = new Vector3(i * 400f, 0f, 0f);
            page.Icon = Sprite("Icon", page.transform, "Tip" + (i + 1));
            page.Label = Label("Text", page.transform, pages[i]);
            page.EventObject = tipsCarousel.gameObject;
            tipsCarousel.Items.Add(page);
        }
        Button("BACK", tipsPanel, tips.gameObject, "Back", gazeRoots[(int)MainMenuUIManager.eID.TUTORIALSMAIN], 0f, 0f);

        // The fade is built last and hangs under the rig.
        Fade(rig);
    }

    // ---- level 2: the race ---------------------------------------------------------------

    static InGameMenu RaceMenu(InGameUIManager manager, InGameUIManager.eInGameUIMenu id, InGameUIContext.eID context, out Transform panel)
    {
        // The race counterpart of Menu: each in-game screen is an InGameMenu named after its id,
        // with a context value and a panel child.
        var menu = Add<InGameMenu>(id.ToString(), manager.transform);
        menu.ID = id;
        menu.Context = context;
        menu.Parent = Panel(id + " panel", menu.transform);
        panel = menu.Parent.transform;
        return menu;
    }

    /// <summary>
    /// Builds three lives with LifeIDs 1 to 3, three energy bar outlines, the readout labels and a
    /// TURBO panel.
    /// </summary>
    static HUDNew Hud(string name, Transform parent)
    {
        var hud = Add<HUDNew>(name, parent);
        for (int i = 1; i <= 3; i++)
        {
            var life = Add<HUDLife>("Life " + i, hud.transform);
            life.LifeID = i;
            life.Sprite = life.gameObject.AddComponent<UISprite>();
            hud.Lives.Add(life);
        }
        for (int i = 0; i < 3; i++) hud.EnergyBarOutlines.Add(Add<UITexture>("Bar outline " + i, hud.transform));
        hud.BarTexture = Add<UITexture>("Energy bar", hud.transform);
        hud.ScoreLabel = Label("Score", hud.transform);
        hud.DistanceLabel = Label("Distance", hud.transform);
        hud.MessageLabel = Label("Message", hud.transform);
        hud.DebugInfo = Label("Debug", hud.transform);
        hud.TurboModeInd = Panel("Turbo", hud.transform);
        Label("Turbo caption", hud.TurboModeInd.transform, "TURBO");
        return hud;
    }

    static void BuildRace()
    {
        Prefabs();
        bool mono = Mode == GameConfig.eStereoMode.MONO;
        var game = Add<Game>("Game", null);
        // The turbo drop-off curve falls from 1 to 0, the reverse of Ease.
        game.TurboSpeedDropoffCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
        game.DroneAttackPeriodSeconds = 20f;
        game.AwardLifeDistance = 12000f;
        game.SkyboxUpdateDistance = 3000f;
        game.MineSpawnPeriodMetres = 3600f;
        game.MagnetSpawnPeriodMetres = 4200f;
        game.ShieldSpawnPeriodMetres = 3000f;
        var rig = CameraRig(true);
        var ui = UIRoot();
        var fade = Fade(rig);

        var gaze = Add<LookTimergameCollisionManager>("GazeTargets", rig);
        // Five slots, indexed by each enum value cast to int. The PAUSE root hangs under the
        // fade's pause pivot, so the pause buttons follow that pivot; every other screen's root
        // sits under the collision manager.
        var gazeRoots = new Transform[5];
        foreach (InGameUIManager.eInGameUIMenu id in Enum.GetValues(typeof(InGameUIManager.eInGameUIMenu)))
        {
            gazeRoots[(int)id] = Obj(id + " gaze", id == InGameUIManager.eInGameUIMenu.PAUSE ? fade.PauseMenuPivot : gaze.transform).transform;
            gaze.MenuItems.Add(gazeRoots[(int)id].gameObject);
        }

        var manager = Add<InGameUIManager>("InGameUI", ui);

        RaceMenu(manager, InGameUIManager.eInGameUIMenu.COUNTDOWN, InGameUIContext.eID.NONE, out var countdownPanel);
        countdownPanel.gameObject.AddComponent<CountdownMenu>().CountdownLabel = Label("Countdown", countdownPanel);

        RaceMenu(manager, InGameUIManager.eInGameUIMenu.HUD, InGameUIContext.eID.NONE, out var hudPanel);
        var headsetHud = Panel("Headset HUD", hudPanel).transform;
        var screenHud = Panel("Screen HUD", hudPanel).transform;
        (mono ? headsetHud : screenHud).GetComponent<UIPanel>().alpha = 0f;
        game.HUDUIVR = Hud("HUD VR", headsetHud);
        game.HUDUI2D = Hud("HUD 2D", screenHud);
        var oldHud = Add<HUD>("Readout", screenHud);
        oldHud.ScoreLabel = Label("Score", oldHud.transform);
        oldHud.DistanceLabel = Label("Distance", oldHud.transform);
        oldHud.InventoryLabel = Label("Inventory", oldHud.transform);
        oldHud.ShieldAmountLabel = Label("Shield", oldHud.transform);
        oldHud.MagnetAmountLabel = Label("Magnet", oldHud.transform);
        oldHud.DebugTrackDifficultylabel = Label("Difficulty", oldHud.transform);
        oldHud.ShipUnlockedLabel = Label("Unlocked", oldHud.transform);
        // The inventory belongs to the headset HUD, so in mono mode it is hidden along with that
        // HUD.
        var inventory = Add<InventoryIcon>("Inventory", headsetHud);
        inventory.CornerParentOpen = Obj("Corners open", inventory.transform);
        inventory.PickupParent = Obj("Pickups", inventory.transform);
        inventory.LabelText = Label("Pickup", inventory.transform);
        for (int i = 0; i < 4; i++)
        {
            // Each index gets two sprites of the same name, one closed under the inventory and one
            // open under CornerParentOpen.
            inventory.CornersClosed.Add(Sprite("Corner " + i, inventory.transform, "CornerClosed"));
            inventory.CornersOpen.Add(Sprite("Corner " + i, inventory.CornerParentOpen.transform, "CornerOpen"));
        }
        foreach (var type in new[] { PickupManager.ePickupType.MINE, PickupManager.ePickupType.MAGNET, PickupManager.ePickupType.SHIELD })
        {
            var icon = Add<InventoryIconPickup>(type + " icon", inventory.PickupParent.transform);
            icon.PickupType = type;
            icon.gameObject.AddComponent<UISprite>().spriteName = "Icon" + type;
            inventory.PickupIcons.Add(icon);
        }
        inventory.LabelArrows.Add(Sprite("Arrow left", inventory.transform, "ArrowLeft"));
        inventory.LabelArrows.Add(Sprite("Arrow right", inventory.transform, "ArrowRight"));
        // A null gaze root makes PAUSE a press-only button on the screen HUD.
        Button("PAUSE", screenHud, game.HUDUI2D.gameObject, "Pause", null, 0f, 0f);

        RaceMenu(manager, InGameUIManager.eInGameUIMenu.GAMEOVER, InGameUIContext.eID.SCORES, out var overPanel);
        var over = overPanel.gameObject.AddComponent<GameOverMenu>();
        Label("Caption", overPanel, "GAME OVER");
        over.ScoreLatestLabel = Label("SCORE", overPanel);
        over.DistanceLatestLabel = Label("DISTANCE", overPanel);
        over.OrbsLatestLabel = Label("ORBS", overPanel);
        over.ScoreRecordLabel = Label("BEST SCORE", overPanel);
        over.DistanceRecordLabel = Label("BEST DISTANCE", overPanel);
        over.OrbsRecordLabel = Label("BEST ORBS", overPanel);
        over.ScoreNewRecordLabel = Label("NEW SCORE RECORD", overPanel, "NEW RECORD!");
        over.DistanceNewRecordLabel = Label("NEW DISTANCE RECORD", overPanel, "NEW RECORD!");
        over.OrbsNewRecordLabel = Label("NEW ORBS RECORD", overPanel, "NEW RECORD!");
        over.ShipUnlockMessage = Label("Unlock", overPanel);
        var overGaze = gazeRoots[(int)InGameUIManager.eInGameUIMenu.GAMEOVER];
        Button("RESTART", overPanel, over.gameObject, "Restart", overGaze, -7f, 0f);
        Button("EXIT", overPanel, over.gameObject, "Exit", overGaze, 7f, 0f);

        RaceMenu(manager, InGameUIManager.eInGameUIMenu.PAUSE, InGameUIContext.eID.SCORES, out var pausePanel);
        var pause = pausePanel.gameObject.AddComponent<InGamePauseMenu>();
        Label("Caption", pausePanel, "PAUSED");
        var pauseGaze = gazeRoots[(int)InGameUIManager.eInGameUIMenu.PAUSE];
        string[] pauses = { "CONTINUE", "RESTART", "EXIT", "RECALIBRATE" };
        for (int i = 0; i < pauses.Length; i++)
            Button(pauses[i], pausePanel, pause.gameObject, pauses[i][0] + pauses[i].Substring(1).ToLowerInvariant(), pauseGaze, 0f, -12f * i);

        var track = Track();
        Add<PickupManager>("PickupManager", null);
        var meteors = Add<MeteorShowerController>("Meteors", null);
        meteors.ExplodePrefab = Add<Explosion>("Explosion", _prefabs);
        var boss = Boss();
        game.Boss = boss;
        var ship = Ship(track, boss);
        game.PlayerShip = ship;
        string[] steer = { "LEFT", "RIGHT" };
        // Builds the handler names "ShipLeft" and "ShipRight" on the ship object, as press-only
        // buttons on the screen HUD.
        for (int i = 0; i < 2; i++) Button(steer[i], screenHud, ship.gameObject, "Ship" + steer[i][0] + steer[i].Substring(1).ToLowerInvariant(), null, 0f, 0f);

        var magnet = Add<MagnetEffectRenderer>("MagnetEffect", null);
        magnet.MountPoint = ship.Ship;
        magnet.Ship = ship;
        magnet.mat = Mat("MagnetLines");

        var drones = Add<DroneAttackController>("Drones", null);
        for (int i = 0; i < 3; i++)
        {
            drones.DroneSpawnPoints.Add(Blank("Spawn " + i, drones.transform).gameObject.AddComponent<DroneSpawnPoint>());
            // Spawn points lie at height 60 and 60 units out, rotated 90 degrees apart around the
            // up axis: i = 0 gives (0, 60, 60) and i = 1 gives (60, 60, 0).
            drones.DroneSpawnPoints[i].transform.position = Quaternion.AngleAxis(90f * i, Vector3.up) * new Vector3(0f, 60f, 60f);
            var hover = Blank("Hover " + i, drones.transform).gameObject.AddComponent<DroneHoverPoint>();
            // The hover points' LaneIDs 0 to 2 match the three lanes that `show` samples.
            hover.LaneID = i;
            drones.DroneHoverPoints.Add(hover);
            drones.DroneExitPoints.Add(Blank("Exit " + i, drones.transform).gameObject.AddComponent<DroneExitPoint>());
            // The exit points sit 45 degrees past each spawn point, at height -60.
            drones.DroneExitPoints[i].transform.position = Quaternion.AngleAxis(90f * i + 45f, Vector3.up) * new Vector3(0f, -60f, 60f);
        }
        var drone = Add<Drone>("Drone", _prefabs);
        drone.MoveSpeedCurve = Ease();
        drone.ExitDipCurve = Bump();
        drone.SecondaryAnimationObject = Blank("DroneBody", drone.transform).transform;
        drone.Laser = Add<DroneLaser>("DroneLaser", drone.transform);
        drone.Laser.Ship = ship;
        // The drone laser reuses the meteor explosion template rather than a template of its own.
        drone.Laser.ExplodePrefab = meteors.ExplodePrefab;
        drone.Laser.Laser = Add<WSP_HighRezLaser>("Beam", drone.Laser.transform);
        var target = Add<DroneTarget>("LaserTarget", drone.transform);
        target.Laser = drone.Laser;
        target.EnableExplosion = true;
        // The trigger box gives the laser target a 2x2x2 volume on the drone template.
        var targetBox = target.gameObject.AddComponent<BoxCollider>();
        targetBox.isTrigger = true;
        targetBox.size = new Vector3(2f, 2f, 2f);
        drone.Laser.Laser.CurrentTarget = target.transform;
        drones.DronePrefab = drone;

        Skybox();
        var hud3d = Add<HUD3D>("HUD3D", null);
        hud3d.RotateParent = Obj("HUD3D pivot", hud3d.transform).transform;
        hud3d.TopTallMat = Mat("HudTall");
        hud3d.TopShortMat = Mat("HudShort");
        hud3d.BottomMat = Mat("HudBottom");
        var surface = Add<InGameUISurface>("UISurface", rig);
        // _head was set by CameraRig earlier in this build, so the surface follows the head
        // camera.
        surface.LookDirection = _head;
        surface.SurfaceCylinderFull = Blank("SurfaceFull", surface.transform).transform;
        surface.SurfaceCylinderTop = Blank("SurfaceTop", surface.transform).transform;
    }
}
