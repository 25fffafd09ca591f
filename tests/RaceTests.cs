/*
 * Drives a race through Play: most tests call ToRace to reach a running race, then steer with
 * look, hold and wait commands or change the game directly through singletons such as
 * Game.instance, a segment from Play.Ahead, or the pickup and attack controllers. Results are
 * checked in show's text, in the scripts' state and in the sound names MasterAudio.Played records.
 * Some tests clear that list first so that only new sounds count. The last test instead runs the
 * example program as its own process on a sample input and checks the order of the screens it
 * prints.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The race, played through the start.
public class RaceTests
{
    /// <summary>
    /// The names are joined with spaces and tests search with Contains, so a short name such as orb
    /// also matches any longer name that contains it.
    /// </summary>
    static string Sounds() => string.Join(" ", MasterAudio.Played);

    [Fact]
    public void CountdownCountsThreeTwoOneGoThenTheRaceRuns()
    {
        // NOTFIRSTRUN=1 skips the tutorials, so PLAY then SELECT goes straight to the countdown.
        using var play = new Play(prefs: Play.PrefsWith("NOTFIRSTRUN=1"));
        play.ToMenu();
        play.Tap("PLAY");
        play.Tap("SELECT");
        play.WaitFor(() => Game.instance, 3f);
        play.Do("wait 0.1");
        var label = Object.FindObjectsOfType<CountdownMenu>()[0].CountdownLabel;
        var seen = new List<string>();
        while (Game.instance.GameState == Game.eGameState.COUNTDOWN)
        {
            // Sampling every 0.1 seconds adds each non-empty text only when it differs from the
            // last one kept, so blank frames between numbers never repeat an entry.
            if (label.text != "" && seen.LastOrDefault() != label.text) seen.Add(label.text);
            play.Do("wait 0.1");
        }
        Assert.Equal(new[] { "3", "2", "1", "GO!" }, seen);
        Assert.Contains("race: HUD", play.Show());
    }

    [Fact]
    public void TrackIsBuiltFromSectionsNoHarderThanTheRaceIsNow()
    {
        using var play = new Play();
        play.ToRace();
        // Right after the race starts, every segment comes from the Warm-up template.
        Assert.All(Play.Segments(), s => Assert.Equal("Warm-up", s.Template.Name));
        // The for's step restarts the game and waits two seconds, so the lane check runs before
        // any restart and after the first; the second restart gets no lane check, but the loop
        // below runs on it. In each lane exactly one segment lacks a LastSeg that links forward to
        // it.
        for (int restart = 0; restart < 2; restart++, Game.instance.RestartGame(), play.Do("wait 2"))
            foreach (var lane in Play.Segments().GroupBy(s => s.LaneID))
                Assert.Single(lane, s => !(s.LastSeg && s.LastSeg.NextSeg == s));
        var seen = new HashSet<string>();
        // Twelve samples five seconds apart check every live segment against the current
        // difficulty and need at least three template names overall.
        for (int i = 0; i < 12; i++)
        {
            play.Do("wait 5");
            foreach (var seg in Play.Segments())
            {
                Assert.True(seg.Template.Difficulty <= Game.instance.GetTrackDifficulty());
                seen.Add(seg.Template.Name);
            }
        }
        Assert.True(seen.Count >= 3);
    }

    [Fact]
    public void LookingAtALaneSteersTheShipThere()
    {
        using var play = new Play();
        play.ToRace();
        // A negative first look value steers from lane 1 to lane 0, and a positive one to lane 2.
        play.Do("look -10 0", "wait 1.5");
        Assert.Equal(0, ShipPhysics.instance.getLane());
        play.Do("look 10 0", "wait 2");
        Assert.Contains("lane 2, running", play.Show());
        // Looking 12 down for a second takes getVerticalAngle below -11.
        play.Do("look 12 0", "wait 1");
        Assert.True(ShipPhysics.instance.getVerticalAngle() < -11f);
        // With the head turned 30 degrees either way, the same -10 that chose lane 0 leaves the
        // ship in lane 2.
        foreach (string yaw in new[] { "30", "-30" })
        {
            play.Do("look -10 " + yaw, "wait 2");
            Assert.Equal(2, ShipPhysics.instance.getLane());
        }
    }

    [Fact]
    public void InMonoModeHeldTouchButtonsSteerTheShip()
    {
        using var play = new Play(GameConfig.eStereoMode.MONO);
        play.ToRace();
        Assert.Contains("buttons to press: PAUSE, LEFT, RIGHT", play.Show());
        // Holding LEFT for 1.5 seconds moves the ship one lane to lane 0, and holding RIGHT for 3
        // seconds crosses two lanes to lane 2.
        play.Do("hold LEFT 1.5");
        Assert.Equal(0, ShipPhysics.instance.getLane());
        play.Do("hold RIGHT 3");
        Assert.Equal(2, ShipPhysics.instance.getLane());
    }

    [Fact]
    public void AGapAheadMakesTheShipFallAndRespawn()
    {
        using var play = new Play();
        play.ToRace();
        // Four seconds in lane 0 pass first, and by then the ship is no longer invincible.
        play.Do("look -10 0", "wait 4");
        Assert.False(ShipPhysics.instance.IsInvinsible());
        // Exploding the lane-0 segments two to six segment widths ahead opens a gap that the ship
        // must fall into within three seconds.
        for (int k = 2; k <= 6; k++) Play.Ahead(k * TrackGenerator.instance.SegmentSizeDegrees, 0).Explode();
        play.WaitFor(() => ShipPhysics.instance.IsFalling(), 3f);
        Assert.Contains("lane 0, falling", play.Show());
        // After the respawn the crash sound has played, the ship runs invincible and the current
        // step is 1 to one decimal place.
        play.WaitFor(() => !ShipPhysics.instance.IsFalling(), 4f);
        Assert.Contains("rg_crash", Sounds());
        Assert.Contains(", running, invincible", play.Show());
        Assert.Equal(1f, Game.instance.getCurrentStep(), 1);
    }

    [Fact]
    public void BoostsSlowZonesAndJumpsAheadActOnTheShip()
    {
        using var play = new Play();
        play.ToRace();
        // The step is raised by 2 at the start, so a step under 2 after the boost shows that the
        // boost lowered it.
        Game.instance.incStep(2f);
        play.Do("wait 3.5");
        // Place turns the lane-1 segment 20 degrees ahead of the ship's pre-boost angle into the
        // given type, with side, slow-zone type and jump profile set so that any type is complete.
        // It then clears the sounds and waits 2.5 seconds for the ship to reach it.
        void Place(TrackFeature.eType type)
        {
            var seg = Play.Ahead(20f, 1);
            seg.Type = type;
            seg.Side = TrackFeature.eSide.CENTRE;
            seg.SlowZoneType = TrackFeature.eSlowZoneType.SLOW_ZONE;
            seg.JumpProfile = TrackFeature.eJumpProfile.HALF_TALL;
            MasterAudio.Played.Clear();
            play.Do("wait 2.5");
        }
        Place(TrackFeature.eType.BOOST);
        Assert.Contains("rg_boost", Sounds());
        float step = Game.instance.getCurrentStep();
        Assert.True(step < 2f);
        Place(TrackFeature.eType.SLOWZONE);
        Assert.Contains("SlowdownHit", Sounds());
        // The slow zone adds between 0.4 and 0.5 to the step measured after the boost.
        Assert.InRange(Game.instance.getCurrentStep() - step, 0.4f, 0.5f);
        Place(TrackFeature.eType.JUMP);
        // The HALF_TALL jump lifts getAlt above 10, and rg_land1 must sound within three more
        // seconds.
        Assert.True(ShipPhysics.instance.getAlt() > 10f);
        play.WaitFor(() => Sounds().Contains("rg_land1"), 3f);
    }

    [Fact]
    public void OrbsAndDistanceMakeTheScore()
    {
        using var play = new Play();
        play.ToRace();
        // Looking 13.5 up gives ten seconds to collect orbs.
        play.Do("look -13.5 0", "wait 10");
        int orbs = Game.instance.GetOrbsCollected();
        Assert.True(orbs > 0);
        // The distance share is whole metres times ScorePerKM divided by 1000 in integer
        // arithmetic, and the score minus the orb points may be up to one below it. For example,
        // 850 metres at a ScorePerKM of 1000 gives 850, so either 849 or 850 passes.
        int distanceScore = Game.instance.GetDistanceMetres() * Game.instance.ScorePerKM / 1000;
        Assert.InRange(Game.instance.GetScore() - orbs * Game.instance.OrbScore, distanceScore - 1, distanceScore);
        // Energy must equal orbs times EnergyAwardedForOrb to three decimal places, so in this run
        // the energy comes from orbs alone.
        Assert.Equal(orbs * Game.instance.EnergyAwardedForOrb, Game.instance.GetEnergy(), 3);
        Assert.Contains("orb", Sounds());
    }

    [Fact]
    public void ALifeIsAwardedAtEveryAwardDistance()
    {
        using var play = new Play();
        play.ToRace();
        // Lowering AwardLifeDistance to 500 and restarting brings the award within 30 seconds.
        // Just past 501 there are 2 lives and the HUD message, and 4.5 seconds later the sprites
        // show two lives lit out of three.
        Game.instance.AwardLifeDistance = 500f;
        Game.instance.RestartGame();
        play.WaitFor(() => Game.instance.GetDistanceTravelled() > 501f, 30f);
        play.Do("wait 0.1");
        Assert.Equal(2, Game.instance.GetNumLives());
        Assert.Equal("LIFE AWARDED!", Game.instance.HUDUIVR.MessageLabel.text);
        play.Do("wait 4.5");
        Assert.Contains("sprites: LifeHoundOn LifeHoundOn LifeHoundOff", play.Show());
    }

    [Fact]
    public void TheBossCatchingUpEndsTheRaceAndTheScoreScreenKeepsTheRecords()
    {
        using var play = new Play();
        play.ToRace();
        // Once the boss is no longer passive, pickups are reset and the step is raised by
        // NumberOfSteps, and the race must reach GAMEOVER within ten seconds.
        play.WaitFor(() => !BossPhysics.instance.IsPassive(), 20f);
        PickupManager.instance.Reset();
        Game.instance.incStep(Game.instance.NumberOfSteps);
        play.WaitFor(() => Game.instance.GameState == Game.eGameState.GAMEOVER, 10f);
        string over = play.Show();
        Assert.Contains("race: GAMEOVER", over);
        Assert.Contains("lane 1, dead", over);
        Assert.Contains("SCORE: " + Game.instance.GetScore(), over);
        // On fresh prefs the best score shown is 0, while the new score is already written as
        // HighestScore and the new-record label is active.
        Assert.Contains("BEST SCORE: 0", over);
        Assert.Contains("HighestScore=" + Game.instance.GetScore(), File.ReadAllText(play.Prefs));
        Assert.True(Object.FindObjectsOfType<GameOverMenu>()[0].ScoreNewRecordLabel.gameObject.activeSelf);

        // RESTART goes back to a countdown with a living ship, and the second game over then exits
        // to the main menu.
        play.Tap("RESTART");
        Assert.Contains("race: COUNTDOWN", play.Show());
        play.WaitFor(() => Game.instance.GameState == Game.eGameState.RUNNING, 6f);
        Assert.False(ShipPhysics.instance.IsDead);
        play.WaitFor(() => !BossPhysics.instance.IsPassive(), 20f);
        Game.instance.incStep(Game.instance.NumberOfSteps);
        play.WaitFor(() => Game.instance.GameState == Game.eGameState.GAMEOVER, 10f);
        play.Tap("EXIT");
        play.Do("wait 1");
        Assert.Contains("main menu: MAIN", play.Show());
    }

    [Fact]
    public void MinesMagnetsAndShieldsAppearAheadAndACollectedOneShowsInTheInventory()
    {
        using var play = new Play();
        play.ToRace();
        // The test waits up to 30 seconds for a segment that holds a shield and requires that
        // segment not to be a gap.
        play.WaitFor(() => Play.Segments().Any(s => s.Shields.Count > 0), 30f);
        var seg = Play.Segments().First(s => s.Shields.Count > 0);
        Assert.NotEqual(TrackFeature.eType.GAP, seg.Type);
        Vector3 at = seg.Shields[0].transform.localPosition;
        // The shield's local y and z give its angle around the track; for example, y = 1 and z = 1
        // give 45, so the command looks at -45 with the ship's yaw from Host.ShipYaw.
        float beta = Mathf.Atan2(at.y, at.z) * Mathf.Rad2Deg;
        play.Do("look " + (-beta) + " " + Host.ShipYaw());
        // The shield must become the current pickup and leave the ship invincible, and a second
        // later show lists it; after that, mines and magnets must each appear on some segment
        // within 30 seconds.
        play.WaitFor(() => PickupManager.instance.GetCurrentPickup() == PickupManager.ePickupType.SHIELD, 8f);
        Assert.True(ShipPhysics.instance.IsInvinsible());
        play.Do("wait 1");
        Assert.Contains("Pickup: SHIELD", play.Show());
        play.WaitFor(() => Play.Segments().Any(s => s.Mines.Count > 0) && Play.Segments().Any(s => s.Magnets.Count > 0), 30f);
    }

    [Fact]
    public void DronesBlowHolesInTheTrack()
    {
        using var play = new Play();
        play.ToRace();
        // One drone must leave a segment of gap type DEFINITLY_NOT_THERE with active debris, play
        // the laser and blast sounds, show in the drone count and leave at least one live
        // Explosion.
        DroneAttackController.instance.TrySpawn(1);
        play.WaitFor(() => Play.Segments().Any(s => s.GapType == TrackFeature.eGapType.DEFINITLY_NOT_THERE && s.Debris.gameObject.activeSelf), 20f);
        Assert.Contains("laser1", Sounds());
        Assert.Contains("blastDeep", Sounds());
        Assert.Contains("drones 1", play.Show());
        Assert.NotEmpty(Object.FindObjectsOfType<Explosion>());
    }

    [Fact]
    public void MeteorShowersBlowHolesInTheTrackWhereAttacksAreAllowed()
    {
        using var play = new Play();
        play.ToRace();
        // After attacks are allowed, the meteor controller is reset and the sounds cleared, so
        // only this shower's blast counts. Every explosion must lie within 1 of CylinderRadius
        // from the origin.
        play.WaitFor(() => ShipPhysics.instance.AreAttacksAllowed(), 60f);
        MeteorShowerController.instance.Reset();
        MasterAudio.Played.Clear();
        play.WaitFor(() => Play.Segments().Any(s => s.GapType == TrackFeature.eGapType.DEFINITLY_NOT_THERE && s.Debris.gameObject.activeSelf), 4f);
        Assert.Contains("blastDeep", Sounds());
        var explosions = Object.FindObjectsOfType<Explosion>();
        Assert.NotEmpty(explosions);
        Assert.All(explosions, e => Assert.Equal(TrackGenerator.instance.CylinderRadius, e.transform.position.magnitude, 1f));
    }

    [Fact]
    public void TheSkyboxChangesAsTheShipTravels()
    {
        using var play = new Play();
        play.ToRace();
        Assert.Contains("skybox: Nebula", play.Show());
        // The skybox starts as Nebula, and 4.5 seconds after passing one metre beyond
        // SkyboxUpdateDistance it shows Red Giant.
        play.WaitFor(() => Game.instance.GetDistanceMetres() > Game.instance.SkyboxUpdateDistance + 1, 30f);
        play.Do("wait 4.5");
        Assert.Contains("skybox: Red Giant", play.Show());
    }

    [Fact]
    public void AScoreAboveTheUnlockScoreUnlocksTheShip()
    {
        using var play = new Play();
        play.ToRace();
        // A hundred orb scores unlock VIPER but not ONYX, and both the HUD and the game-over
        // screen carry the message. After EXIT, PLAY and NEXT select VIPER, so the unlock also
        // holds in the menu.
        for (int i = 0; i < 100; i++) Game.instance.IncScoreForOrb();
        play.Do("wait 0.1");
        Assert.True(Game.instance.GetShipUnlocked(GameConfig.eShipModel.VIPER));
        Assert.False(Game.instance.GetShipUnlocked(GameConfig.eShipModel.ONYX));
        Assert.Equal("VIPER SHIP UNLOCKED!", Game.instance.HUDUIVR.MessageLabel.text);
        Game.instance.GameOver();
        play.Do("wait 0.1");
        Assert.Contains("Unlock: VIPER SHIP UNLOCKED!", play.Show());
        play.Tap("EXIT");
        play.Tap("PLAY");
        play.Tap("NEXT");
        Assert.Equal(GameConfig.eShipModel.VIPER, GameConfig.SelectedShip);
    }

    [Fact]
    public void LookingDownPausesAndThePauseMenuContinuesOrRecalibrates()
    {
        using var play = new Play();
        play.ToRace();
        // A look down of 40 pauses the race, and the distance stays the same over three seconds of
        // waiting.
        play.Do("look 40 0", "wait 0.1");
        string paused = play.Show();
        Assert.Contains("race: PAUSE (paused)", paused);
        Assert.Contains("buttons to gaze at: CONTINUE, RESTART, EXIT, RECALIBRATE", paused);
        float distance = Game.instance.GetDistanceTravelled();
        play.Do("wait 3");
        Assert.Equal(distance, Game.instance.GetDistanceTravelled());
        play.Tap("CONTINUE");
        Assert.Contains("race: HUD", play.Show());
        // The head is turned to yaw 30 before looking down, so the pause also works off centre;
        // RECALIBRATE then sets the head's yaw to 0 and resumes.
        play.Do("look 0 30", "wait 0.5", "look 40 30", "wait 0.1");
        Assert.True(Game.instance.IsPaused());
        play.Tap("RECALIBRATE");
        Assert.Equal(0f, Cardboard.SDK.HeadRotation.eulerAngles.y);
        Assert.False(Game.instance.IsPaused());
    }

    [Fact]
    public void ThePauseMenuRestartsOrExitsToTheMainMenu()
    {
        using var play = new Play();
        play.ToRace();
        play.Do("look 40 0", "wait 0.1");
        play.Tap("RESTART");
        Assert.Contains("race: COUNTDOWN", play.Show());
        play.WaitFor(() => Game.instance.GameState == Game.eGameState.RUNNING, 6f);
        // The ship looks level for half a second after the restart before looking down again, and
        // the pause menu's EXIT reaches the main menu within a second.
        play.Do("look 0 0", "wait 0.5", "look 40 0", "wait 0.1");
        play.Tap("EXIT");
        play.Do("wait 1");
        Assert.Contains("main menu: MAIN", play.Show());
    }

    [Fact]
    public void TheSampleInTheReadmePlaysToTheRecords()
    {
        string prefs = Path.GetTempFileName();
        // Example.dll runs under dotnet on its own prefs file. Closing standard input after
        // sample.txt marks the end of the commands, and all output is read before WaitForExit so
        // that a full output pipe cannot stall the process.
        var start = new ProcessStartInfo("dotnet", "Example.dll --prefs " + prefs) { RedirectStandardInput = true, RedirectStandardOutput = true };
        using var process = Process.Start(start);
        process.StandardInput.Write(File.ReadAllText("sample.txt"));
        process.StandardInput.Close();
        string all = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        string[] order = { "main menu: MAIN", "main menu: TUTORIALS", "race: COUNTDOWN", "race: HUD", "race: PAUSE (paused)", "race: HUD", "race: GAMEOVER", "main menu: RECORDS" };
        int at = 0;
        // Each screen is searched from where the previous one was found, so the screens must
        // appear in this order, with HUD on both sides of the pause; a missing screen fails with
        // its name.
        foreach (string screen in order)
        {
            at = all.IndexOf(screen, at);
            Assert.True(at >= 0, screen);
        }
        // The records screen at the end must show a high score, so the sample's race was recorded.
        Assert.DoesNotContain("HIGH SCORE: NOT SET", all);
    }
}
