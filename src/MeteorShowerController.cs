/*
 * Runs timed meteor showers during a race. Reset schedules repeating showers by invoke, and each
 * shower stays on for a set length. While a shower is on and attacks are allowed, Update adds up
 * meteors due at a rate that rises with game time. Each whole meteor blows up the segment of a
 * random lane a fixed angle ahead of the ship.
 */
using UnityEngine;

public class MeteorShowerController : MonoBehaviour {

	public static MeteorShowerController instance;

	public Explosion ExplodePrefab;
	public float MeteorDistanceAheadOfShip = 40f;
	public float ExplosionLifeTime = 4f;

	private bool _showerOn;
	private float _meteorsDue;

	void Awake()
	{
		instance = this;
	}

	// the run's showers: the first after the initial delay, then one every period
	public void Reset()
	{
		Stop();
		InvokeRepeating("startShower", Game.instance.MeteorShowerInitialDelaySeconds, Game.instance.MeteorShowerPeriodSeconds);
	}

	public void Stop()
	{
		// This cancels the repeating startShower and any pending stopShower, so Reset never leaves
		// two schedules running.
		CancelInvoke();
		_showerOn = false;
		_meteorsDue = 0f;
	}

	private void startShower()
	{
		_showerOn = true;
		Invoke("stopShower", Game.instance.MeteorShowerLengthSeconds);
	}

	private void stopShower()
	{
		_showerOn = false;
	}

	// a meteor blows a segment ahead of the ship away, as a drone's laser does
	private void dropMeteor()
	{
		float f;
		float theta = ShipPhysics.instance.getThetaPreBoost() + MeteorDistanceAheadOfShip;
		TrackSegmentRuntime seg = TrackGenerator.instance.getTrackFeatureAtPosition(theta, Random.Range(0, 3), out f);
		if (seg == null || seg.Type == TrackFeature.eType.GAP)
		{
			return;
		}
		seg.Explode();
		MasterAudio.PlaySound3DAtTransformAndForget("blastDeep", seg.transform);
		// Explode has just made seg a gap, so getGapSeg returns seg itself.
		Explosion e = CloneTool.Clone(ExplodePrefab, seg.getGapSeg().transform);
		e.transform.position = seg.Debris.transform.position;
		Destroy(e.gameObject, ExplosionLifeTime);
	}

	void Update()
	{
		if (!_showerOn || Game.instance.GameState != Game.eGameState.RUNNING || !ShipPhysics.instance.AreAttacksAllowed())
		{
			return;
		}
		float minutes = Game.instance.GetGameTime() / 60f;
		// The rate grows linearly with minutes. For example, 0.5 plus 0.25 per minute at 2 minutes
		// is 1 meteor a second, added in fractions each frame, and the while loop drops one per
		// whole unit.
		_meteorsDue += (Game.instance.MeteorShowerInitialFrequency + Game.instance.MeteorShowerFrequencyIncreasePerMinute * minutes) * Time.deltaTime;
		while (_meteorsDue >= 1f)
		{
			_meteorsDue -= 1f;
			dropMeteor();
		}
	}
}
