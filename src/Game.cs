/*
 * Runs one round of the game as a singleton MonoBehaviour. RestartGame resets score, lives,
 * energy, step and the other subsystems, then a once-per-second countdown moves the state from
 * COUNTDOWN to RUNNING and restarts the boss, ship, drones and meteor showers. While RUNNING,
 * Update turns the track generator's distance into distance score, checks ship unlock thresholds,
 * drifts the current step toward NumberOfSteps and awards lives at fixed distance intervals. Track
 * difficulty and meteor shower length grow with game time. Orbs add score and energy, and full
 * energy starts a timed turbo mode. Looking down past a threshold pauses the game by setting
 * timeScale to zero.
 */
using UnityEngine;
using System.Collections;

public class Game : MonoBehaviour {

	/// <summary>
	/// COUNTDOWN lasts until countdown() reaches zero. RUNNING enables per-frame scoring and pause
	/// detection. GameOver sets GAMEOVER.
	/// </summary>
	public enum eGameState
	{
		COUNTDOWN, RUNNING, GAMEOVER, MENU
	}

	/// <summary>
	/// Upper bound applied with Mathf.Clamp in both DecLife and awardALife.
	/// </summary>
	private const int MaxNumLives = 3;
	/// <summary>
	/// Upper bound for _trackDifficulty in updateTrackDifficulty, which starts at 1.
	/// </summary>
	private const int MaxTrackDifficulty = 10;

	/// <summary>
	/// Assigned in Awake, so the most recently awakened Game is the one other code reaches.
	/// </summary>
	public static Game instance;

	/// <summary>
	/// Upper bound of _currentStep. incStep, decStep and gotoMinStep clamp to [0, NumberOfSteps],
	/// and Update drifts the step toward it.
	/// </summary>
	public int NumberOfSteps = 4;
	public int InitialStep = 0;
	public float BossHitByMineGain = 1f;
	public float HitSpeedBoostGain = 0.05f;
	public float FallDownLoss = 1f;
	public float HitSlowZoneLoss = 0.5f;
	/// <summary>
	/// Rate of that drift in steps per second. At 0.01, climbing from 0 to 4 takes 400 seconds.
	/// </summary>
	public float BackgroundStepsPerSecond = 0.01f;
	public int OrbScore = 100;
	/// <summary>
	/// Distance score is floor(metres / 1000 * ScorePerKM), so 2500 m at 50 gives 125.
	/// </summary>
	public int ScorePerKM = 50;
	public float OrbHooverRadius = 80f;
	public float MineSpawnPeriodMetres = 300f;
    public float MagnetSpawnPeriodMetres = 350f;
    public float ShieldSpawnPeriodMetres = 200f;
    public float MagnetActivationPeriod = 10f;
	public float ShieldActivationPeriod = 10f;
	/// <summary>
	/// Difficulty is 1 + minutes * this, capped at MaxTrackDifficulty. At 4 per minute the cap of
	/// 10 is reached after 2.25 minutes.
	/// </summary>
	public float TrackDifficultyIncreasePerMinute = 4f;
	public float StartSpeed = 30f;
	public float MaxSpeed = 60f;
	public float SpeedIncrementPerMinute = 5f;
	public float BossLaserTimeOn = 6f;
	public float BossLaserTimeOff = 2f;

	public float MeteorShowerInitialDelaySeconds = 1f;
	public float MeteorShowerPeriodSeconds = 30f;
	/// <summary>
	/// Recomputed every frame by updateMeteorSpawnLength as Min + minutes *
	/// MeteorShowerLengthIncreasePerMinute, clamped to [Min, Max]. With 2, 2 and 15, the cap is
	/// reached at 6.5 minutes, and the initial 3 is overwritten on the first frame.
	/// </summary>
	private float _meteorShowerLengthSeconds = 3f;
	public float MeteorShowerLengthSecondsMin = 2f;
	public float MeteorShowerLengthSecondsMax = 15f;
	public float MeteorShowerLengthIncreasePerMinute = 2f;
	public float MeteorShowerInitialFrequency = 3f;

	public float DroneAttackInitialDelaySeconds = 1f;
	public float DroneAttackPeriodSeconds = 60f;
	public float DroneAttackDistanceAheadOfShip = 30f;

	public float MeteorShowerFrequencyIncreasePerMinute = 1f;

	public float SkyboxUpdateDistance = 300f;
	public float EnergyAwardedForOrb = 0.01f;
	public float AwardLifeDistance = 1000f;
	
	public int BossPassiveUntilLevel = 2;

    /// <summary>
    /// Compared against Mathf.DeltaAngle(pitch, 0). A head pitched 30 degrees down has euler x of
    /// 30, which gives -30, so values at or below -30 count as looking down.
    /// </summary>
    public float LookDownPausethreshold = -30f;

	public float TurboModeSpeedMult = 1.5f;
	public float TurboModePeriod = 10f;
	public int TurboModeScoreMult = 2;
	/// <summary>
	/// Sampled at normalised turbo time (0 at turbo start, 1 at TurboModePeriod) to blend the speed
	/// multiplier from TurboModeSpeedMult back toward 1.
	/// </summary>
	public AnimationCurve TurboSpeedDropoffCurve;

	public BossPhysics Boss;
	public ShipPhysics PlayerShip;

	/// <summary>
	/// Captured once in Awake. The pickup durations below scale by its PickupDurationScale.
	/// </summary>
	private GameConfig.ShipData _currentShipData;
	
	private int _numLifes = 1;

	private eGameState _gameState;
	private int _orbScore;
	private int _distanceScore;
	private int _numOrbs;
	private float _distanceTravelled;
	private float _startTime;
	private bool _turboMode;
	private float _turboTime;
	private float _lookDownRot;
	/// <summary>
	/// Set to 3 by RestartGame and decremented once per tick of countdown().
	/// </summary>
	private int _countdown = 3;

	public int GetCountdown()
	{
		return _countdown;
	}

	public GameConfig.ShipData getCurrentShipData()
	{
		return _currentShipData;
	}

	public float getMagnetActivationPeriod()
	{
		// With a 10 s base and a scale of 1.5, the magnet lasts 15 s.
		return MagnetActivationPeriod * _currentShipData.PickupDurationScale;
	}

	public float getShieldActivationPeriod()
	{
		return ShieldActivationPeriod * _currentShipData.PickupDurationScale;
	}

	/// <summary>
	/// Distance at which the next life is awarded. RestartGame sets it to AwardLifeDistance, and
	/// Update advances it after each award.
	/// </summary>
	private float _lifeAwardDistance = 0f;
	/// <summary>
	/// Kept in [0, 1] by IncScoreForOrb.
	/// </summary>
	private float _energy = 0f;

	public HUDNew HUDUIVR;
	public HUDNew HUDUI2D;

	public float getTurboModeSpeedMult()
	{
		// t is the fraction of TurboModePeriod elapsed since _turboTime. At 5 s into a 10 s
		// period, t is 0.5; a curve value of 0.5 then lerps 1 and 1.5 to 1.25. This method does
		// not check _turboMode itself.
		float t = (Time.time - _turboTime) / TurboModePeriod;
		return Mathf.Lerp(1f, TurboModeSpeedMult, TurboSpeedDropoffCurve.Evaluate(t));
	}

	public bool IsTurboModeActive() {
		return _turboMode;
    }

	private bool _viperUnlocked = false;
	private bool _onyxUnlocked = false;
	/// <summary>
	/// -1 means no threshold is pending for this round, and updateUnlocks skips that ship.
	/// </summary>
	private int _viperUnlockedScore = -1;
	private int _onyxUnlockedScore = -1;

	/// <summary>
	/// Runs 2 seconds after energy first reaches 1. It activates the pickup manager's energy,
	/// starts turbo, drops the step to 0 and schedules the end of turbo.
	/// </summary>
	void convertEnergy()
	{
        PickupManager.instance.activateEnergy(); 
		_turboMode = true;
		_turboTime = Time.time;
		gotoMinStep();

		// Invoke looks the method up by its string name, so renaming disableTurboMode would stop
		// turbo from ending without any compile error.
		Invoke("disableTurboMode", TurboModePeriod);
	}

	public void IncScoreForOrb()
	{
		int score = OrbScore;
		if(IsTurboModeActive())
		{
			score *= TurboModeScoreMult;
		}

		_orbScore += score;
		_numOrbs ++;

		// The triggering test uses the unclamped sum and the previous value, so it fires only on
		// the orb that crosses 1. For example, 0.995 + 0.01 = 1.005 triggers and is then clamped
		// to 1. Further orbs while full do not retrigger until energy drops below 1, for instance
		// through ResetEnergy.
		float temp_energy = _energy + EnergyAwardedForOrb;
		if(temp_energy >= 1f && _energy < 1f)
		{
			Invoke("convertEnergy", 2f);
		}

		_energy = temp_energy;
		_energy = Mathf.Clamp01(_energy);
	}


	public void ResetEnergy()
	{
		_energy=0;
	}

	public float GetEnergy()
	{
		return _energy;
	}

	public int GetOrbsCollected()
	{
		return _numOrbs;
	}

	public int GetScore()
	{
		return _orbScore  + _distanceScore;
	}

	public float GetDistanceTravelled()
	{
		return _distanceTravelled;
	}

	public int GetDistanceMetres()
	{
		// Uses the absolute value of the track generator's distance, truncated toward zero to
		// whole metres.
		float d = Mathf.Abs(TrackGenerator.instance.getDistanceTravelled());
		return (int)d;
	}
		
	public int GetNumLives()
	{
		return _numLifes;
	}

	public PickupManager.ePickupType GetInventory()
	{
		return PickupManager.instance.GetCurrentPickup();
	}

	/// <summary>
	/// Returns 0 for any pickup type other than magnet or shield.
	/// </summary>
	public float GetInventoryAmount(PickupManager.ePickupType pickupType)
	{
		switch(pickupType)
		{
			case PickupManager.ePickupType.MAGNET:
			return PickupManager.instance.getMagnetAmount();
			case PickupManager.ePickupType.SHIELD:
			return PickupManager.instance.getShieldAmount();
		}

		return 0f;
	}

	/// <summary>
	/// Reverses the pause applied in Update: restores time, shows the HUD and unmutes in-game
	/// sound.
	/// </summary>
	public void Continue()
	{
		Time.timeScale = 1f;
		InGameUIManager.instance.SetMenu(InGameUIManager.eInGameUIMenu.HUD);
		MasterAudio.UnmuteBus("INGAME");
	}

	public void RestartGame()
	{
		// Keeps GetTrackDifficulty at 0 until disableIntroTrack runs 2 seconds after the countdown
		// ends.
		_new = true;
		MasterAudio.UnmuteBus("INGAME");
		Time.timeScale = 1f ;

		ShipPhysics.instance.Ship.gameObject.SetActive(false);

		_trackDifficulty = 1f;

		TrackGenerator.instance.Reset();

		Boss.DisableBoss();
		DroneAttackController.instance.Stop();
		_turboMode = false;
		_gameState = eGameState.COUNTDOWN;
		_currentStep = InitialStep;
		_currentStepDelta = 1f;
		ShipPhysics.instance.Stop();
		InGameUIManager.instance.SetMenu(InGameUIManager.eInGameUIMenu.COUNTDOWN);
		_countdown = 3;
		PickupManager.instance.Reset();
		SkyboxTransitionManager.instance.Restart();
		_orbScore = 0;
		_distanceScore = 0;
		_numOrbs = 0;
		_numLifes = 1;
		_energy = 0;
		_lifeAwardDistance = AwardLifeDistance;
		_distanceTravelled = 0f;

		MeteorShowerController.instance.Stop();
		// The first tick comes after 1 second and then one every second. The playlist faded to 0
		// here fades back in when the countdown reaches 1.
		InvokeRepeating("countdown", 1f, 1f);
		MasterAudio.PlaySound("lights1");
		MasterAudio.FadePlaylistToVolume(0f, 1f);

		PlayerShip.SetInitialTheta();

		// A ship gets an unlock threshold only if the stored high score is still below its
		// ScoreUnlock. Otherwise its threshold stays -1 and this round does not unlock it.
		int highscore = GameConfig.instance.GetRecord(GameConfig.eRecord.HIGH_SCORE);

		_viperUnlockedScore = -1;
		_onyxUnlockedScore = -1;
		if (highscore < GameConfig.instance.GetShipData(GameConfig.eShipModel.VIPER).ScoreUnlock)
		{
			_viperUnlockedScore = GameConfig.instance.GetShipData(GameConfig.eShipModel.VIPER).ScoreUnlock;
			_viperUnlocked = false;
		}

		if (highscore < GameConfig.instance.GetShipData(GameConfig.eShipModel.ONYX).ScoreUnlock)
		{
			_onyxUnlockedScore = GameConfig.instance.GetShipData(GameConfig.eShipModel.ONYX).ScoreUnlock;
			_onyxUnlocked = false;
		}

		_onyxUnlocked = false;
		_viperUnlocked = false;

        // Re-centres the headset view so the player faces forward at round start.
        Cardboard.SDK.Recenter();
	}

	/// <summary>
	/// Reports only unlocks earned during the current round. HOUND and unknown models always return
	/// false.
	/// </summary>
	public bool GetShipUnlocked(GameConfig.eShipModel shipid)
	{
		switch(shipid)
		{
			case GameConfig.eShipModel.HOUND:
				return false;
			case GameConfig.eShipModel.VIPER:
				return _viperUnlocked;
			case GameConfig.eShipModel.ONYX:
				return _onyxUnlocked;
		}

		return false;
	}

	/// <summary>
	/// Each ship unlocks at most once per round, because its flag is checked first, and both HUDs
	/// are notified at that moment.
	/// </summary>
	private void updateUnlocks()
	{
		if(_viperUnlockedScore > 0 && !_viperUnlocked && GetScore() >= _viperUnlockedScore)
		{
			_viperUnlocked = true;
			HUDUIVR.UnlockShip(GameConfig.eShipModel.VIPER);
			HUDUI2D.UnlockShip(GameConfig.eShipModel.VIPER);
		}
		
		if(_onyxUnlockedScore > 0 && !_onyxUnlocked && GetScore() >= _onyxUnlockedScore)
		{
			_onyxUnlocked = true;
			HUDUIVR.UnlockShip(GameConfig.eShipModel.ONYX);
			HUDUI2D.UnlockShip(GameConfig.eShipModel.ONYX);
		}
	}

	/// <summary>
	/// Returns 0 during the countdown, because _startTime is only set when RUNNING begins. In other
	/// states it keeps growing from that start.
	/// </summary>
	public float GetGameTime()
	{
		if(_gameState == eGameState.COUNTDOWN)
		{
			return 0f;
		}

		return Time.time - _startTime;
	}

	private void disableTurboMode() {
        _turboMode = false;
    }

	/// <summary>
	/// With _countdown at 3, the ticks at 1 s, 2 s, 3 s and 4 s handle 3 (lights1), 2 (lights1), 1
	/// (lights2 and the playlist starts) and 0 (running starts). Play therefore begins 4 seconds
	/// after RestartGame.
	/// </summary>
	private void countdown()
	{
		if(_countdown <= 0)
		{
			CancelInvoke("countdown");
			_gameState = eGameState.RUNNING;
			Boss.Restart();
			SkyboxTransitionManager.instance.Restart();
			PlayerShip.Restart();
			DroneAttackController.instance.Restart();
			MeteorShowerController.instance.Reset();
			_startTime = Time.time;
			InGameUIManager.instance.SetMenu(InGameUIManager.eInGameUIMenu.HUD);
			Invoke("disableIntroTrack", 2f);
		}
		else if(_countdown>1)
		{
			MasterAudio.PlaySound("lights1");
		}
		else if(_countdown == 1)
		{
			MasterAudio.PlaySound("lights2");
			MasterAudio.StartPlaylist("InGame");
			MasterAudio.FadePlaylistToVolume(1f, 1f);
		}

		_countdown --;
	}

	public eGameState GameState
	{
		get{return _gameState;}
		set{_gameState=value;}
	}
	
	public void GameOver()
	{
		_gameState = eGameState.GAMEOVER;
		InGameUIManager.instance.SetMenu(InGameUIManager.eInGameUIMenu.GAMEOVER);
		MasterAudio.FadePlaylistToVolume(0.5f, 2f);
	}
			
	/// <summary>
	/// Holds the last step change: the value passed to incStep or decStep, or -1 after gotoMinStep.
	/// </summary>
	private float _currentStepDelta = 1f;

	public float getCurrentStepDelta()
	{
		return _currentStepDelta;
	}

	private float _currentStep = 0;
	
	public float getCurrentStep()
	{
		return _currentStep;
	}

	// Use this for initialization
	void Awake () 
	{
		instance = this;
		_currentShipData = GameConfig.instance.GetCurrentShipData();
	}

	public void gotoMinStep()
	{
		_currentStepDelta = -1f;
		_currentStep = 0f;
		_currentStep = Mathf.Clamp(_currentStep , 0f, NumberOfSteps);
	}

	public void incStep(float val = 1f)
	{
		_currentStepDelta = val;
		_currentStep += val;
		// The delta records val even when the clamp absorbs it. For example, 3.5 + 1 with 4 steps
		// ends at 4.
		_currentStep = Mathf.Clamp(_currentStep , 0f, NumberOfSteps);
	}
	
	public void decStep(float val = 1f)
	{
		_currentStepDelta = val;
		_currentStep -= val;
		_currentStep = Mathf.Clamp(_currentStep , 0f, NumberOfSteps);
	}


	private void updateMeteorSpawnLength()
	{
		// At 3 minutes with the default fields, the length is 2 + 3 * 2 = 8 seconds.
		float mtime = GetGameTime() / 60f;
		_meteorShowerLengthSeconds = MeteorShowerLengthSecondsMin + ( mtime * MeteorShowerLengthIncreasePerMinute);
		_meteorShowerLengthSeconds = Mathf.Clamp(_meteorShowerLengthSeconds, MeteorShowerLengthSecondsMin, MeteorShowerLengthSecondsMax);
	}
	
	private void updateTrackDifficulty()
	{
		float mtime = GetGameTime() / 60f;
		// At 1.5 minutes, 1 + 1.5 * 4 = 7.
		_trackDifficulty = 1f + ( mtime * TrackDifficultyIncreasePerMinute);
		_trackDifficulty = Mathf.Clamp(_trackDifficulty, 1f, MaxTrackDifficulty);
	}

    public bool IsTransitionInProgress()
    {
        // True while the fade overlay is partly or fully visible. It also suppresses pause
        // detection.
        return FadeBlank.instance.GetAlpha() > 0f;
    }


    /// <summary>
    /// Fades audio and the overlay over about one second of scaled time, then loads scene index 1.
    /// Because it advances with Time.deltaTime, it stalls if timeScale is 0, which is why
    /// LoadMainMenu restores time first.
    /// </summary>
    IEnumerator TransitionToMenu()
    {
        MasterAudio.FadePlaylistToVolume(0f, 1f);
        MasterAudio.FadeBusToVolume("INGAME", 0f, 1f);

        float t = 0f;
        while(t < 1f)
        {
            FadeBlank.instance.SetAlpha(t);
            yield return null;
            t += Time.deltaTime;
        }

        Application.LoadLevel(1);
    }

    /// <summary>
    /// Prevents a second call from starting another fade. It is never set back to false here,
    /// because the scene load replaces this object.
    /// </summary>
    private bool _menuStarting = false;
    public void LoadMenu()
    {
        if(_menuStarting)
        {
            return;
        }

        _menuStarting = true;
        StartCoroutine("TransitionToMenu");
    }

    public void LoadMainMenu()
    {
        MasterAudio.UnmuteBus("INGAME");
        Time.timeScale = 1f;

        LoadMenu();
    }

	private void disableIntroTrack()
	{
		_new = false;
	}

	private bool _new = true;
	private float _trackDifficulty = 1f;
	/// <summary>
	/// Returns 0 during the intro and the countdown; otherwise it truncates, so 7.9 becomes 7.
	/// </summary>
	public int GetTrackDifficulty()
	{
		if(_new)
		{
			return 0;
		}

		if(GameState == eGameState.COUNTDOWN)
		{
			return 0;
		}
		return (int)_trackDifficulty;
	}

	// Use this for initialization
	void Start () 
	{
		MasterAudio.UnmuteBus("INGAME");
		MasterAudio.FadeBusToVolume("INGAME", GameConfig.SFXVolume, 0.1f);
		// RestartGame relies on the other singletons having set their instance in Awake, which
		// Unity runs before any Start.
		RestartGame();
		QualitySettings.shadowDistance = 0;
	}

    public bool IsPaused()
    {
        return Time.timeScale == 0f;
    }

	public void DecLife()
	{
		_numLifes --;
		// The clamp keeps the count from going below 0.
		_numLifes = Mathf.Clamp(_numLifes, 0, MaxNumLives);
	}

	public float MeteorShowerLengthSeconds
	{
		get {return _meteorShowerLengthSeconds;}
	}

	/// <summary>
	/// The HUDs are told only when the increment stays within the cap. At 3 lives the count goes to
	/// 4, no notification is sent, and the clamp returns it to 3.
	/// </summary>
	private void awardALife()
	{
		_numLifes ++;
		if(_numLifes <= MaxNumLives)
		{
            HUDUIVR.AwardLife();
            HUDUI2D.AwardLife();
        }
		_numLifes = Mathf.Clamp(_numLifes, 0, MaxNumLives);
	}

    /// <summary>
    /// Fires on one frame only, when pitch crosses from above the threshold to at or below it, by
    /// comparing against the previous frame's pitch. During a fade it returns early without
    /// updating that stored pitch.
    /// </summary>
    private bool pauseActivated()
    {
        if(IsTransitionInProgress())
        {
            return false;
        }

        Vector3 rot = Cardboard.SDK.HeadRotation.eulerAngles;
        bool activated = false;
        if (Mathf.DeltaAngle(_lookDownRot, 0f) > LookDownPausethreshold && Mathf.DeltaAngle(rot.x, 0f) <= LookDownPausethreshold )
        {
            activated = true;
        }
        _lookDownRot = rot.x;

        return activated;
    }

	// Update is called once per frame
	void Update () 
	{
		if(GameState == eGameState.RUNNING)
		{
			// update score, based on km
			_distanceScore = Mathf.FloorToInt((GetDistanceMetres()/1000f) * ScorePerKM);
			// Uses the same truncated metre value as the distance score above, for example 2500 m
			// at 50 per km giving 125 points.
			_distanceTravelled = GetDistanceMetres();

			updateUnlocks();
			// The step drift stops while paused or while the boss is passive.
			if(!IsPaused() && !BossPhysics.instance.IsPassive())
			{
				_currentStep = Mathf.MoveTowards(_currentStep, NumberOfSteps, BackgroundStepsPerSecond * Time.deltaTime);
			}

			// With AwardLifeDistance 1000, the first life comes just past 1000 m and the next
			// threshold becomes that distance plus 1000.
			if(_distanceTravelled > _lifeAwardDistance)
			{
				awardALife();
				_lifeAwardDistance = _distanceTravelled + AwardLifeDistance;
			}
		}


		// Runs in every state. During the countdown, game time is 0, so both values sit at their
		// minimums.
		updateTrackDifficulty();
		updateMeteorSpawnLength();

        // Short-circuit evaluation means pauseActivated, and its stored pitch, only runs outside
        // DEMO mode while RUNNING.
        if (GameConfig.instance.StereoMode != GameConfig.eStereoMode.DEMO && GameState == eGameState.RUNNING && pauseActivated() )
        {
            // The bleep and pointer timestamp happen only when entering pause, not when pause is
            // already showing.
            if(InGameUIManager.instance.Getmenu() != InGameUIManager.eInGameUIMenu.PAUSE)
            {
                Pointer.instance.LastButtonActiveTime = RealTime.time;
                MasterAudio.PlaySound("bleep");
            }
        
            InGameUIManager.instance.SetMenu(InGameUIManager.eInGameUIMenu.PAUSE);
            MasterAudio.MuteBus("INGAME");
            // Zero timeScale freezes everything driven by Time.deltaTime, including the step
            // drift. IsPaused reads this value.
            Time.timeScale = 0f;
        }
	}
}
