/// <summary>
/// Drives a player ship that rides the inside of a cylindrical track, where a higher altitude moves
/// it closer to the cylinder's axis. Each Update turns steering and thrust input into a
/// lane-relative angle (_localBeta) and a forward offset (_localTheta), then builds the ship's pose
/// from those angles and its altitude. It then probes the track segment under the ship to trigger
/// falls, slowdowns, boosts and jump launches. FixedUpdate separately pulls altitude toward
/// _trackHeight under gravity, so detectStuff writes the target height and updateGravity consumes
/// it. Lane changes run a short blended transition, and deaths and respawns go through timed Invoke
/// calls guarded by a spawn-invincibility window.
/// </summary>
public class ShipPhysics : UnityEngine.MonoBehaviour {
	/// <summary>
	/// Downward acceleration in altitude units per second squared; updateGravity subtracts
	/// GravityConstant * deltaTime from the vertical velocity each fixed step while the ship is
	/// above its target height.
	/// </summary>
	public const float GravityConstant = 300.0F;
	public TrackGenerator Track;

	public UnityEngine.Transform Ship;
	public UnityEngine.Transform Vac;
	public UnityEngine.Transform BlobShadow;

	public UnityEngine.Transform SecondaryEffectsTransform;
	/// <summary>
	/// Maps the lane-change progress (_laneTransitionF, 0 to 1) to the blend weight between the
	/// pose captured when the change began and the current target pose.
	/// </summary>
	public UnityEngine.AnimationCurve LaneTransitionCurve;
	/// <summary>
	/// Evaluated on the same progress value and scaled by HopHeight to give a world-space upward
	/// offset during a lane change.
	/// </summary>
	public UnityEngine.AnimationCurve LaneTransitionHopCurve;
	/// <summary>
	/// Scaled by ±360 degrees and added to the body roll, so a lane change can play a full roll in
	/// the direction set by _transitionDir.
	/// </summary>
	public UnityEngine.AnimationCurve LaneTransitionFlipCurve;
	/// <summary>
	/// Read with _bumpF, which runs from 0 to 1 over LandBumpPeriod seconds after each landing; the
	/// result is scaled by LandBumpAmplitude into _bumpAlt.
	/// </summary>
	public UnityEngine.AnimationCurve LandBumpCurve;

	public float LandBumpAmplitude = 2.0F;
	public float LandBumpPeriod = 1f;

	public float HopHeight = 20f;

	/// <summary>
	/// Upward velocity given to the ship on the first frame it enters a jump segment; updateGravity
	/// then lets gravity pull it back down.
	/// </summary>
	public float JumpVelocity = 150f;
	public float JumpPitch = 30f;

	public Explosion FallExplosion;

	/// <summary>
	/// Direction of the last lane change: false for a move to a lower lane index (up), true for a
	/// higher index (down); it picks the sign of the flip angle.
	/// </summary>
	private bool _transitionDir;

	/// <summary>
	/// MinTheta and MaxTheta bound the base forward angle, which getThetaFromStep interpolates from
	/// MaxTheta down to MinTheta as the game step advances.
	/// </summary>
	public float MinTheta = 10.0F;
	public float MaxTheta = 50.0F;
	/// <summary>
	/// Target surface height that updateGravity pulls _alt toward; 0 is the track, -5000 means
	/// nothing underneath, and jump ramps give positive values.
	/// </summary>
	private float _trackHeight;
	private float _trackPitch;
	private float _shipPitch;
	public UnityEngine.ParticleSystem BoostTrail;

	/// <summary>
	/// True when the ship's vertical angle was last increasing; it decides which way the ship
	/// tumbles while falling.
	/// </summary>
	private bool _fallDirection;

	/// <summary>
	/// MaxForwardAngle and MaxBackAngle limit _localTheta: past either limit, thrust that would
	/// push further in that direction is zeroed.
	/// </summary>
	public float MaxForwardAngle = 5;

	public float MaxBackAngle = -5;
	public ShipModelSelector ShipSelector;
	public static ShipPhysics instance;

	public BossPhysics Boss;
	public bool IsDead;

	/// <summary>
	/// True while either the spawn timer flag or the pickup shield is active; hazard checks use
	/// this combined value.
	/// </summary>
	public bool IsInvinsible() {
		return this._isInvinsible || PickupManager.instance.isShieldActive();
	}

	/// <summary>
	/// Offset in degrees from the centre of the current lane, kept within ±0.68 * LaneEndAngle by
	/// updateSteerInput.
	/// </summary>
	private float _localBeta;
	private float _theta;
	private float _localTheta;
	/// <summary>
	/// Extra forward angle from boosts and slowdowns, ranging from -5 to 5 degrees (_boostF2 * 5).
	/// </summary>
	private float _boostTheta;
	private float _thetaTarget;

	private float _steerSpeed;
	/// <summary>
	/// SteerAcceleration, SteerSpeedFriction, Acceleration and Drag feed the per-frame speed
	/// integration in updateSteerInput and updateForwardsInput; the friction terms scale speed by
	/// (1 - k * deltaTime) each frame.
	/// </summary>
	private float SteerAcceleration = 120.0F;
	private float SteerSpeedFriction = 5.0F;

	private float Acceleration = 65;
	private float Drag = 3;

	private float MaxSteerSpeed = 120;

	private float _haxis;
	private float _vaxis;

	/// <summary>
	/// Arc-length accumulator for one frame of sideways movement; it is converted to degrees and
	/// then reset to 0 in the same call.
	/// </summary>
	private float _horozontalD;
	private float _laneCrossTriggerThreshold;
	private float AltOffset = 3.0F;
	/// <summary>
	/// Current lane index, kept in 0..2; lane 0 has the largest vertical angle, because lane
	/// centres are StartTrackBeta - LaneSpacing * lane.
	/// </summary>
	private int _lane = 1;
	/// <summary>
	/// Progress of the spawn-invincibility window from 0 to 1 over TimeInvincibleAtStart seconds;
	/// it drives the flash curve.
	/// </summary>
	private float _invincibleF;
	public float TimeInvincibleAtStart = 3.0F;

	private eSteerDir _currentSteerDir;

	public enum eSteerDir {
		NONE,
		LEFT,
		RIGHT
	}

	private bool _isFalling;
	private bool _isAttackAllowed;
	private float _fallTime;
	/// <summary>
	/// Jump side detected this frame and the frame before; RANDOM stands for no jump zone under the
	/// ship.
	/// </summary>
	private TrackFeature.eSide _currentJumpSide = TrackFeature.eSide.RANDOM;
	private TrackFeature.eSide _lastJumpSide = TrackFeature.eSide.RANDOM;

	public float InvincibleFlashFreqStart = 1.0F;
	public float InvincibleFlashFreqEnd = 10.0F;
	public UnityEngine.Color InvincibleFlashColourStart = UnityEngine.Color.green;

	public UnityEngine.Color InvincibleFlashColourEnd = UnityEngine.Color.red;

	public UnityEngine.AnimationCurve InvincibleFlashCurve;
	public UnityEngine.Transform EnergyOrbStartPos;

	private bool _isInvinsible;
	private float _pointerBeta;
	public bool HeadTrackingInputScheme;
	/// <summary>
	/// Button-driven steer direction for the current frame, set by ShipLeft/ShipRight and cleared
	/// back to NONE in LateUpdate.
	/// </summary>
	public ShipPhysics.eSteerDir _inputSteerDir = eSteerDir.NONE;
	/// <summary>
	/// _pointerLane and _pointerOnLane are computed from the pointer angle when SetPointerBeta is
	/// called and cached for the lane-change checks.
	/// </summary>
	private int _pointerLane;
	private bool _pointerActive;
	private bool _pointerOnLane;

	private void Start() {
		// In the main menu the blob shadow is hidden.
		if(MainMenu.instance) {
			this.BlobShadow.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Returns true when the pointer angle lies strictly inside the band (laneBeta +
	/// LaneStartAngle, laneBeta + LaneEndAngle) of any of the three lanes; a pointer between lanes
	/// returns false and so blocks stereo lane changes.
	/// </summary>
	private bool isPointerOnLane() {
		bool result = false;
		var pointerBeta = this._pointerBeta;
		for(int i = 0; i < 3; i++) {
			var laneBeta = TrackGenerator.instance.StartTrackBeta - (TrackGenerator.instance.LaneSpacing * i);
			if(pointerBeta < (laneBeta + TrackGenerator.instance.LaneEndAngle) && pointerBeta > (laneBeta + TrackGenerator.instance.LaneStartAngle)) {
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Splits the pointer angle at half a lane spacing above and below the centre lane. For
	/// example, with StartTrackBeta 20 and LaneSpacing 10, the centre is 10 and the limits are 15
	/// and 5, so a pointer at 17 gives lane 0 and one at 3 gives lane 2.
	/// </summary>
	private int getPointerLane() {
		var pointerBeta = this._pointerBeta;
		var centreBeta = TrackGenerator.instance.StartTrackBeta - TrackGenerator.instance.LaneSpacing;
		var topBeta = centreBeta + (TrackGenerator.instance.LaneSpacing * 0.5F);
		var bottomBeta = centreBeta - (TrackGenerator.instance.LaneSpacing * 0.5F);

		if(pointerBeta > topBeta) {
			return 0;
		} else if (pointerBeta < bottomBeta) {
			return 2;
		} else {
			return 1;
		}
	}

	/// <summary>
	/// ShipLeft and ShipRight hold only until the next LateUpdate, so a caller must call them every
	/// frame to keep steering.
	/// </summary>
	public void ShipLeft() {
		this._inputSteerDir = ShipPhysics.eSteerDir.LEFT;
	}

	public void ShipRight() {
		this._inputSteerDir = ShipPhysics.eSteerDir.RIGHT;
	}


	public void SetPointerBeta(float beta, bool active) {
		this._pointerActive = active;
		this._pointerBeta = beta;
		this._pointerLane = getPointerLane();
		this._pointerOnLane = isPointerOnLane();
	}

	/// <summary>
	/// Hides the ship and marks it falling, which stops detectStuff from acting until Reposition
	/// runs. The invoke with delay 0 defers Reposition rather than calling it inline, so the lane,
	/// angles and altitude are rebuilt on a later tick.
	/// </summary>
	public void Restart() {
		this.IsDead = false;
		this._laneTransitionF = 1.0F;
		this.makeInvincible();
		this._thetaTarget = this.getThetaFromStep();
		this._theta = this._thetaTarget;
		this._localTheta = 0;
		this.SecondaryEffectsTransform.gameObject.SetActive(false);
		this.Ship.gameObject.SetActive(false);
		this._isFalling = true;
		this._isAttackAllowed = false;
		// StopCoroutine by name only stops coroutines started by name, which matches the
		// StartCoroutine("...") calls in SpeedBoost and Slow.
		this.StopCoroutine("SpeedUpBoost");
		this.StopCoroutine("SlowdownBoost");
		this._boostF = 0;
		this._boostTheta = 0;
		this._boostInProgress = false;
		this.Invoke("Reposition", 0.0F);
		this.BoostTrail.enableEmission = false;
	}

	private float _boostF;
	private float _boostF2;

	private bool _boostInProgress;

	/// <summary>
	/// Pushes _boostF toward +1 at a rate of 1/duration per second, so it goes from 0 to 1 in 0.25
	/// s; _boostInProgress stops updateBoostTheta from decaying it in the meantime.
	/// </summary>
	System.Collections.IEnumerator SpeedUpBoost() {
		this._boostInProgress = true;
		float duration = 0.25F;
		float t = 0;
		while(t < duration) {
			this._boostF = UnityEngine.Mathf.MoveTowards(this._boostF, 1, (UnityEngine.Time.deltaTime / duration));
			yield return null;
			t += UnityEngine.Time.deltaTime;
		}
		this._boostInProgress = false;
	}

	/// <summary>
	/// Same as SpeedUpBoost but toward -1 over 0.5 s, which makes _boostTheta negative so the ship
	/// drops back.
	/// </summary>
	System.Collections.IEnumerator SlowdownBoost() {
		this._boostInProgress = true;
		float duration = 0.5F;
		float t = 0;
		while(t < duration) {
			this._boostF = UnityEngine.Mathf.MoveTowards(this._boostF, -1, (UnityEngine.Time.deltaTime / duration));
			yield return null;
			t += UnityEngine.Time.deltaTime;
		}
		this._boostInProgress = false;
	}

	private float _boostVel2;
	private float _boostDist;
	private float _boostVel;
	private float _alt;
	private float _currVel;
	private float _shipPitchVel;
	private bool _lastOnGround;
	/// <summary>
	/// A value of 1 means no landing bump is playing; landing code resets it to 0 to start one.
	/// </summary>
	private float _bumpF = 1.0F;
	private float _bumpAlt;
	private float _lastBeta;
	private float _shipBeta;
	private float _bodyRollAngle;
	private float _bodyRollVel;

	private float _horizontalD;

	/// <summary>
	/// Between boosts, _boostF decays toward 0 at 1/3 per second, so a full boost fades in about 3
	/// s. The result is smoothed into _boostF2 before being scaled to degrees, which avoids a step
	/// in theta when a coroutine starts or stops.
	/// </summary>
	private void updateBoostTheta() {
		if(!this._boostInProgress) {
			this._boostF = UnityEngine.Mathf.MoveTowards(this._boostF, 0, (UnityEngine.Time.deltaTime / 3.0F));
		}

		this._boostF2 = UnityEngine.Mathf.SmoothDamp(this._boostF2, this._boostF, ref this._boostVel2, 0.05F);
		this._boostTheta = this._boostF2 * 5;
	}

	public bool IsFalling() {
		return this._isFalling;
	}

	/// <summary>
	/// Menu uses the menu's fixed angle, and no GameInput gives 0. Otherwise the base angle is
	/// interpolated by the fraction getCurrentStep() / NumberOfSteps: with the defaults 50 and 10,
	/// a fraction of 0.25 gives 40.
	/// </summary>
	private float getThetaFromStep() {
		if(MainMenu.instance) {
			return MainMenu.instance.ShipTheta;
		}
		if(GameInput.instance == null) {
			return 0;
		}
		return UnityEngine.Mathf.Lerp(this.MaxTheta, this.MinTheta, Game.instance.getCurrentStep() / Game.instance.NumberOfSteps);
	}

	public void SetInitialTheta() {
		this._thetaTarget = this.getThetaFromStep();
		this._theta = this._thetaTarget;
	}

	/// <summary>
	/// Snaps theta to the current step with no smoothing and clears the forward offset and attack
	/// permission.
	/// </summary>
	public void Stop() {
		this._thetaTarget = this.getThetaFromStep();
		this._theta = this._thetaTarget;
		this._localTheta = 0;
		this._isAttackAllowed = false;
	}

	private void Awake() {
		instance = this;
	}

	/// <summary>
	/// Pre-boost is the angle used for the ship's pose before updateShipPosition adds the boost;
	/// post-boost is used for every track lookup, so boosted ships test the track slightly ahead.
	/// </summary>
	public float getThetaPreBoost() {
		return _theta + _localTheta;
	}

	public float getThetaPostBoost() {
		return _theta + _localTheta + _boostTheta;
	}

	public float getTheta() {
		return _theta;
	}

	/// <summary>
	/// The distance from the cylinder axis shrinks as altitude grows. Perlin noise in roughly [0,1]
	/// is shifted and scaled to a ±2.5 wobble, and cut to a quarter of that in the menu.
	/// </summary>
	private float getTotalAlt() {
		float altNoise = ((UnityEngine.Mathf.PerlinNoise(UnityEngine.Time.time * 1.4F, 0.0F) - 0.5F) * 5);
		if(MainMenu.instance) {
			altNoise *= 0.25f;
		}
		float altOffset = AltOffset + altNoise;
		return TrackGenerator.instance.CylinderRadius - altOffset - _alt - _bumpAlt;
	}

	public float getAlt() {
		return _alt;
	}

	public float getTrackHeight() {
		return this._trackHeight;
	}

	private void playLandSound() {
		MasterAudio.PlaySound3DAtVector3AndForget("rg_land1", this.Ship.position, 1, null, 0, null);
	}

	/// <summary>
	/// Skipped in the menu. The curve value is sampled before _bumpF advances, so the first frame
	/// after a landing uses the curve's start value.
	/// </summary>
	private void updateLandBump() {
		if(MainMenu.instance) {
			return;
		}
		this._bumpAlt = this.LandBumpCurve.Evaluate(this._bumpF) * this.LandBumpAmplitude;
		this._bumpF = UnityEngine.Mathf.MoveTowards(this._bumpF, 1.0F, UnityEngine.Time.deltaTime / this.LandBumpPeriod);
	}

	private float _FallSpinRate = 180;

	/// <summary>
	/// Runs in FixedUpdate. goalVelocityA is the speed that would reach trackAlt in one step. If
	/// reaching it needs more than one step of gravity downward, gravity is applied instead;
	/// otherwise the velocity snaps to the goal, so the ship rises onto higher ground at once. For
	/// example, with deltaTime 0.02 (gravity step 6), _alt 10, trackAlt 0 and velocity 0: the goal
	/// is -500, so the velocity becomes -6 and _alt becomes 9.88.
	/// </summary>
	private void updateGravity() {
		float trackAlt = this._trackHeight;
		// During a lane hop a negative target height is raised to 0, so the ship cannot start
		// dropping mid-transition.
		if(this._laneTransitionF < 1.0f) {
			if(trackAlt < 0) {
				trackAlt = 0;
			}
		}

		float grav = ShipPhysics.GravityConstant;
		// A falling ship aims far below the track, so gravity acts without limit until Reposition
		// resets it.
		if(this._isFalling) {
			trackAlt = -5000;
		}


		float goalVelocityA = (trackAlt - _alt) / UnityEngine.Time.deltaTime;
		float velD = goalVelocityA - this._currVel;
		if(velD < -(grav * UnityEngine.Time.deltaTime)) {
			this._currVel -= grav * UnityEngine.Time.deltaTime;
			if(this._currVel < goalVelocityA) {
				this._currVel = goalVelocityA;
			}
		} else {
			this._currVel = goalVelocityA;
		}

		// The ship counts as grounded only when its velocity matches the goal exactly; grounded
		// frames clear the track pitch that a jump launch set.
		if(this._currVel != goalVelocityA) {
			this._onGround = false;
		} else {
			this._trackPitch = 0.0F;
			this._onGround = true;
		}

		if(this._currVel < goalVelocityA) {
			this._currVel = goalVelocityA;
		}
		this._alt += this._currVel * UnityEngine.Time.deltaTime;

		// When grounded, the pitch settles in 0.04 s; in the air it eases over 0.3 s, so the nose
		// drifts back after a jump.
		if(this._onGround) {
			this._shipPitch = UnityEngine.Mathf.SmoothDamp(this._shipPitch, this._trackPitch, ref this._shipPitchVel, 0.04F);
		} else {
			this._shipPitch = UnityEngine.Mathf.SmoothDamp(this._shipPitch, this._trackPitch, ref this._shipPitchVel, 0.3F);
		}

		// The moment the ship goes from airborne to grounded starts the land bump and plays the
		// landing sound.
		if(this._onGround && !this._lastOnGround) {
			this._bumpF = 0.0F;
			this.playLandSound();
		}
		this._lastOnGround = this._onGround;
	}

	public int getLane() {
		return this._lane;
	}

	/// <summary>
	/// Example: with StartTrackBeta 20, LaneSpacing 10, lane 2 and _localBeta 1.5, this returns 20
	/// - 20 + 1.5 = 1.5 degrees.
	/// </summary>
	public float getVerticalAngle() {
		return TrackGenerator.instance.StartTrackBeta - (this._lane * TrackGenerator.instance.LaneSpacing) + this._localBeta;
	}

	public float getHorizontalAngle() {
		return this.getThetaPreBoost();
	}

	public ShipPhysics.eSteerDir getCurrentSteerDir() {
		return this._currentSteerDir;
	}

	/// <summary>
	/// Negative values steer toward larger vertical angles (toward lane 0). Mono mode maps the
	/// button direction to -1, 0 or 1. Stereo head tracking scales by the angle gap between pointer
	/// and ship, reaching full strength at 2 degrees. Stereo without head tracking falls through to
	/// the "Horizontal" input axis.
	/// </summary>
	private float getSteerInput() {
		if(GameInput.instance == null) {
			return 0;
		}
		if(MainMenu.instance) {
			return 0;
		}
		if(GameConfig.instance.StereoMode == GameConfig.eStereoMode.MONO) {
			switch(this._inputSteerDir) {
				case ShipPhysics.eSteerDir.LEFT:
				return -1;

				case ShipPhysics.eSteerDir.RIGHT:
				return 1;

				case ShipPhysics.eSteerDir.NONE:
				return 0;
			}
		} else {
			// Stereo mode:
			if(this.HeadTrackingInputScheme) {
				if(!this._pointerActive) {
					this._currentSteerDir = ShipPhysics.eSteerDir.NONE;
					return 0F;
				}


				// Example: a pointer 0.3 degrees above the ship gives mag 0.15, which still steers
				// at 0.15 but is reported as NONE because it is under the 0.2 dead band.
				var mag = UnityEngine.Mathf.Clamp01(UnityEngine.Mathf.Abs(this._pointerBeta - this._shipBeta) / 2);

				if(this._pointerBeta > this._shipBeta) {

					if(mag < 0.2F) {
						this._currentSteerDir = ShipPhysics.eSteerDir.NONE;
					} else {
						this._currentSteerDir = ShipPhysics.eSteerDir.LEFT;
					}
					return -1 * mag;
				} else {
					if(mag < 0.2F) {
						this._currentSteerDir = ShipPhysics.eSteerDir.NONE;
					} else {
						this._currentSteerDir = ShipPhysics.eSteerDir.RIGHT;
					}
					return 1 * mag;
				}
			}
		}

		return UnityEngine.Input.GetAxis("Horizontal");
	}

	private float getThrustInput() {
		if(GameInput.instance == null) {
			return 0;
		}
		return GameInput.instance.GetThrustAxis();
	}


	/// <summary>
	/// Builds the target pose from the lane angle and forward angle plus small Perlin jitter (about
	/// ±0.175 degrees each) and the boost offset. It then blends from the pose saved at lane-change
	/// start toward that target along LaneTransitionCurve.
	/// </summary>
	private void updateShipPosition() {
		float beta = this.getVerticalAngle();
		float theta = this.getHorizontalAngle();

		float betaNoise = ((UnityEngine.Mathf.PerlinNoise(UnityEngine.Time.time * 1.0F + 11.2F, 0.0F) - 0.5F) * 0.35F);
		float thetaNoise = ((UnityEngine.Mathf.PerlinNoise(UnityEngine.Time.time * 1.0F + 99.0F, 0.0F) - 0.5F) * 0.35F);
		beta += betaNoise;
		theta += thetaNoise;

		theta += this._boostTheta;

		// Stored for head-tracking steering, which compares the pointer against this jittered
		// angle.
		this._shipBeta = beta;

		// The altitude vector along the local Z axis is tilted by beta about the left axis and
		// then turned by theta + 180 about the up axis.
		UnityEngine.Vector3 p = new UnityEngine.Vector3(0, 0, this.getTotalAlt());
		p = UnityEngine.Quaternion.AngleAxis(beta, UnityEngine.Vector3.left) * p;
		p = UnityEngine.Quaternion.AngleAxis(theta + 180, UnityEngine.Vector3.up) * p;

		// Direction is only updated while upright, so the fall spin keeps the direction of the
		// last movement before the fall.
		if(!this._isFalling) {

			if(beta > this._lastBeta) {
				this._fallDirection = true;
			} else if(beta < this._lastBeta) {
				this._fallDirection = false;
			}
		}
		this._lastBeta = beta;

		this._targetShipPosition = p;

		this._targetShipRotation = UnityEngine.Quaternion.AngleAxis(theta, UnityEngine.Vector3.up);
		this._targetShipRotation *= UnityEngine.Quaternion.AngleAxis(beta, UnityEngine.Vector3.right);

		// At LaneTransitionSpeed 3 a hop takes about a third of a second. The frame the factor
		// first reaches 1 plays the landing sound and bump, but only when the new lane has a
		// surface (height ≥ 0).
		this._laneTransitionF = UnityEngine.Mathf.MoveTowards(this._laneTransitionF, 1, UnityEngine.Time.deltaTime * this.LaneTransitionSpeed);
		if(this._laneTransitionF == 1) {
			if(this._lastLaneTransitionF < 1) {
				if(this._trackHeight >= 0) {
					this.playLandSound();
					this._bumpF = 0;
				}
			}
		}
		this._lastLaneTransitionF = this._laneTransitionF;

		var hop = new UnityEngine.Vector3(0, this.LaneTransitionHopCurve.Evaluate(this._laneTransitionF) * this.HopHeight, 0);

		this.Ship.localPosition = UnityEngine.Vector3.Lerp(this._fromShipPosition, this._targetShipPosition, this.LaneTransitionCurve.Evaluate(this._laneTransitionF));
		this.Ship.localRotation = UnityEngine.Quaternion.Lerp(this._fromShipRotation, this._targetShipRotation, this.LaneTransitionCurve.Evaluate(this._laneTransitionF));

		// The hop is added in world space after the local pose is set. Vac then copies the ship's
		// local pose so the two objects move together.
		this.Ship.position += hop;
		this.Vac.localPosition = this.Ship.localPosition;
		this.Vac.localRotation = this.Ship.localRotation;
	}

	/// <summary>
	/// Mono: moving up needs LEFT held while the ship sits at or beyond 0.65 * LaneEndAngle; this
	/// is reachable because steering stops at 0.68. Stereo requires an active pointer that lies on
	/// a lane. Head tracking then needs the pointer's lane to be above the current one; otherwise
	/// it needs a steer input below -0.1 with the lane button held.
	/// </summary>
	private bool canChangeLaneUp() {
		if(MainMenu.instance) {
			return false;
		}
		if(GameConfig.instance.StereoMode == GameConfig.eStereoMode.MONO) {
			var trigger = TrackGenerator.instance.LaneEndAngle * 0.65F;
			if(this._inputSteerDir == ShipPhysics.eSteerDir.LEFT) {
				if(this._localBeta >= trigger) {
					return true;
				}
			}
			return false;
		} else {
			if(!this._pointerActive) {
				return false;
			}
			if(!this._pointerOnLane) {
				return false;
			}

			if(this.HeadTrackingInputScheme) {

				if(this._pointerLane < this._lane) {
					return true;
				}
				return false;

			} else {
				return this.getSteerInput() < -0.1F && GameInput.instance.GetChangeLanesButton();
			}
		}
	}

	/// <summary>
	/// Mirror of canChangeLaneUp: RIGHT held at or past -0.65 * LaneEndAngle in mono mode, or a
	/// pointer lane below the current one or a steer input above 0.1 with the button in stereo.
	/// Here the main-menu check applies only in the stereo branch.
	/// </summary>
	private bool canChangeLaneDown() {
		if(GameConfig.instance.StereoMode == GameConfig.eStereoMode.MONO) {
			var trigger = TrackGenerator.instance.LaneEndAngle * 0.65F;
			if(this._inputSteerDir == ShipPhysics.eSteerDir.RIGHT) {
				if(this._localBeta <= -trigger) {
					return true;
				}
			}
			return false;
		} else {
			if(MainMenu.instance) {
				return false;
			}

			if(!this._pointerOnLane) {
				return false;
			}


			if(!this._pointerActive) {
				return false;
			}

			if(this.HeadTrackingInputScheme) {

				if(this._pointerLane > this._lane) {
					return true;
				}
				return false;

			} else {
				return this.getSteerInput() > 0.1F && GameInput.instance.GetChangeLanesButton();
			}
		}
	}

	private bool _onGround;

	private float _flashTime;

	/// <summary>
	/// Skipped while paused. When falling, the effects transform spins at 600 degrees per second
	/// since the fall began; otherwise it takes the pitch plus the body roll and any lane-change
	/// flip. Steering then integrates speed, converts it to an angle and reverts moves that are
	/// blocked, and then it may start a lane change.
	/// </summary>
	private void updateSteerInput() {
		if(UnityEngine.Time.timeScale == 0) {
			return;
		}
		// HORIZONTAL INPUT:
		this._haxis = UnityEngine.Mathf.Clamp(this.getSteerInput() * 1, -1, 1);
		this._haxis = this.getSteerInput();

		float desiredTilt = this._haxis;

		if(this._isFalling) {
			var fallFlipAngle = (UnityEngine.Time.time - this._fallTime) * 600;
			if(!this._fallDirection) {
				fallFlipAngle = -fallFlipAngle;
			}
			this.SecondaryEffectsTransform.localRotation = UnityEngine.Quaternion.AngleAxis(fallFlipAngle, UnityEngine.Vector3.left);

		} else {
			this.SecondaryEffectsTransform.localRotation = UnityEngine.Quaternion.AngleAxis(this._shipPitch, UnityEngine.Vector3.up);

			float flipAngle = -360;
			if(!this._transitionDir) {
				flipAngle = 360;
			}
			var flipThing = (this._bodyRollAngle + this.LaneTransitionFlipCurve.Evaluate(this._laneTransitionF) * flipAngle);
			this.SecondaryEffectsTransform.localRotation *= UnityEngine.Quaternion.AngleAxis(flipThing, UnityEngine.Vector3.left);
		}

		// Don't steer when lane transitioning:
		if(this._laneTransitionF < 1) {
			return;
		}

		var steerFriction = this.SteerSpeedFriction;
		var r = TrackGenerator.instance.CylinderRadius;

		// Apply speed change to steerAcceleration and maxSteerSpeed
		var speedScale = 1.0F;
		if(Game.instance) {
			speedScale = Game.instance.getCurrentShipData().SteerSpeedScale;
		}
		// The speed is clamped to ±MaxSteerSpeed scaled by the ship's SteerSpeedScale, then
		// damped: at 60 fps with friction 5 it keeps about 92% per frame.
		this._steerSpeed -= this.SteerAcceleration * speedScale * UnityEngine.Time.deltaTime * this._haxis;
		this._steerSpeed = UnityEngine.Mathf.Clamp(this._steerSpeed, -this.MaxSteerSpeed * speedScale, this.MaxSteerSpeed * speedScale);

		this._steerSpeed *= 1.0F - steerFriction * UnityEngine.Time.deltaTime;

		// Speed becomes arc length, and arc length becomes degrees through 360 / (2πr). For
		// example, a speed of 120 at 1/60 s gives 120 / 2π ≈ 19.1 units; with a radius of 1000
		// that is about 1.09 degrees.
		float horozontalDelta = this._steerSpeed * UnityEngine.Time.deltaTime * 60 / (2 * UnityEngine.Mathf.PI);

		this._horozontalD += horozontalDelta;

		float localBetaDelta = (this._horozontalD / (r * 2 * UnityEngine.Mathf.PI)) * 360;

		var prevLocalBeta = this._localBeta;

		this._localBeta += localBetaDelta;


		float localAltDelta = detectTrackHeightDelta();
		var laneThreshold = TrackGenerator.instance.LaneEndAngle * 0.68F;

		// The height delta is positive only when a jump-zone surface sits more than 0.25 above the
		// ship (0 - _alt). In that case the sideways step is undone and the speed cleared.
		if(localAltDelta > 0.25F) {
			this._steerSpeed = 0;
			this._localBeta = prevLocalBeta;
		}

		// The ship stays within ±0.68 * LaneEndAngle of its lane centre by undoing any step that
		// crosses that limit.
		if(this._localBeta > laneThreshold) {
			this._steerSpeed = 0;
			this._localBeta = prevLocalBeta;
		}
		if(this._localBeta < -laneThreshold) {
			this._steerSpeed = 0;
			this._localBeta = prevLocalBeta;
		}
		this._horozontalD = 0;

		if(!this._isFalling) {
			if(this.canChangeLaneUp()) {
				if(GameConfig.instance.StereoMode == GameConfig.eStereoMode.MONO) {
					desiredTilt = 0;
				}

				if(this._lane > 0) {
					float f;
					// The target lane is sampled along the ship's length at the boosted angle; a
					// plain gap, or a gap of type DEFINITLY_NOT_THERE, refuses the move.
					TrackSegmentRuntime seg = getTrackFeatureAtPositionGivenShipLength(this.getThetaPostBoost(), this._lane - 1, out f);
					if(seg.Type == TrackFeature.eType.GAP || seg.GapType == TrackFeature.eGapType.DEFINITLY_NOT_THERE) {
						// Can't do lane change.
					} else {
						this._transitionDir = false;
						this._lane--;
						this._steerSpeed = 0;

						if(GameConfig.instance.StereoMode == GameConfig.eStereoMode.MONO) {
							// In mono mode the ship lands at -0.6 * LaneEndAngle in the new lane,
							// which is the edge next to the lane it left, so it doesn't jump
							// across the lane.
							this._localBeta = TrackGenerator.instance.LaneEndAngle * -0.6f;
						} else {
							this._localBeta = 0;
						}

						// The pose is captured before _laneTransitionF is set to 0, so the blend
						// starts exactly where the ship is now.
						this._fromShipPosition = this.Ship.localPosition;
						this._fromShipRotation = this.Ship.localRotation;

						// This runs while the transition factor is still 1, so full hazard
						// detection applies, but with dontfall set so the move itself cannot start
						// a fall.
						this.detectStuff(true);

						this._laneTransitionF = 0;

						float fHack;
						// Altitude snaps to the new lane's surface, with a gap counted as height
						// 0, so gravity doesn't act across the hop.
						this._trackHeight = detectTrackAlt(this.getThetaPostBoost(), this._lane, this._localBeta, out fHack);
						if(this._trackHeight < 0) {
							this._trackHeight = 0;
						}
						this._alt = this._trackHeight;

						MasterAudio.PlaySound3DAtVector3AndForget("rg_changeLanes", this.Ship.position, 1, null, 0, null);
					}
				}
			} else if((this.canChangeLaneDown())) {
				if(GameConfig.instance.StereoMode == GameConfig.eStereoMode.MONO) {
					desiredTilt = 0;
				}

				if(this._lane < 2) {
					float f;
					TrackSegmentRuntime seg = getTrackFeatureAtPositionGivenShipLength(this.getThetaPostBoost(), this._lane + 1, out f);
					if(seg.Type == TrackFeature.eType.GAP || seg.GapType == TrackFeature.eGapType.DEFINITLY_NOT_THERE) {
						// Can't do lane change.
					} else {
						this._transitionDir = true;
						this._lane++;
						this._steerSpeed = 0;

						if(GameConfig.instance.StereoMode == GameConfig.eStereoMode.MONO) {
							this._localBeta = TrackGenerator.instance.LaneEndAngle * 0.6f;
						} else {
							this._localBeta = 0;
						}

						this._fromShipPosition = this.Ship.localPosition;
						this._fromShipRotation = this.Ship.localRotation;

						this.detectStuff(true);

						this._laneTransitionF = 0;

						float fHack;
						this._trackHeight = detectTrackAlt(this.getThetaPostBoost(), this._lane, this._localBeta, out fHack);
						if(this._trackHeight < 0) {
							this._trackHeight = 0;
						}
						this._alt = this._trackHeight;

						MasterAudio.PlaySound3DAtVector3AndForget("rg_changeLanes", this.Ship.position, 1, null, 0, null);
					}
				}
			}
		}
		// Eases the roll toward 15 degrees against the steer direction over about 0.1 s. Mono lane
		// changes zero the tilt so the ship levels out as it switches.
		this._bodyRollAngle = UnityEngine.Mathf.SmoothDamp(this._bodyRollAngle, desiredTilt * -15, ref this._bodyRollVel, 0.1F);
	}

	private float _thetaVel;
	private float _forwardsSpeed;
	private float _verticalD;

	/// <summary>
	/// Same speed-to-angle integration as steering, but along the forward direction and with Drag.
	/// Thrust is blocked beyond the forward and back limits only in the direction that would go
	/// further out. Afterwards the base angle eases toward the step target.
	/// </summary>
	private void updateForwardsInput() {
		var r = TrackGenerator.instance.CylinderRadius;

		// VERTICAL INPUT:
		this._vaxis = -this.getThrustInput();
		if(this._localTheta < this.MaxBackAngle) {
			if(this._vaxis > 0) {
				this._vaxis = 0;
			}
		}
		if(this._localTheta > this.MaxForwardAngle) {
			if(this._vaxis < 0) {
				this._vaxis = 0;
			}
		}

		this._forwardsSpeed -= this.Acceleration * UnityEngine.Time.deltaTime * this._vaxis;
		this._forwardsSpeed *= 1.0F - this.Drag * UnityEngine.Time.deltaTime;
		float forwardsDelta = _forwardsSpeed * UnityEngine.Time.deltaTime * 60 / (2 * UnityEngine.Mathf.PI);
		this._verticalD += forwardsDelta;

		// Convert HD to beta
		float localThetaDelta = (this._verticalD / (r * 2 * UnityEngine.Mathf.PI)) * 360;

		var prevLocalTheta = this._localTheta;
		this._localTheta += localThetaDelta;

		float localAltDelta = this.detectTrackHeightDelta();

		// Forward movement into a jump surface more than 0.25 above the ship is undone in the same
		// way as sideways movement.
		if(localAltDelta > 0.25F) {
			this._forwardsSpeed = 0;
			this._localTheta = prevLocalTheta;
		}

		// Get the current step:
		this._thetaTarget = this.getThetaFromStep();
		// Get the Current step delta to smoothdamp on (so that the ship doesn't lag behind when we change the theta rapidly though steps.
		float stepDelta = 0;
		if(Game.instance) {
			stepDelta = Game.instance.getCurrentStepDelta();
		}
		// The smoothing time grows with the current step delta, so large step jumps are followed
		// over a longer time instead of lagging by a fixed amount.
		float smoothTime = 0.75F * stepDelta;
		this._theta = UnityEngine.Mathf.SmoothDamp(this._theta, this._thetaTarget, ref this._thetaVel, smoothTime);

		this._verticalD = 0;
	}

	/// <summary>
	/// The bridge strip is ±0.3 * LaneEndAngle wide, plus 0.75 degrees of tolerance (half of
	/// playerWidth) for the ship's width. CENTRE bridges fail outside the widened strip, RIGHT
	/// bridges fail above -t + 0.75, and LEFT bridges fail below t - 0.75. For example, with
	/// LaneEndAngle 10 a centre bridge is safe from -3.75 to 3.75. A positive altitude is always
	/// safe.
	/// </summary>
	public static bool isInBridgeFallZone(TrackSegmentRuntime seg, float alt, float localBeta) {
		var laneThreshold = TrackGenerator.instance.LaneEndAngle * 0.3F;
		var LaneBetaThreshold = -laneThreshold;
		var LaneBetaThreshold2 = laneThreshold;

		var playerWidth = 1.5F;
		var edgeThresh = playerWidth * 0.5F;
		// Allow more tolerance for bridge falls
		var lb1 = localBeta - (edgeThresh);
		var lb2 = localBeta + (edgeThresh);
		if(alt > 0) {
			// If mid jump, then you're safe.
			return false;
		}
		switch(seg.Side) {
			case TrackFeature.eSide.CENTRE:
			if(localBeta < LaneBetaThreshold - edgeThresh || localBeta > LaneBetaThreshold2 + edgeThresh) {
				return true;
			}
			break;

			case TrackFeature.eSide.RIGHT:
			if(localBeta > LaneBetaThreshold + edgeThresh) {
				return true;
			}
			break;

			case TrackFeature.eSide.LEFT:
			if(localBeta < LaneBetaThreshold2 - edgeThresh) {
				return true;
			}
			break;
		}
		return false;
	}

	/// <summary>
	/// No width tolerance applies here. For SAFE_ZONE segments the slowdown hits outside the strip
	/// or side; for other segments it hits inside them. For example, with LaneEndAngle 10 a
	/// non-safe CENTRE zone slows any grounded ship with -3 &lt; localBeta &lt; 3.
	/// </summary>
	public static bool isInSlowZoneZone(TrackSegmentRuntime seg, float alt, float localBeta) {
		var laneThreshold = TrackGenerator.instance.LaneEndAngle * 0.3F;

		var LaneBetaThreshold = -laneThreshold;
		var LaneBetaThreshold2 = laneThreshold;

		var playerWidth = 1.5F;
		var edgeThresh = playerWidth * 0.5F;
		var lb1 = localBeta - (edgeThresh);
		var lb2 = localBeta + (edgeThresh);

		if(alt > 0) {
			// If mid jump, then you're safe.
			return false;
		}
		if(seg.SlowZoneType == TrackFeature.eSlowZoneType.SAFE_ZONE) {
			switch(seg.Side) {
				case TrackFeature.eSide.CENTRE:
				if(localBeta < LaneBetaThreshold || localBeta > LaneBetaThreshold2) {
					return true;
				}
				break;

				case TrackFeature.eSide.RIGHT:
				if(localBeta > LaneBetaThreshold) {
					return true;
				}
				break;

				case TrackFeature.eSide.LEFT:
				if(localBeta < LaneBetaThreshold2) {
					return true;
				}
				break;
			}
			return false;

		} else {
			switch(seg.Side) {
				case TrackFeature.eSide.CENTRE:
				if(localBeta > LaneBetaThreshold && localBeta < LaneBetaThreshold2) {
					return true;
				}
				break;

				case TrackFeature.eSide.RIGHT:
				if(localBeta < LaneBetaThreshold) {
					return true;
				}
				break;

				case TrackFeature.eSide.LEFT:
				if(localBeta > LaneBetaThreshold2) {
					return true;
				}
				break;
			}
			return false;
		}
	}

	/// <summary>
	/// Only a grounded ship (_alt ≤ 0) can take a boost pad; the side test matches the non-safe
	/// slow-zone layout.
	/// </summary>
	private bool isShipInBoostZone(TrackSegmentRuntime seg) {
		var laneThreshold = TrackGenerator.instance.LaneEndAngle * 0.3F;
		var LaneBetaThreshold = -laneThreshold;
		var LaneBetaThreshold2 = laneThreshold;

		var f = (this.getThetaPostBoost() / TrackGenerator.instance.SegmentSizeDegrees) - UnityEngine.Mathf.Floor((this.getThetaPostBoost() / TrackGenerator.instance.SegmentSizeDegrees));
		if(this._alt > 0) {
			return false;
		}

		float edgeSize = 0.5F;
		var edgeThresh = edgeSize * 0.5F;
		switch(seg.Side) {
			case TrackFeature.eSide.CENTRE:
			if(this._localBeta > LaneBetaThreshold && this._localBeta < LaneBetaThreshold2) {
				return true;
			}
			break;

			case TrackFeature.eSide.RIGHT:
			if(this._localBeta < LaneBetaThreshold) {
				return true;
			}
			break;

			case TrackFeature.eSide.LEFT:
			if(this._localBeta > LaneBetaThreshold2) {
				return true;
			}
			break;
		}
		return false;
	}

	/// <summary>
	/// Only the second half of a segment (f ≥ 0.5) counts as a ramp. The side test is widened by
	/// 0.75 degrees, like the bridge check, and the matching side is returned, with RANDOM meaning
	/// no jump.
	/// </summary>
	private static TrackFeature.eSide isInJumpZone(TrackSegmentRuntime seg, float f, float localBeta) {
		var laneThreshold = TrackGenerator.instance.LaneEndAngle * 0.3F;
		var LaneBetaThreshold = -laneThreshold;
		var LaneBetaThreshold2 = laneThreshold;

		var playerWidth = 1.5F;
		var edgeThresh = playerWidth * 0.5F;
		if(f < 0.5F) {
			return TrackFeature.eSide.RANDOM;
		}
		switch(seg.Side) {
			case TrackFeature.eSide.CENTRE:
			if(localBeta > LaneBetaThreshold - edgeThresh && localBeta < LaneBetaThreshold2 + edgeThresh) {
				return TrackFeature.eSide.CENTRE;
			}
			break;

			case TrackFeature.eSide.RIGHT:
			if(localBeta < LaneBetaThreshold + edgeThresh) {
				return TrackFeature.eSide.RIGHT;
			}
			break;

			case TrackFeature.eSide.LEFT:
			if(localBeta > LaneBetaThreshold2 - edgeThresh) {
				return TrackFeature.eSide.LEFT;
			}
			break;
		}
		return TrackFeature.eSide.RANDOM;
	}

	/// <summary>
	/// Runs by Invoke; while dead the flag is left set.
	/// </summary>
	private void disableInvincibility() {
		if(this.IsDead) {
			return;
		}
		this._isInvinsible = false;
	}

	/// <summary>
	/// Cancelling first means repeated calls restart the full TimeInvincibleAtStart window instead
	/// of stacking timers.
	/// </summary>
	private void makeInvincible() {
		if(MainMenu.instance) {
			return;
		}
		this._isInvinsible = true;
		this._invincibleF = 0;
		this.CancelInvoke("disableInvincibility");
		this.Invoke("disableInvincibility", this.TimeInvincibleAtStart);
	}

	private void setShipActive() {
		this.SecondaryEffectsTransform.gameObject.SetActive(true);
		this.Ship.gameObject.SetActive(true);
	}

	/// <summary>
	/// Puts the ship in the middle lane 100 units above the surface, or on it in the menu, so it
	/// drops back in. CancelInvoke clears every pending timer, including any die1 or DisableBoost,
	/// before invincibility is rescheduled. The ship becomes visible 0.05 s later.
	/// </summary>
	private void Reposition() {
		if(this.IsDead) {
			return;
		}
		this._trackPitch = 0f;
		this._lane = 1;
		this._localBeta = 0;
		this._localTheta = 0;
		this._isFalling = false;
		this.BoostTrail.enableEmission = false;

		this.detectStuff(false);

		float fHack;
		this._trackHeight = detectTrackAlt(this.getThetaPostBoost(), this._lane, _localBeta, out fHack);
		if(this._trackHeight < 0) {
			this._trackHeight = 0;
		}
		float startAlt = 100;
		if(MainMenu.instance) {
			startAlt = 0;
		}
		this._alt = this._trackHeight + startAlt;
		this._currVel = 0;
		this.CancelInvoke();
		this.makeInvincible();
		this._isFalling = false;
		this._isInvinsible = true;

		this.Invoke("setShipActive", 0.05F);
	}

	/// <summary>
	/// A fall is ignored mid-transition or while invincible. Otherwise the ship starts tumbling,
	/// and die1 follows after one second.
	/// </summary>
	private void fall() {
		if(this._laneTransitionF < 1) {
			return;
		}
		if(this.IsInvinsible()) {
			return;
		}
		this._isFalling = true;
		this._fallTime = UnityEngine.Time.time;
		this.Invoke("die1", 1.0F);
	}

	public void Respawn() {
		this.SecondaryEffectsTransform.gameObject.SetActive(false);
		this._isFalling = true;
		this.Invoke("Reposition", 1.0F);
	}

	/// <summary>
	/// The explosion is parented to the ship and destroyed after 2 s. Reposition follows 1 s later
	/// unless the ship is marked dead.
	/// </summary>
	private void die1() {
		if(this.IsDead) {
			return;
		}
		Explosion ex = CloneTool.Clone(this.FallExplosion, this.Ship.transform);
		ex.transform.localPosition = UnityEngine.Vector3.zero;
		UnityEngine.GameObject.Destroy(ex.gameObject, 2.0F);

		this.SecondaryEffectsTransform.gameObject.SetActive(false);
		this._isFalling = true;
		this.Invoke("Reposition", 1.0F);
		MasterAudio.PlaySound3DAtTransformAndForget("rg_crash", this.Ship.transform, 1, null, 0, null);
		this.Boss.setSpeedIncreaseByPlayerAccident();
	}

	private void DisableBoost() {
		if(this.BoostTrail) {
			this.BoostTrail.enableEmission = false;
		}
	}

	private int _lastSegIdBoost = -1;
	private int _lastSegIdSlow = -1;
	private float _lastLaneTransitionF = 1.0F;

	/// <summary>
	/// Skipped while theta is still more than 1 degree from its step target, so a boost cannot
	/// stack with a step change. Stopping both coroutines before starting lets a new boost replace
	/// a running slowdown.
	/// </summary>
	private void SpeedBoost() {
		if(MainMenu.instance) {
			return;
		}
		if(UnityEngine.Mathf.Abs(this._theta - this._thetaTarget) > 1) {
			return;
		}
		this.BoostTrail.enableEmission = true;
		this.Invoke("DisableBoost", 2f);
		MasterAudio.PlaySound3DAtTransformAndForget("rg_boost", this.Ship.transform, 1, null, 0, null);
		this.Boss.setSlowedByPlayerBoost();

		this.StopCoroutine("SpeedUpBoost");
		this.StopCoroutine("SlowdownBoost");
		this.StartCoroutine("SpeedUpBoost");
	}

	private void Slow() {
		if(this.IsInvinsible()) {
			return;
		}
		this.BoostTrail.enableEmission = false;
		this.Boss.setSpeedIncreaseByPlayerSlowed();
		MasterAudio.PlaySound3DAtTransformAndForget("SlowdownHit", this.Ship.transform, 1, null, 0, null);

		this.StopCoroutine("SpeedUpBoost");
		this.StopCoroutine("SlowdownBoost");
		this.StartCoroutine("SlowdownBoost");
	}

	/// <summary>
	/// Returns the surface height minus the current altitude under the ship's length, or 0 during a
	/// hop. Jump zones give 0 - _alt, gaps and bridge fall zones give -5000 - _alt, and anything
	/// else gives 0.
	/// </summary>
	float detectTrackHeightDelta() {
		if(this._laneTransitionF < 1) {
			return 0;
		}
		float segf = 0;
		TrackSegmentRuntime trackFeature = getTrackFeatureAtPositionGivenShipLength(this.getThetaPostBoost(), this._lane, out segf);

		if(trackFeature && trackFeature.Type == TrackFeature.eType.JUMP && ShipPhysics.isInJumpZone(trackFeature, segf, this._localBeta) != TrackFeature.eSide.RANDOM) {
			return 0 - this._alt;
		} else if(trackFeature && trackFeature.Type == TrackFeature.eType.GAP) {
			return -5000 - this._alt;
		} else if(trackFeature && trackFeature.Type == TrackFeature.eType.BRIDGE) {
			bool isInFallzone = isInBridgeFallZone(trackFeature, 0, this._localBeta);
			if(isInFallzone) {
				return -5000 - this._alt;
			}
		}
		return 0;
	}

	public static TrackSegmentRuntime detectSegment(float theta, int lane) {
		float segf = 0;
		return TrackGenerator.instance.getTrackFeatureAtPosition(theta, lane, out segf);
	}

	public float detectTrackAlt() {
		float fHack;
		return ShipPhysics.detectTrackAlt(this.getThetaPostBoost(), this._lane, this._localBeta, out fHack);
	}

	/// <summary>
	/// Samples only the single point at theta, unlike the ship-length lookup. Jump zones report
	/// their ramp height and pitch, gaps and bridge fall zones report -5000, and anything else
	/// reports 0. The bridge test passes altitude 0 so the mid-jump exemption doesn't apply.
	/// </summary>
	public static float detectTrackAlt(float theta, int lane, float localBeta, out float trackPitch) {
		float segf = 0;
		TrackSegmentRuntime trackFeature = TrackGenerator.instance.getTrackFeatureAtPosition(theta, lane, out segf);

		if(trackFeature && trackFeature.Type == TrackFeature.eType.JUMP && ShipPhysics.isInJumpZone(trackFeature, segf, localBeta) != TrackFeature.eSide.RANDOM) {
			return trackFeature.getJumpHeight(segf, out trackPitch);
		} else if(trackFeature && trackFeature.Type == TrackFeature.eType.GAP) {
			trackPitch = 0;
			return -5000;
		} else if(trackFeature && trackFeature.Type == TrackFeature.eType.BRIDGE) {
			trackPitch = 0;
			bool isInFallzone = isInBridgeFallZone(trackFeature, 0, localBeta);
			if(isInFallzone) {
				return -5000;
			}
		}
		trackPitch = 0;
		return 0;
	}

	/// <summary>
	/// Samples the nose (+3.5 degrees), tail (-2 degrees) and centre. A jump at the nose wins, then
	/// a jump at the tail, each with its own segment fraction. If nose and tail are both gaps or
	/// both bridges, the centre is used. Otherwise a solid centre is preferred, then the first
	/// solid sample. For example, nose GAP, tail NONE and centre GAP returns the tail, so the ship
	/// stays supported while one end is still on track.
	/// </summary>
	public static TrackSegmentRuntime getTrackFeatureAtPositionGivenShipLength(float theta, int lane, out float segf) {
		float thetaFull = theta + 3.5F;
		float thetaMinusTail = theta - 2.0F;
		// Get front theta:
		float segfFull;
		float segfMinusTail;
		TrackSegmentRuntime seg = TrackGenerator.instance.getTrackFeatureAtPosition(thetaFull, lane, out segfFull);
		TrackSegmentRuntime seg2 = TrackGenerator.instance.getTrackFeatureAtPosition(thetaMinusTail, lane, out segfMinusTail);
		TrackSegmentRuntime seg3 = TrackGenerator.instance.getTrackFeatureAtPosition(theta, lane, out segf);

		System.Collections.Generic.List<TrackSegmentRuntime> segs = new System.Collections.Generic.List<TrackSegmentRuntime>();
		segs.Add(seg);
		segs.Add(seg2);
		segs.Add(seg3);

		if(seg != null && seg.Type == TrackFeature.eType.JUMP) {
			segf = segfFull;
			return seg;
		}
		if(seg2 != null && seg2.Type == TrackFeature.eType.JUMP) {
			segf = segfMinusTail;
			return seg2;
		}

		if(seg != null && seg2 != null && seg.Type == TrackFeature.eType.GAP && seg2.Type == TrackFeature.eType.GAP) {
			return seg3;
		}

		if(seg != null && seg2 != null && seg.Type == TrackFeature.eType.BRIDGE && seg2.Type == TrackFeature.eType.BRIDGE) {
			return seg3;
		}

		if(seg3 && seg3.Type != TrackFeature.eType.BRIDGE && seg3.Type != TrackFeature.eType.GAP) {
			return seg3;
		}

		foreach(var x in segs) {
			if(x != null && x.Type != TrackFeature.eType.BRIDGE && x.Type != TrackFeature.eType.GAP) {
				return x;
			}
		}

		// We'll go to the end position anyway.
		return seg3;
	}

	public bool AreAttacksAllowed() {
		return this._isAttackAllowed;
	}

	private TrackSectionTemplate _currentTemplate;
	public TrackSectionTemplate getCurrentTemplate() {
		return this._currentTemplate;
	}

	/// <summary>
	/// Does nothing while falling. During a hop it only refreshes _trackHeight at the target lane.
	/// Otherwise it reads the segment under the ship's length, updates attack permission, resets
	/// the target height to 0, and applies the hazard or bonus for that segment type.
	/// </summary>
	void detectStuff(bool dontfall = false) {
		if(_isFalling) {
			return;
		}
		if(this._laneTransitionF < 1) {
			// use adjacendy lane measurement 
			float fHack;
			this._trackHeight = detectTrackAlt(this.getThetaPostBoost(), this._lane, this._localBeta, out fHack);

			return;
		}

		float segf = 0;
		TrackSegmentRuntime trackFeature = getTrackFeatureAtPositionGivenShipLength(this.getThetaPostBoost(), this._lane, out segf);

		if(trackFeature.Template != null) {
			this._isAttackAllowed = trackFeature.Template.AllowAttacks;
			this._currentTemplate = trackFeature.Template;
		}
		float worldTheta = TrackGenerator.instance.getTheta();
		this._lastJumpSide = this._currentJumpSide;
		this._currentJumpSide = TrackFeature.eSide.RANDOM;
		this._trackHeight = 0;
		if(trackFeature && trackFeature.Type != TrackFeature.eType.NONE) {
			// A gap under a vulnerable ship, or a DEFINITLY_NOT_THERE gap in any case, removes the
			// surface. The latter also clears spawn invincibility, though an active shield still
			// counts. A fall starts only when grounded and not suppressed by dontfall.
			if((trackFeature.Type == TrackFeature.eType.GAP && !this.IsInvinsible()) || (trackFeature.Type == TrackFeature.eType.GAP && trackFeature.GapType == TrackFeature.eGapType.DEFINITLY_NOT_THERE)) {
				if(trackFeature.GapType == TrackFeature.eGapType.DEFINITLY_NOT_THERE) {
					this._isInvinsible = false;
				}
				this._trackHeight = -5000;
				if(this.IsInvinsible() && trackFeature.GapType == TrackFeature.eGapType.CAN_GO_ON_WITH_INVINCIBILITY) {
					this._trackHeight = 0;
				}
				if(this._alt <= 0 && !dontfall) {
					if(!this._isFalling) {
						this.fall();
					}
				}
			} else if(trackFeature.Type == TrackFeature.eType.SLOWZONE && !this.IsInvinsible()) {
				bool sz = ShipPhysics.isInSlowZoneZone(trackFeature, this._alt, this._localBeta);
				// The segment ID is recorded whether or not the ship is in the zone, so only the
				// first frame on a segment can trigger the slowdown.
				if(sz && trackFeature.SegID != this._lastSegIdSlow) {
					this.Slow();
				}
				this._lastSegIdSlow = trackFeature.SegID;
			} else if(trackFeature.Type == TrackFeature.eType.BRIDGE && !this.IsInvinsible()) {
				bool isInFallzone = isInBridgeFallZone(trackFeature, this._alt, this._localBeta);
				if(isInFallzone) {
					this._trackHeight = -5000;
				}
				if(isInFallzone && this._alt <= 0 && !dontfall) {
					if(!this._isFalling) {
						this.fall();
					}
				}
			} else if(trackFeature.Type == TrackFeature.eType.BOOST) {
				// Boost pads record their ID only when hit, so each pad fires once even if the
				// ship stays on it for several frames.
				bool boost = this.isShipInBoostZone(trackFeature);
				if(boost) {
					if(trackFeature.SegID != this._lastSegIdBoost) {
						this.SpeedBoost();
					}
					this._lastSegIdBoost = trackFeature.SegID;
				}
			} else if(trackFeature.Type == TrackFeature.eType.JUMP) {
				// Jump launches share _lastSegIdBoost with boost pads. The first frame in the ramp
				// zone sets pitch and upward velocity and starts a speed boost.
				this._currentJumpSide = ShipPhysics.isInJumpZone(trackFeature, segf, this._localBeta);
				if(this._currentJumpSide != TrackFeature.eSide.RANDOM) {
					float fHack;
					this._trackHeight = trackFeature.getJumpHeight(segf, out fHack);
					if(trackFeature.SegID != this._lastSegIdBoost) {
						this._trackPitch = this.JumpPitch;
						this._currVel = this.JumpVelocity;
						this.SpeedBoost();
					}
					this._lastSegIdBoost = trackFeature.SegID;
				}
			}
		}
	}

	private float _invinceFactor;

	/// <summary>
	/// Skipped in the menu. _invinceFactor fades the flash in or out over 0.2 s. The flash rate and
	/// colour come from the curve evaluated on the spawn timer, or on the used fraction of the
	/// shield. _flashTime accumulates phase so frequency changes don't cause jumps.
	/// </summary>
	private void updateShipEffects() {
		if(MainMenu.instance) {
			return;
		}
		var targetFlashOn = 0.0F;
		if(this.IsInvinsible()) {
			targetFlashOn = 1;
		}
		this._invinceFactor = UnityEngine.Mathf.MoveTowards(this._invinceFactor, targetFlashOn, UnityEngine.Time.deltaTime * 5);
		this.ShipSelector.GetShipRenderer().material.SetFloat("_FlashFactor", this._invinceFactor);

		float flashF = this._invincibleF;
		if(this._isInvinsible) {
			flashF = this._invincibleF;
		} else if(PickupManager.instance.isShieldActive()) {
			flashF = 1F - PickupManager.instance.getShieldAmount();
		}
		flashF = this.InvincibleFlashCurve.Evaluate(flashF);

		var invincibleFlashFreq = UnityEngine.Mathf.Lerp(this.InvincibleFlashFreqStart, this.InvincibleFlashFreqEnd, flashF);

		this._flashTime += invincibleFlashFreq * UnityEngine.Time.deltaTime;
		this.ShipSelector.GetShipRenderer().material.SetFloat("_FlashTime", this._flashTime);

		var flashColor = UnityEngine.Color.Lerp(this.InvincibleFlashColourStart, this.InvincibleFlashColourEnd, flashF);
		this.ShipSelector.GetShipRenderer().material.SetColor("_FlashColor", flashColor);

		this._invincibleF = UnityEngine.Mathf.MoveTowards(this._invincibleF, 1.0F, UnityEngine.Time.deltaTime / this.TimeInvincibleAtStart);

		// While a shield is active, bridges get an alpha offset of 0.25; once the curve value
		// reaches 0.75 the offset blinks with the flash phase, and it returns to 0 without a
		// shield.
		if(PickupManager.instance.isShieldActive()) {
			if(flashF < 0.75F) {
				UnityEngine.Shader.SetGlobalFloat("_BridgeAlphaOffset", 0.25F);
			} else if(UnityEngine.Mathf.Sin(this._flashTime * UnityEngine.Mathf.PI) > 0) {
				UnityEngine.Shader.SetGlobalFloat("_BridgeAlphaOffset", 0.25F);
			} else {
				UnityEngine.Shader.SetGlobalFloat("_BridgeAlphaOffset", 0F);
			}
		} else {
			UnityEngine.Shader.SetGlobalFloat("_BridgeAlphaOffset", 0F);
		}
	}

	/// <summary>
	/// Altitude physics runs only while the game is running, or when there is no Game, and the ship
	/// is alive.
	/// </summary>
	private void FixedUpdate() {
		if(Game.instance != null) {
			if(Game.instance.GameState != Game.eGameState.RUNNING) {
				return;
			}
		}
		if(this.IsDead) {
			return;
		}
		this.updateGravity();
	}

	private void Update() {
		if(UnityEngine.Time.timeScale == 0) {
			return;
		}
		// Track gaps are refreshed before the state checks, so they update even when the game
		// isn't running.
		TrackGenerator.instance.updateTrackGaps(this.getThetaPostBoost());

		if(Game.instance != null) {
			if(Game.instance.GameState != Game.eGameState.RUNNING) {
				return;
			}
		}

		if(this.IsDead) {
			return;
		}

		// Order matters: input moves the angles, the pose is built from them, and detection then
		// reads that frame's position and writes the height that the next FixedUpdate uses.
		this.updateSteerInput();
		this.updateForwardsInput();

		this.updateShipPosition();
		this.detectStuff(false);
		this.updateShipEffects();

		this.updateLandBump();

		this.updateBoostTheta();
	}

	// Reset input enums etc at end of look so we have a whole frame to test things.
	private void LateUpdate() {
		this._inputSteerDir = ShipPhysics.eSteerDir.NONE;
	}

	private UnityEngine.Quaternion _targetShipRotation = UnityEngine.Quaternion.identity;
	private UnityEngine.Vector3 _targetShipPosition = UnityEngine.Vector3.zero;

	private UnityEngine.Quaternion _fromShipRotation = UnityEngine.Quaternion.identity;
	private UnityEngine.Vector3 _fromShipPosition = UnityEngine.Vector3.zero;

	private float LaneTransitionSpeed = 3.0F;
	/// <summary>
	/// A value of 1 means no lane change is in progress; setting it to 0 starts one, and
	/// updateShipPosition advances it back to 1.
	/// </summary>
	private float _laneTransitionF = 1.0F;

}
