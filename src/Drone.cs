/*
 * Each drone flies from its spawn point to a hover point, runs a timed shooting routine there,
 * then flies to an exit point and asks its controller to remove it. Update dispatches on _state
 * every frame. GOTO_HOVER interpolates along MoveSpeedCurve, and on arrival switches to HOVER and
 * starts the Hoveranimation coroutine, which ends by setting GOTO_EXIT. A secondary animation runs
 * in every state: a Perlin wobble on a child transform, plus a spin eased toward _targetSpinSpeed
 * that also drives the loop sound's volume. Start reads SpawnPoint, HoverPoint and MaxSpeed, so
 * these must be set before it runs.
 */
using UnityEngine;
using System.Collections;

public class Drone : MonoBehaviour
{
public enum eState
{
	GOTO_HOVER,
	HOVER,
	GOTO_EXIT,
}

public float MaxSpeed = 20;
public DroneSpawnPoint SpawnPoint;
public DroneHoverPoint HoverPoint;
public DroneExitPoint ExitPoint;

public float Hovertime = 5;

public DroneAttackController Controller;

public AnimationCurve MoveSpeedCurve;
public AnimationCurve ExitDipCurve;

public float ExitDipAmplitude = 20;

public float InitialSpinSpeed = 180;
public float ShootingSpinSpeed = 360;
public float ExitSpinSpeed = 360;

public int NumShoots = 3;
public int FirePerSpin = 2;
public float SpinTime = 2;

public float MinThetaFire = 20;
public float MaxThetaFire = 40;

public Drone.eState GetState()
{
	return _state;
}

public Transform SecondaryAnimationObject;

public DroneLaser Laser;

eState _state;
Vector3 _hoverpoint = Vector3.zero;
float _startHoverTime;
float _moveTime;
float _moveF;
/// <summary>
/// Spin speed (degrees per second) that _spinspeed eases toward. The coroutine changes it to pause,
/// reverse or resume spinning.
/// </summary>
float _targetSpinSpeed;
float _spinspeed;
float _hoverTheta;

PlaySoundResult _sfx;

	// Use this for initialization
	void Start ()
	{
		Laser.ParentDrone = this;

	
		_targetSpinSpeed = InitialSpinSpeed;
		_spinspeed = _targetSpinSpeed;
		_state = eState.GOTO_HOVER;
		transform.position = SpawnPoint.transform.position;

		// Travel time in seconds. For example, a distance of 200 at MaxSpeed 100 gives 2, so
		// _moveF grows by deltaTime/2 each frame and reaches 1 after about two seconds.
		_moveTime = Vector3.Distance(SpawnPoint.transform.position, HoverPoint.transform.position)/MaxSpeed;
		// The hover point moves every frame, but its position and theta are captured once here, so
		// the drone flies to and fires from where the point was at Start.
		_hoverpoint = HoverPoint.transform.position;
		_hoverTheta = HoverPoint.GetTheta();

		_sfx = MasterAudio.PlaySound3DFollowTransform("droidloop", transform);

		_moveF = 0;
	}

	void OnDestroy()
	{
		_sfx.ActingVariation.Stop(false);
	}

	void gotoHoverPosition()
	{
		// we have to win our way towards the hover position
		float f = MoveSpeedCurve.Evaluate(_moveF);

		transform.position = Vector3.Lerp(SpawnPoint.transform.position, _hoverpoint, f);

		// MoveTowards returns exactly 1.0 once it arrives, so exact equality works. The check runs
		// before the advance, so the drone is drawn at the curve's end for one frame before
		// switching state.
		if (_moveF == 1)
		{
			_state = eState.HOVER;
			_startHoverTime = Time.time;
			_moveF = 0;

			StartCoroutine("Hoveranimation");
		}

		_moveF = Mathf.MoveTowards(_moveF, 1.0f, Time.deltaTime/_moveTime);
	}

	/// <summary>
	/// Shared by all drones, so successive drones begin shooting at least one second apart.
	/// </summary>
	static float TimeSinceDroneSpool = 0;

	IEnumerator Hoveranimation()
	{
		{
			float t = 0;

			while (t<1)
			{
				yield return null;
				t+=Time.deltaTime;
			}
		}

		while (Time.time - TimeSinceDroneSpool < 1.0f)
		{
			yield return null;
		}

		TimeSinceDroneSpool = Time.time;
		// Random.Range with ints excludes the upper bound, so dir is 0 or 1. It picks the first
		// spin direction and flips after each shot.
		int dir = Random.Range(0,2);

		for (int i=0; i < NumShoots; i++)
		{
			_targetSpinSpeed = 0;
			{
				float t = 0;
				
				while (t<1)
				{
					yield return null;
					t+=Time.deltaTime;
				}
			}	
			if (dir == 1)
			{
				_targetSpinSpeed = ShootingSpinSpeed;
			}
			else
			{
				_targetSpinSpeed = -ShootingSpinSpeed;
			}

			{
				// calculate shooting time
				float gap = SpinTime/(FirePerSpin+1);
				// Example: with SpinTime 2 and FirePerSpin 2, gap is about 0.67, so shots fire
				// once t passes about 0.67 and 1.33. The exact count depends on frame timing.
				float lastFire = 0;
				float t = 0;

				while (t < SpinTime)
				{
					if ((t - lastFire) > gap)
					{
						// Fire reads BaseTheta, so it is set before every shot.
						Laser.BaseTheta = _hoverTheta;
						Laser.Fire();
						lastFire = t;
					}
					yield return null;
					t+=Time.deltaTime;
				}
			}

			_targetSpinSpeed = 0;
			{
				float t = 0;
				
				while (t<1)
				{
					yield return null;
					t+=Time.deltaTime;
				}
			}	
			if (dir == 1)
			{
				dir = 0;
			}
			else
			{
				dir = 1;
			}
		}

		{
			float t = 0;
			
			while (t<1)
			{
				yield return null;
				t+=Time.deltaTime;
			}
		}


		_moveF = 0;
		_state = eState.GOTO_EXIT;
		// Exit travel time is measured from the captured hover position, which is also the exit
		// lerp's start.
		_moveTime = Vector3.Distance(_hoverpoint, ExitPoint.transform.position)/MaxSpeed;
	
		_targetSpinSpeed = ExitSpinSpeed;
	}

	void gotoExit()
	{
		float f = MoveSpeedCurve.Evaluate(_moveF);
		transform.position = Vector3.Lerp(_hoverpoint, ExitPoint.transform.position, f);

		// The dip is evaluated on the eased fraction f and subtracted from y, so the path sags
		// below the straight line by ExitDipAmplitude times the curve value.
		float dip = ExitDipAmplitude*ExitDipCurve.Evaluate(f);

		transform.position+=new Vector3(0,-dip,0);

		if (_moveF == 1)
		{
			// RemoveDrone destroys this object, and OnDestroy then stops the looping sound.
			Controller.RemoveDrone(this);
		}

		_moveF = Mathf.MoveTowards(_moveF, 1.0f, Time.deltaTime/_moveTime);
	}

	float getPerlinNoise(float freq, float amp, float rand)
	{
		// The noise is centred on zero by subtracting 0.5, giving roughly ±amp/2. The rand offsets
		// keep each axis on a different part of the noise.
		return (Mathf.PerlinNoise(Time.time*freq+rand, 0)-0.5f)*amp;
	}

float _spinVel = 0;
float _rot;
	void updateSecondaryAnimation()
	{
		float p = 20;
		float r = 2;
		float y = getPerlinNoise(0.7f, p, 124);
		float z = getPerlinNoise(1.0f, r, 12);
		float x = getPerlinNoise(1.0f, r, 555);

		float sx = getPerlinNoise(0.5f, 10, 55);
		float sz = getPerlinNoise(0.5f, 10, 552);

		SecondaryAnimationObject.localPosition = new Vector3 (z, y, x);
		SecondaryAnimationObject.localRotation = Quaternion.AngleAxis(sx, Vector3.forward);

		SecondaryAnimationObject.localRotation*= Quaternion.AngleAxis(sz, Vector3.left);

		// Eases toward the target over about 0.5 seconds, so spin changes ramp instead of
		// snapping.
		_spinspeed =  Mathf.SmoothDamp(_spinspeed, _targetSpinSpeed, ref _spinVel, 0.5f);

		_rot += _spinspeed*Time.deltaTime;
		SecondaryAnimationObject.localRotation*= Quaternion.AngleAxis(_rot, Vector3.up);
		
		// For example, a speed of 200 gives volume 0.5. Speeds of 400 or more give full volume,
		// and negative speeds clamp to 0.
		float spinVolume = Mathf.Clamp01(_spinspeed/400f);
		
		_sfx.ActingVariation.AdjustVolume(spinVolume);
	
	}

	// Update is called once per frame
	void Update ()
	{
		// HOVER has no case because the coroutine drives that phase.
		switch(_state)
		{
			case eState.GOTO_HOVER:
				gotoHoverPosition();
				break;
			case eState.GOTO_EXIT:
				gotoExit();
				break;
		}

		updateSecondaryAnimation();
	}
}
