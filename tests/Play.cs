using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game through the start (example/): a fresh start on prefs of its own, driven by the
// commands the start takes. Any exception a script throws fails the test.
public sealed class Play : IDisposable
{
    public readonly Host Host;
    public readonly string Prefs;
    public readonly bool Mono;

    /// <summary>
    /// With no prefs given, a new empty temp file stands for a first run. Passing another play's
    /// Prefs carries its saved state over.
    /// </summary>
    public Play(GameConfig.eStereoMode mode = GameConfig.eStereoMode.CARDBOARD, string prefs = null)
    {
        Prefs = prefs ?? Path.GetTempFileName();
        Mono = mode == GameConfig.eStereoMode.MONO;
        // a new process starts with the intro
        typeof(MainMenuUIManager).GetField("_firstSet", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        Host = new Host(mode, Prefs, 1);
    }

    public static string PrefsWith(params string[] lines)
    {
        string file = Path.GetTempFileName();
        File.WriteAllLines(file, lines);
        return file;
    }

    public string Do(params string[] commands) => string.Concat(commands.Select(Host.Execute));
    public string Show() => Do("show");

    // look at a button until its look timer presses it (or touch it, in mono)
    public void Tap(string button) => Do(Mono ? new[] { "press " + button, "wait 0.5" } : new[] { "gaze " + button, "wait 2.6" });

    /// <summary>
    /// Polls in 0.1-second game steps, so seconds limits game time, not wall time. A timeout names
    /// the caller's line.
    /// </summary>
    public void WaitFor(Func<bool> done, float seconds, [CallerLineNumber] int line = 0)
    {
        for (float t = 0f; !done(); t += 0.1f)
        {
            Assert.True(t < seconds, "timed out waiting at line " + line);
            Do("wait 0.1");
        }
    }

    public void ToMenu() => Do("key Space", "wait 1");

    public void ToRace()
    {
        ToMenu();
        Tap("PLAY");
        Tap("SELECT");
        // The tutorials appear only on a first run, so CONTINUE is tapped only when that menu is
        // open.
        if (MainMenuUIManager.instance && MainMenuUIManager.instance.GetMenu() == MainMenuUIManager.eID.TUTORIALS) Tap("CONTINUE");
        WaitFor(() => Game.instance, 3f);
        Do("look 0 0");
        WaitFor(() => Game.instance.GameState == Game.eGameState.RUNNING, 6f);
    }

    public static TrackSegmentRuntime Ahead(float degrees, int lane)
    {
        return TrackGenerator.instance.getTrackFeatureAtPosition(ShipPhysics.instance.getThetaPreBoost() + degrees, lane, out _);
    }

    public static TrackSegmentRuntime[] Segments() => UnityEngine.Object.FindObjectsOfType<TrackSegmentRuntime>();

    /// <summary>
    /// Script errors are checked only here, so an exception fails the test even when every
    /// assertion passed.
    /// </summary>
    public void Dispose()
    {
        Assert.Empty(PlayerLoop.Errors);
    }
}
