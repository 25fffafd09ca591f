// The host's part of the start: it runs the player loop in fixed steps and turns the player's
// commands (head, gaze, touches, keys, sliders) into the engine state the scripts read; `show`
// prints what the player would see and hear.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public class Host
{
    public const float FrameTime = 0.02f;

    /// <summary>
    /// Every Host shares the engine's static state (PlayerLoop, Cardboard.SDK, Input, MasterAudio,
    /// PlayerPrefs) rather than owning any, so the steps below re-initialise that state in a fixed
    /// order before the first command runs.
    /// </summary>
    public Host(GameConfig.eStereoMode mode = GameConfig.eStereoMode.CARDBOARD, string prefs = "playerprefs.txt", int seed = 1)
    {
        PlayerLoop.Reset();
        // Mode has to be set before level 0 is built, because BuildLoader copies Scenes.Mode into
        // GameConfig and BuildRace reads it again later.
        Scenes.Mode = mode;
        PlayerPrefs.path = prefs;
        PlayerPrefs.Reload();
        UnityEngine.Random.InitState(seed);
        Cardboard.SDK.HeadRotation = Quaternion.identity;
        Input.SetTouch(false);
        // The played-sound list is emptied here, so the first `show` reports only sounds made from
        // this start on.
        MasterAudio.Played.Clear();
        // The builder is installed before LoadLevel(0), so that every level, including the loader,
        // is built by Scenes.Build.
        PlayerLoop.LevelBuilder = Scenes.Build;
        PlayerLoop.LoadLevel(0);
        Application.LoadLevel(1);
        // Two frames run before the constructor returns, so the first command meets a main menu
        // that has already been updated.
        Frame();
        Frame();
    }

    public bool Quit => PlayerLoop.QuitRequested;

    /// <summary>
    /// Copies the commanded head rotation onto the main camera before stepping, so the scripts see
    /// the new head pose in this same frame. The check skips the copy whenever no main camera
    /// exists.
    /// </summary>
    public void Frame()
    {
        var head = Camera.main;
        if (head) head.transform.localRotation = Cardboard.SDK.HeadRotation;
        PlayerLoop.Frame(FrameTime);
    }

    /// <summary>
    /// Turns seconds into a whole number of fixed frames: 0.5 s gives 25 frames. A span shorter
    /// than half a frame rounds to zero frames. The loop stops early once quit is requested, and
    /// eachFrame runs before each frame so that frame sees its effect.
    /// </summary>
    public void Wait(float seconds, Action eachFrame = null)
    {
        for (int i = 0, n = Mathf.RoundToInt(seconds / FrameTime); i < n && !Quit; i++)
        {
            eachFrame?.Invoke();
            Frame();
        }
    }

    // the head's yaw that looks at the ship; steering works within Pointer.MaxThetaActive of it
    public static float ShipYaw() => ShipPhysics.instance.getThetaPreBoost() + 180f - Scenes.HeadYaw;

    /// <summary>
    /// Parses with the invariant culture, so "0.5" reads the same in any locale; a malformed number
    /// throws FormatException, which the command loop prints as "? message".
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>
    /// Returns the first component of type T whose object carries this exact name; finding none
    /// throws ArgumentException, which is reported rather than ending the run.
    /// </summary>
    static T Visible<T>(string name) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name) ?? throw new ArgumentException("no " + name + " to be seen");

    /// <summary>
    /// Only targets whose button is active in the hierarchy count, so buttons on hidden menu
    /// screens can be neither gazed at nor listed.
    /// </summary>
    static LookTimerCollisionItem[] GazeTargets() =>
        UnityEngine.Object.FindObjectsOfType<LookTimerCollisionItem>().Where(i => i.Button.gameObject.activeInHierarchy).ToArray();

    /// <summary>Turns the head so that the pointer looks at the gaze target of button NAME.</summary>
    public void Gaze(string name)
    {
        var item = GazeTargets().FirstOrDefault(i => i.Button.name == name) ?? throw new ArgumentException("no " + name + " to look at");
        var head = Camera.main.transform;
        Vector3 target = item.transform.TransformPoint(item.GetComponent<BoxCollider>().center);
        // LookRotation gives the world rotation from the head to the collider's centre;
        // multiplying by the inverse of the rig's rotation turns it into the local rotation that
        // Frame writes to the camera.
        Cardboard.SDK.HeadRotation = Quaternion.Inverse(head.parent.rotation) * Quaternion.LookRotation(target - head.position);
    }

    public string Execute(string line)
    {
        // A null separator splits on any whitespace, and empty entries are dropped, so extra
        // spaces are harmless; blank lines and lines starting with # do nothing.
        string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return "";
        // A missing argument indexes past the end of w and throws IndexOutOfRangeException, which
        // the command loop reports.
        switch (w[0])
        {
            case "wait": Wait(Number(w[1])); break;
            // Takes pitch, then yaw, in degrees with no roll; "look 0 90" turns the head 90
            // degrees to the right of the rig's forward.
            case "look": Cardboard.SDK.HeadRotation = Quaternion.Euler(Number(w[1]), Number(w[2]), 0f); break;
            case "gaze": Gaze(w[1]); break;
            case "press": Visible<LookTimerButton>(w[1]).Press(); break;
            case "hold":
                var held = Visible<LookTimerButton>(w[1]);
                Input.SetTouch(true);
                // The touch stays down for the whole span and the button is pressed before every
                // frame; the `if (held)` check stops the presses once the button object has been
                // destroyed.
                Wait(Number(w[2]), () => { if (held) held.Press(); });
                Input.SetTouch(false);
                break;
            case "key":
                // Key names match case-insensitively, and one frame runs so the press is seen
                // before the next command.
                Input.PressKey(Enum.Parse<KeyCode>(w[1], true));
                Frame();
                break;
            case "touch":
                Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0f);
                Input.SetTouch(true);
                break;
            case "release": Input.SetTouch(false); break;
            case "slide": Visible<UISlider>(w[1]).value = Number(w[2]); break;
            // Only `show` and unknown commands produce output; the rest return "" so nothing is
            // printed.
            case "show": return Show();
            default: return "unknown command: " + w[0] + "\n";
        }
        return "";
    }

    static bool Shown(UIWidget w)
    {
        // A widget counts as seen only if it is active, has alpha above zero and sits under no
        // UIPanel with alpha zero; BuildRace hides one of its two HUDs in exactly this way.
        if (!w.gameObject.activeInHierarchy || w.alpha <= 0f) return false;
        for (var t = w.transform; t != null; t = t.parent)
            if (t.GetComponent<UIPanel>() is UIPanel p && p.alpha <= 0f) return false;
        return true;
    }

    static char Symbol(TrackSegmentRuntime seg)
    {
        if (seg == null) return '?';
        switch (seg.Type)
        {
            case TrackFeature.eType.BOOST: return '>';
            case TrackFeature.eType.BRIDGE: return '=';
            case TrackFeature.eType.SLOWZONE: return '~';
            case TrackFeature.eType.GAP: return 'x';
            case TrackFeature.eType.JUMP: return '^';
        }
        // Track features take precedence; otherwise the first non-empty pickup list wins in the
        // order mines, magnets, shields, orbs, so a segment holding both a mine and an orb prints
        // 'm'.
        return seg.Mines.Count > 0 ? 'm' : seg.Magnets.Count > 0 ? 'u' : seg.Shields.Count > 0 ? 's' : seg.Orbs.Count > 0 ? 'o' : '.';
    }

    public string Show()
    {
        var sb = new StringBuilder();
        if (Application.loadedLevel == 1)
            sb.AppendLine("level 1, main menu: " + MainMenuUIManager.instance.GetMenu());
        else
            sb.AppendLine("level 2, race: " + InGameUIManager.instance.Getmenu() + (Game.instance.IsPaused() ? " (paused)" : ""));
        // Labels are filtered by visibility and empty text, but sliders and toggles are listed
        // whether shown or not.
        foreach (var label in UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => Shown(l) && l.text != ""))
            sb.AppendLine("  " + label.name + ": " + label.text);
        foreach (var slider in UnityEngine.Object.FindObjectsOfType<UISlider>())
            sb.AppendLine("  " + slider.name + " slider: " + slider.value.ToString("0.00", CultureInfo.InvariantCulture));
        foreach (var toggle in UnityEngine.Object.FindObjectsOfType<UIToggle>())
            sb.AppendLine("  " + toggle.name + ": " + (toggle.value ? "on" : "off"));
        var sprites = UnityEngine.Object.FindObjectsOfType<UISprite>().Where(s => Shown(s) && s.spriteName != "").Select(s => s.spriteName);
        if (sprites.Any()) sb.AppendLine("  sprites: " + string.Join(" ", sprites));
        bool mono = GameConfig.instance.StereoMode == GameConfig.eStereoMode.MONO;
        // In mono mode every LookTimerButton is listed for `press`; otherwise only the buttons
        // with an active gaze target are listed for `gaze`.
        var buttons = mono ? UnityEngine.Object.FindObjectsOfType<LookTimerButton>().Select(b => b.name) : GazeTargets().Select(i => i.Button.name);
        sb.AppendLine((mono ? "buttons to press: " : "buttons to gaze at: ") + string.Join(", ", buttons));

        var ship = ShipPhysics.instance;
        // Death outranks falling, so a ship that is both prints "dead".
        string state = ship.IsDead ? "dead" : ship.IsFalling() ? "falling" : "running";
        string model = ship.ShipSelector.Ships.First(m => m.activeSelf).name;
        sb.AppendLine("ship: " + model + ", lane " + ship.getLane() + ", " + state + (Game.instance && ship.IsInvinsible() ? ", invincible" : "")
            + (Game.instance ? ", seen at yaw " + ShipYaw().ToString("0", CultureInfo.InvariantCulture) : ""));
        if (Application.loadedLevel == 2 && Game.instance.GameState == Game.eGameState.RUNNING)
        {
            for (int lane = 0; lane < 3; lane++)
            {
                var ahead = new StringBuilder();
                // Samples 12 segments per lane, starting at the ship's angle; with the 5-degree
                // segments that Scenes builds, this covers angles from 0 to 55 degrees ahead.
                for (int k = 0; k < 12; k++)
                    ahead.Append(Symbol(TrackGenerator.instance.getTrackFeatureAtPosition(ship.getThetaPreBoost() + k * TrackGenerator.instance.SegmentSizeDegrees, lane, out _)));
                sb.AppendLine("  lane " + lane + " ahead: " + ahead + (lane == ship.getLane() ? "  <- ship" : ""));
            }
            sb.AppendLine("  section " + ship.getCurrentTemplate()?.Name + ", boss laser " + (BossPhysics.instance.Laser.LaserFiring ? "on" : "off")
                + ", drones " + UnityEngine.Object.FindObjectsOfType<Drone>().Length + ", pickup " + PickupManager.instance.GetCurrentPickup());
        }
        var sky = UnityEngine.Object.FindObjectsOfType<SkyboxTransitionManager>().FirstOrDefault();
        if (sky) sb.AppendLine("skybox: " + sky.SkyboxMatFront.mainTexture.name);
        var sounds = new StringBuilder();
        for (int i = 0, n; i < MasterAudio.Played.Count; i += n)
        {
            // Counts how many following entries repeat entry i, and the outer loop then skips past
            // them: [A, A, B] prints " A x2 B".
            for (n = 1; i + n < MasterAudio.Played.Count && MasterAudio.Played[i + n] == MasterAudio.Played[i]; n++) { }
            sounds.Append(" " + MasterAudio.Played[i] + (n > 1 ? " x" + n : ""));
        }
        sb.AppendLine("sounds:" + sounds);
        // Clearing after each report means the next `show` lists only the sounds played since this
        // one.
        MasterAudio.Played.Clear();
        return sb.ToString();
    }
}
