/*
 * Drives the main menu through Play: each test builds a fresh game on its own prefs file, issues
 * text commands such as key, wait, gaze and slide, then checks the text that show prints and the
 * scripts' static state. Where kept records, first-run state or a chosen ship must carry over, a
 * second Play runs on the same prefs path. Every Play is disposed at the end of its block, and
 * Dispose asserts that PlayerLoop.Errors is empty, so any script exception also fails the test.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The main menu, played through the start.
public class MainMenuTests
{
    [Fact]
    public void IntroPlaysThenShowsTheMainMenuAndAKeySkipsIt()
    {
        using (var play = new Play())
        {
            Assert.Contains("main menu: INTRO", play.Show());
            // The intro outlasts six seconds but not eight: it still shows after wait 6 and gives
            // way to MAIN after two more, and the track generator stays inactive until then.
            Assert.False(TrackGenerator.instance.gameObject.activeSelf);
            play.Do("wait 6");
            Assert.Contains("main menu: INTRO", play.Show());
            play.Do("wait 2");
            Assert.Contains("main menu: MAIN", play.Show());
            Assert.True(TrackGenerator.instance.gameObject.activeSelf);
        }
        // The second game starts at the intro again because Play's constructor resets the static
        // first-set flag, and Space with one second of waiting reaches MAIN.
        using (var play = new Play())
        {
            play.Do("key Space", "wait 1");
            Assert.Contains("main menu: MAIN", play.Show());
        }
    }

    [Fact]
    public void GazingAtAButtonOpensItsMenuAndBackReturns()
    {
        using var play = new Play();
        play.ToMenu();
        string main = play.Show();
        Assert.Contains("buttons to gaze at: PLAY, OPTIONS, RECORDS, TIPS, QUIT", main);
        play.Tap("OPTIONS");
        Assert.Contains("main menu: OPTIONS", play.Show());
        play.Tap("BACK");
        Assert.Contains("main menu: MAIN", play.Show());
        // TIPS opens the menu that show names TUTORIALSMAIN, and its text carries the
        // look-down-to-pause hint.
        play.Tap("TIPS");
        string tips = play.Show();
        Assert.Contains("main menu: TUTORIALSMAIN", tips);
        Assert.Contains("LOOK DOWN TO PAUSE", tips);
    }

    [Fact]
    public void LockedShipsSayTheScoreToUnlockAndTheChosenShipIsKept()
    {
        // The high score of 12000 lets NEXT choose VIPER at once, while ONYX needs 30000, so
        // SELECT on it stays on SHIPSELECT and leaves VIPER chosen.
        string prefs = Play.PrefsWith("HighestScore=12000", "NOTFIRSTRUN=1");
        using (var play = new Play(prefs: prefs))
        {
            play.ToMenu();
            play.Tap("PLAY");
            play.Tap("NEXT");
            Assert.Equal(GameConfig.eShipModel.VIPER, GameConfig.SelectedShip);
            play.Tap("NEXT");
            Assert.Contains("ship: ONYX", play.Show());
            play.Tap("SELECT");
            string locked = play.Show();
            Assert.Contains("Locked: SCORE 30000 TO UNLOCK", locked);
            Assert.Contains("main menu: SHIPSELECT", locked);
            Assert.Equal(GameConfig.eShipModel.VIPER, GameConfig.SelectedShip);
        }
        // The same prefs file is reused, and the race ToRace reaches runs with VIPER, so the
        // choice made in the first game is kept.
        using (var play = new Play(prefs: prefs))
        {
            play.ToRace();
            Assert.Contains("ship: VIPER", play.Show());
            Assert.Equal("VIPER", Game.instance.getCurrentShipData().Name);
        }
    }

    [Fact]
    public void FirstPlayShowsTheTutorialsAndLaterPlaysLoadTheRace()
    {
        // Fresh prefs send PLAY then SELECT to the tutorials, and CONTINUE then starts the level 2
        // countdown.
        using var first = new Play();
        first.ToMenu();
        first.Tap("PLAY");
        first.Tap("SELECT");
        first.Do("wait 3");
        Assert.Contains("main menu: TUTORIALS", first.Show());
        first.Tap("CONTINUE");
        first.Do("wait 1");
        Assert.Contains("level 2, race: COUNTDOWN", first.Show());

        // On the first game's prefs the tutorials are skipped, and the countdown follows within a
        // second of SELECT.
        using var later = new Play(prefs: first.Prefs);
        later.ToMenu();
        later.Tap("PLAY");
        later.Tap("SELECT");
        later.Do("wait 1");
        Assert.Contains("level 2, race: COUNTDOWN", later.Show());
    }

    [Fact]
    public void OptionsSetTheThreeVolumesAndDistortionCorrection()
    {
        using var play = new Play();
        play.ToMenu();
        play.Tap("OPTIONS");
        Assert.Contains("DC info: Disable this option for a better frame rate", play.Show());
        // MASTER lands directly on MasterVolumeLevel. MUSIC at 0.4 shows as a playlist master
        // volume of 0.2 to four decimal places and as 0.4 in the MusicVolume pref. SFX goes to
        // GameConfig.SFXVolume.
        play.Do("slide MASTER 0.5", "slide MUSIC 0.4", "slide SFX 0.2");
        Assert.Equal(0.5f, MasterAudio.MasterVolumeLevel);
        Assert.Equal(0.2f, MasterAudio.PlaylistMasterVolume, 4);
        Assert.Equal(0.2f, GameConfig.SFXVolume);
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("MusicVolume"));

        // One tap switches distortion correction off: the info text changes, Cardboard's setting
        // goes false and DCENABLED=0 is already in the prefs file.
        play.Tap("DISTORTION");
        Assert.Contains("DC info: Enable this option for more accurate VR", play.Show());
        Assert.False(Cardboard.SDK.nativeDistortionCorrection);
        Assert.Contains("DCENABLED=0", File.ReadAllText(play.Prefs));
    }

    [Fact]
    public void RecordsShowTheKeptRecordsOrNotSet()
    {
        using (var play = new Play())
        {
            play.ToMenu();
            play.Tap("RECORDS");
            play.Do("wait 3");
            Assert.Contains("HIGH SCORE: NOT SET", play.Show());
        }
        // Records are seeded as key=value lines through PrefsWith, and each one must show, the run
        // length with an m suffix.
        using (var play = new Play(prefs: Play.PrefsWith("HighestScore=1234", "LongestRun=567", "MostOrbs=89")))
        {
            play.ToMenu();
            play.Tap("RECORDS");
            string records = play.Show();
            Assert.Contains("HIGH SCORE: 1234", records);
            Assert.Contains("LONGEST RUN: 567m", records);
            Assert.Contains("MOST ORBS: 89", records);
        }
    }

    [Fact]
    public void QuitEndsTheGame()
    {
        using var play = new Play();
        play.ToMenu();
        // Quitting happens between 1.8 and 2.8 seconds into the gaze: Host.Quit is still false
        // after the first wait and true after one more second.
        play.Do("gaze QUIT", "wait 1.8");
        Assert.False(play.Host.Quit);
        play.Do("wait 1");
        Assert.True(play.Host.Quit);
    }

    [Fact]
    public void TheMenuRunsARaceBehindIt()
    {
        using var play = new Play();
        play.ToMenu();
        // Behind the menu the distance count falls by more than 100 over nine seconds, the boss
        // laser both fires and stops, the boss ends more than 50 units from the origin and the
        // front skybox material has a texture.
        float distance = TrackGenerator.instance.getDistanceTravelled();
        Assert.Contains("ship: HOUND, lane 1, running", play.Show());
        bool laserWasOn = false, laserWasOff = false;
        // Ninety waits of 0.1 seconds sample the laser over nine seconds, and each flag only has
        // to be seen once.
        for (int i = 0; i < 90; i++)
        {
            play.Do("wait 0.1");
            laserWasOn |= BossPhysics.instance.Laser.LaserFiring;
            laserWasOff |= !BossPhysics.instance.Laser.LaserFiring;
        }
        Assert.True(laserWasOn && laserWasOff);
        Assert.True(TrackGenerator.instance.getDistanceTravelled() < distance - 100f);
        Assert.True(BossPhysics.instance.Boss.position.magnitude > 50f);
        Assert.NotNull(Object.FindObjectsOfType<SkyboxTransitionManager>()[0].SkyboxMatFront.mainTexture);
    }
}
