/*
 * Checks the game's rules by driving them through a Play harness. Each test makes a fresh Play in
 * a using block and moves it to the menu or into a race. It then edits track segments, pickups,
 * scores or game state directly through the game's singletons. Time is advanced with scripted
 * commands such as wait, look and gaze. Results are read back from those singletons, the HUD
 * message label, the game over menu or the prefs file Play writes.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules the game rests on, each through the game's own code in the scenes the start builds.
public class RuleTests
{
    /// <summary>
    /// Returns the segment Play.Ahead gives for an offset of 60 and index 1, with its Side
    /// overwritten so the zone checks start from a known side.
    /// </summary>
    static TrackSegmentRuntime Segment(TrackFeature.eSide side)
    {
        var seg = Play.Ahead(60f, 1);
        seg.Side = side;
        return seg;
    }

    [Fact]
    public void BridgesDropTheShipOffTheirSideAndSlowAndSafeZonesSlowOnOppositeSides()
    {
        using var play = new Play();
        play.ToMenu();
        var seg = Segment(TrackFeature.eSide.CENTRE);
        // On a CENTRE bridge a third argument of 0 stays on and 3 falls off, while the same 3 with
        // a second argument of 1 does not fall.
        Assert.False(ShipPhysics.isInBridgeFallZone(seg, 0f, 0f));
        Assert.True(ShipPhysics.isInBridgeFallZone(seg, 0f, 3f));
        Assert.False(ShipPhysics.isInBridgeFallZone(seg, 1f, 3f));
        // A LEFT bridge inverts the centre result, so 0 falls and 3 does not; a RIGHT bridge also
        // drops the ship at 0.
        seg.Side = TrackFeature.eSide.LEFT;
        Assert.False(ShipPhysics.isInBridgeFallZone(seg, 0f, 3f));
        Assert.True(ShipPhysics.isInBridgeFallZone(seg, 0f, 0f));
        seg.Side = TrackFeature.eSide.RIGHT;
        Assert.True(ShipPhysics.isInBridgeFallZone(seg, 0f, 0f));

        // A SLOW_ZONE counts at -3 but not at 0, and a SAFE_ZONE reverses that, which is what the
        // test name calls opposite sides.
        seg.SlowZoneType = TrackFeature.eSlowZoneType.SLOW_ZONE;
        Assert.True(ShipPhysics.isInSlowZoneZone(seg, 0f, -3f));
        Assert.False(ShipPhysics.isInSlowZoneZone(seg, 0f, 0f));
        Assert.False(ShipPhysics.isInSlowZoneZone(seg, 1f, -3f));
        seg.SlowZoneType = TrackFeature.eSlowZoneType.SAFE_ZONE;
        Assert.False(ShipPhysics.isInSlowZoneZone(seg, 0f, -3f));
        Assert.True(ShipPhysics.isInSlowZoneZone(seg, 0f, 0f));
    }

    [Fact]
    public void JumpsRiseFromTheirBaseToTheirHeight()
    {
        using var play = new Play();
        play.ToMenu();
        var seg = Segment(TrackFeature.eSide.CENTRE);
        float pitch;
        // HALF_SHORT stays flat with zero pitch at 0.4, then climbs from 0 at the midpoint to 10
        // at the end: at 0.75 it is halfway, 5.
        seg.JumpProfile = TrackFeature.eJumpProfile.HALF_SHORT;
        Assert.Equal(0f, seg.getJumpHeight(0.4f, out pitch));
        Assert.Equal(0f, pitch);
        Assert.Equal(5f, seg.getJumpHeight(0.75f, out pitch), 3);
        Assert.True(pitch > 0f);
        Assert.Equal(10f, seg.getJumpHeight(1f, out pitch), 3);
        // FULL_TALL climbs from the segment start, so 0.25 of the way gives 0.25 * 20 = 5.
        seg.JumpProfile = TrackFeature.eJumpProfile.FULL_TALL;
        Assert.Equal(5f, seg.getJumpHeight(0.25f, out pitch), 3);
        Assert.Equal(20f, seg.getJumpHeight(1f, out pitch), 3);

        // Typing the segment as JUMP makes track altitude follow the profile. Theta starts 60
        // degrees past the pre-boost angle, and getTrackFeatureAtPosition reports the fraction f
        // reached there. Adding (0.75 - f) segment widths lands on the 0.75 point, where FULL_TALL
        // gives 0.75 * 20 = 15.
        seg.Type = TrackFeature.eType.JUMP;
        float f, theta = ShipPhysics.instance.getThetaPreBoost() + 60f;
        TrackGenerator.instance.getTrackFeatureAtPosition(theta, 1, out f);
        theta += (0.75f - f) * TrackGenerator.instance.SegmentSizeDegrees;
        Assert.Same(seg, ShipPhysics.detectSegment(theta, 1));
        Assert.Equal(15f, ShipPhysics.detectTrackAlt(theta, 1, 0f, out pitch), 3);
        // The same point with a third argument of 3 reports 0 instead of 15.
        Assert.Equal(0f, ShipPhysics.detectTrackAlt(theta, 1, 3f, out pitch));
    }

    [Fact]
    public void AnInvincibleShipCrossesAGapButNotOneThatIsNotThere()
    {
        using var play = new Play();
        play.ToRace();
        // The race begins with the ship invincible, so plain GAP segments two to four widths ahead
        // are crossed during 0.8 seconds without a fall.
        Assert.True(ShipPhysics.instance.IsInvinsible());
        for (int k = 2; k <= 4; k++) Play.Ahead(k * TrackGenerator.instance.SegmentSizeDegrees, 1).Type = TrackFeature.eType.GAP;
        play.Do("wait 0.8");
        Assert.False(ShipPhysics.instance.IsFalling());
        // Marking those segments DEFINITLY_NOT_THERE overrides invincibility, and the ship must
        // start falling within one second.
        for (int k = 2; k <= 4; k++)
        {
            var seg = Play.Ahead(k * TrackGenerator.instance.SegmentSizeDegrees, 1);
            seg.Type = TrackFeature.eType.GAP;
            seg.GapType = TrackFeature.eGapType.DEFINITLY_NOT_THERE;
        }
        play.WaitFor(() => ShipPhysics.instance.IsFalling(), 1f);
    }

    [Fact]
    public void TheShipDoesNotChangeIntoALaneWithAGapBesideIt()
    {
        using var play = new Play();
        play.ToRace();
        // Index 0 is made a gap from two widths behind to eight ahead. After looking -10 the ship
        // still reports lane 1 at 0.5 seconds, and it reaches lane 0 only after 1.5 more seconds.
        for (int k = -2; k <= 8; k++) Play.Ahead(k * TrackGenerator.instance.SegmentSizeDegrees, 0).Type = TrackFeature.eType.GAP;
        play.Do("look -10 0", "wait 0.5");
        Assert.Equal(1, ShipPhysics.instance.getLane());
        play.Do("wait 1.5");
        Assert.Equal(0, ShipPhysics.instance.getLane());
    }

    [Fact]
    public void AFullEnergyBarStartsATurboThatDoublesOrbScoresAndDrawsTheShipAwayFromTheBoss()
    {
        using var play = new Play();
        play.ToRace();
        // A step of 2 gives the turbo something to reset, and orbs are added until energy reaches
        // 1.
        Game.instance.incStep(2f);
        while (Game.instance.GetEnergy() < 1f) Game.instance.IncScoreForOrb();
        // The turbo is not active at once; by 2.1 seconds it is on, with energy and step both back
        // at 0.
        Assert.False(Game.instance.IsTurboModeActive());
        play.Do("wait 2.1");
        Assert.True(Game.instance.IsTurboModeActive());
        Assert.Equal(0f, Game.instance.GetEnergy());
        Assert.Equal(0f, Game.instance.getCurrentStep());
        int score = Game.instance.GetScore();
        Game.instance.IncScoreForOrb();
        // During turbo one orb adds twice OrbScore, and the spin speed exceeds 1.3 times
        // StartSpeed.
        Assert.Equal(score + 2 * Game.instance.OrbScore, Game.instance.GetScore());
        Assert.True(TrackGenerator.instance.getSpinSpeed() > 1.3f * Game.instance.StartSpeed);
        // Waiting TurboModePeriod seconds ends the turbo.
        play.Do("wait " + Game.instance.TurboModePeriod);
        Assert.False(Game.instance.IsTurboModeActive());
    }

    [Fact]
    public void ShipsAlreadyUnlockedByTheRecordAreNotAnnouncedAgain()
    {
        // With a stored HighestScore of 12000, 100 orbs leave VIPER's unlock flag false and the
        // message label empty. Scoring past 30000 then sets ONYX's flag and shows its text.
        using var play = new Play(prefs: Play.PrefsWith("HighestScore=12000"));
        play.ToRace();
        for (int i = 0; i < 100; i++) Game.instance.IncScoreForOrb();
        play.Do("wait 0.1");
        Assert.False(Game.instance.GetShipUnlocked(GameConfig.eShipModel.VIPER));
        Assert.Equal("", Game.instance.HUDUIVR.MessageLabel.text);
        while (Game.instance.GetScore() < 30000) Game.instance.IncScoreForOrb();
        play.Do("wait 0.1");
        Assert.True(Game.instance.GetShipUnlocked(GameConfig.eShipModel.ONYX));
        Assert.Equal("ONYX SHIP UNLOCKED!", Game.instance.HUDUIVR.MessageLabel.text);
    }

    [Fact]
    public void OnlyBeatenRecordsAreReplaced()
    {
        // The stored score and orb records are too high to beat in 2 seconds, so they stay in the
        // prefs file and their record label stays hidden. The run length is still written, as the
        // integer part of the distance travelled.
        using var play = new Play(prefs: Play.PrefsWith("HighestScore=999999", "MostOrbs=999"));
        play.ToRace();
        play.Do("wait 2");
        Game.instance.GameOver();
        play.Do("wait 0.1");
        var over = Object.FindObjectsOfType<GameOverMenu>()[0];
        Assert.False(over.ScoreNewRecordLabel.gameObject.activeSelf);
        Assert.True(over.DistanceNewRecordLabel.gameObject.activeSelf);
        string kept = File.ReadAllText(play.Prefs);
        Assert.Contains("HighestScore=999999", kept);
        Assert.Contains("MostOrbs=999", kept);
        Assert.Contains("LongestRun=" + (int)Game.instance.GetDistanceTravelled(), kept);
    }

    [Fact]
    public void TheBossTakesALifeOnlyOnceAwakeWithItsLaserOnAndTheShipNotInvincible()
    {
        using var play = new Play();
        play.ToRace();
        // A low AwardLifeDistance plus a restart lets lives reach 2 within 15 seconds; raising it
        // afterwards keeps the count steady for the checks below.
        Game.instance.AwardLifeDistance = 100f;
        Game.instance.RestartGame();
        play.WaitFor(() => Game.instance.GetNumLives() == 2, 15f);
        Game.instance.AwardLifeDistance = 100000f;
        // Maxing the step while the boss is passive costs no life, and the game is still RUNNING a
        // second later.
        Game.instance.incStep(Game.instance.NumberOfSteps);
        Assert.True(BossPhysics.instance.IsPassive());
        play.Do("wait 1");
        Assert.Equal(Game.eGameState.RUNNING, Game.instance.GameState);

        play.WaitFor(() => !BossPhysics.instance.IsPassive(), 20f);
        PickupManager.instance.Reset();
        play.WaitFor(() => BossPhysics.instance.Laser.LaserFiring, 3f);
        play.WaitFor(() => !BossPhysics.instance.Laser.LaserFiring, 7f);
        // After one full laser cycle, maxing the step still leaves lives unchanged for a second.
        // The loss follows within 8 seconds, with the ship falling and the step back near 0.
        int lives = Game.instance.GetNumLives();
        Game.instance.incStep(Game.instance.NumberOfSteps);
        play.Do("wait 1");
        Assert.Equal(lives, Game.instance.GetNumLives());
        play.WaitFor(() => Game.instance.GetNumLives() == lives - 1, 8f);
        Assert.True(ShipPhysics.instance.IsFalling());
        Assert.Equal(0f, Game.instance.getCurrentStep(), 2);

        // Once the ship is invincible and no longer falling, a maxed step and a firing laser take
        // no further life.
        play.WaitFor(() => ShipPhysics.instance.IsInvinsible() && !ShipPhysics.instance.IsFalling(), 3f);
        Game.instance.incStep(Game.instance.NumberOfSteps);
        play.WaitFor(() => BossPhysics.instance.Laser.LaserFiring, 3f);
        play.Do("wait 0.3");
        Assert.Equal(lives - 1, Game.instance.GetNumLives());
    }

    [Fact]
    public void AMagnetLastsItsPeriodScaledByTheShipAndPullsNearbyOrbs()
    {
        // With SelectedShip=2 and a record of 40000, the magnet amount is near half after 7.5
        // seconds, and the pickup is NONE after 7.5 + 6 at most + 7.5 seconds.
        using var play = new Play(prefs: Play.PrefsWith("SelectedShip=2", "HighestScore=40000"));
        play.ToRace();
        PickupManager.instance.Collect(PickupManager.ePickupType.MAGNET);
        play.Do("wait 7.5");
        Assert.InRange(PickupManager.instance.getMagnetAmount(), 0.45f, 0.55f);
        // Takes the first orb found at index 0 or 2 across the next 30 segment widths. That orb
        // must be deactivated within 6 seconds and must raise the collected count.
        var orb = Enumerable.Range(1, 30).SelectMany(k => new[] { Play.Ahead(k * TrackGenerator.instance.SegmentSizeDegrees, 0), Play.Ahead(k * TrackGenerator.instance.SegmentSizeDegrees, 2) }).First(s => s.Orbs.Count > 0).Orbs[0];
        int orbs = Game.instance.GetOrbsCollected();
        play.WaitFor(() => !orb.activeSelf, 6f);
        Assert.True(Game.instance.GetOrbsCollected() > orbs);
        play.Do("wait 7.5");
        Assert.Equal(PickupManager.ePickupType.NONE, PickupManager.instance.GetCurrentPickup());
    }

    [Fact]
    public void ACollectedMineHitsTheBossAndDrawsTheShipAway()
    {
        using var play = new Play();
        play.ToRace();
        // A step of 2 gives the mine something to subtract. The pickup still shows as MINE at 0.7
        // seconds, and by 1.1 the step has dropped by BossHitByMineGain and the pickup is cleared.
        Game.instance.incStep(2f);
        PickupManager.instance.Collect(PickupManager.ePickupType.MINE);
        Assert.Contains("Pickup: MINE", play.Do("wait 0.7", "show"));
        play.Do("wait 0.4");
        Assert.Equal(2f - Game.instance.BossHitByMineGain, Game.instance.getCurrentStep(), 2);
        Assert.Equal(PickupManager.ePickupType.NONE, PickupManager.instance.GetCurrentPickup());
    }

    [Fact]
    public void ARecycledSegmentLosesAllThatWasPutOnIt()
    {
        using var play = new Play();
        play.ToRace();
        // Uses the first segment carrying orbs, adds a mine to it, and explodes it so there is a
        // hidden renderer and visible debris to undo.
        var seg = Play.Segments().First(s => s.Orbs.Count > 0);
        var orb = seg.Orbs[0];
        TrackFeature.ConfigSegmentMine(seg);
        var mine = seg.Mines[0];
        seg.Explode();
        Assert.False(seg.renderer.enabled);
        Assert.True(seg.Debris.gameObject.activeSelf);

        // Returning the segment to the pool restores its type, gap type, renderer, default
        // material and hidden debris, and it empties its orb and mine lists.
        TrackSegmentPool.instance.DestroySegmentPool(seg.LaneID, seg.gameObject);
        Assert.Equal(TrackFeature.eType.NONE, seg.Type);
        Assert.Equal(TrackFeature.eGapType.CAN_GO_ON_WITH_INVINCIBILITY, seg.GapType);
        Assert.True(seg.renderer.enabled);
        Assert.Same(TrackGenerator.instance.DefaultLaneMaterial, seg.renderer.sharedMaterial);
        Assert.False(seg.Debris.gameObject.activeSelf);
        Assert.False(orb.activeSelf);
        Assert.Empty(seg.Orbs);
        Assert.Empty(seg.Mines);
        // The mine compares equal to null only after one more host frame, via Unity's overloaded
        // equality for destroyed objects.
        play.Host.Frame();
        Assert.True(mine == null);
    }

    [Fact]
    public void LookingDownPastThirtyDegreesPausesOnceExceptInDemoMode()
    {
        using var play = new Play();
        play.ToRace();
        // Looking down 29 degrees does not pause. Looking back to 0 before 31 makes that a fresh
        // crossing, which pauses until CONTINUE is tapped.
        play.Do("look 29 0", "wait 0.2");
        Assert.False(Game.instance.IsPaused());
        play.Do("look 0 0", "wait 0.1", "look 31 0", "wait 0.1");
        Assert.True(Game.instance.IsPaused());
        play.Tap("CONTINUE");
        play.Do("wait 1");
        Assert.False(Game.instance.IsPaused());

        // In DEMO mode even 40 degrees leaves the game running.
        GameConfig.instance.Mode = GameConfig.eStereoMode.DEMO;
        play.Do("look 0 0", "wait 0.1", "look 40 0", "wait 0.2");
        Assert.False(Game.instance.IsPaused());
    }

    [Fact]
    public void TheLookTimerPressesAfterItsDwellTimeAndRestartsWhenTheGazeLeaves()
    {
        using var play = new Play();
        play.ToMenu();
        // The OPTIONS press lands between 1.4 and 1.6 seconds of gaze, while BACK on the new menu
        // needs between 2.3 and 2.6 seconds.
        play.Do("gaze OPTIONS", "wait 1.4");
        Assert.Contains("main menu: MAIN", play.Show());
        play.Do("wait 0.2");
        Assert.Contains("main menu: OPTIONS", play.Show());
        play.Do("gaze BACK", "wait 2.3");
        Assert.Contains("main menu: OPTIONS", play.Show());
        play.Do("wait 0.3");
        Assert.Contains("main menu: MAIN", play.Show());

        // One second on RECORDS, a look away and one more second do not press it. A further 0.6
        // seconds does, so the dwell time restarts when the gaze leaves.
        play.Do("wait 1", "gaze RECORDS", "wait 1", "look 0 0", "wait 0.2", "gaze RECORDS", "wait 1");
        Assert.Contains("main menu: MAIN", play.Show());
        play.Do("wait 0.6");
        Assert.Contains("main menu: RECORDS", play.Show());
    }
}
