/*
 * Holds the single current pickup effect and spawns mines, magnets and shields ahead of the ship
 * by distance travelled. Collect makes the new pickup current and stamps the time. Magnet and
 * shield amounts fall from 1 to 0 over their activation periods, and Update clears them when they
 * run out. A collected mine calls mineHitsBoss after MineFlightTime. Reset sets the first spawn
 * distances for a run.
 */
using UnityEngine;

public class PickupManager : MonoBehaviour {

	public enum ePickupType
	{
		NONE, ORB, MINE, MAGNET, SHIELD
	}

	public static PickupManager instance;

	public float MineFlightTime = 1f;
	public float SpawnAheadDegrees = 90f;

	/// <summary>
	/// Only one effect exists at a time, so a shield taken during a magnet ends the magnet at once.
	/// </summary>
	private ePickupType _currentPickup = ePickupType.NONE;
	private float _pickupTime;
	private float _nextMineDistance;
	private float _nextMagnetDistance;
	private float _nextShieldDistance;

	void Awake()
	{
		instance = this;
	}

	public void Reset()
	{
		CancelInvoke("mineHitsBoss");
		_currentPickup = ePickupType.NONE;
		_nextMineDistance = Game.instance.MineSpawnPeriodMetres;
		_nextMagnetDistance = Game.instance.MagnetSpawnPeriodMetres;
		_nextShieldDistance = Game.instance.ShieldSpawnPeriodMetres;
	}

	public ePickupType GetCurrentPickup()
	{
		return _currentPickup;
	}

	private float getAmount(ePickupType type, float period)
	{
		if (_currentPickup != type)
		{
			return 0f;
		}
		// For example, with a period of 10 s and a pickup 4 s ago, 1 − 4/10 = 0.6; from 10 s on
		// the value clamps to 0.
		return Mathf.Clamp01(1f - (Time.time - _pickupTime) / period);
	}

	public float getMagnetAmount()
	{
		return getAmount(ePickupType.MAGNET, Game.instance.getMagnetActivationPeriod());
	}

	public float getShieldAmount()
	{
		return getAmount(ePickupType.SHIELD, Game.instance.getShieldActivationPeriod());
	}

	public bool isMagnetActive()
	{
		return getMagnetAmount() > 0f;
	}

	public bool isShieldActive()
	{
		return getShieldAmount() > 0f;
	}

	// the energy bar was full: the turbo starts and the bar fills again for the next one
	public void activateEnergy()
	{
		Game.instance.ResetEnergy();
	}

	// a collected pickup: a magnet or shield works at once, a mine is sent back at the boss
	public void Collect(ePickupType type)
	{
		// Any new pickup cancels a mine still in flight, so that mine never reaches the boss.
		CancelInvoke("mineHitsBoss");
		_currentPickup = type;
		_pickupTime = Time.time;
		if (type == ePickupType.MINE)
		{
			Invoke("mineHitsBoss", MineFlightTime);
		}
	}

	private void mineHitsBoss()
	{
		Game.instance.decStep(Game.instance.BossHitByMineGain);
		MasterAudio.PlaySound("blastDeep");
		_currentPickup = ePickupType.NONE;
	}

	private TrackSegmentRuntime getSegmentAhead()
	{
		float theta = ShipPhysics.instance.getThetaPreBoost() + SpawnAheadDegrees;
		int lane = Random.Range(0, 3);
		// This tries the three lanes from a random start with wraparound, so a start of 2 tries 2,
		// 0, 1. It returns null if none of them has a non-gap segment.
		for (int i = 0; i < 3; i++)
		{
			float f;
			TrackSegmentRuntime seg = TrackGenerator.instance.getTrackFeatureAtPosition(theta, (lane + i) % 3, out f);
			if (seg && seg.Type != TrackFeature.eType.GAP)
			{
				return seg;
			}
		}
		return null;
	}

	void Update()
	{
		if ((_currentPickup == ePickupType.MAGNET && !isMagnetActive()) || (_currentPickup == ePickupType.SHIELD && !isShieldActive()))
		{
			_currentPickup = ePickupType.NONE;
		}

		if (Game.instance.GameState != Game.eGameState.RUNNING)
		{
			return;
		}

		int distance = Game.instance.GetDistanceMetres();
		// Each threshold moves on by one period per frame, so a jump of several periods catches up
		// over several frames. A spawn with no segment found is skipped, not retried.
		if (distance >= _nextMineDistance)
		{
			_nextMineDistance += Game.instance.MineSpawnPeriodMetres;
			TrackSegmentRuntime seg = getSegmentAhead();
			if (seg) TrackFeature.ConfigSegmentMine(seg);
		}
		if (distance >= _nextMagnetDistance)
		{
			_nextMagnetDistance += Game.instance.MagnetSpawnPeriodMetres;
			TrackSegmentRuntime seg = getSegmentAhead();
			if (seg) TrackFeature.ConfigSegmentMagnet(seg);
		}
		if (distance >= _nextShieldDistance)
		{
			_nextShieldDistance += Game.instance.ShieldSpawnPeriodMetres;
			TrackSegmentRuntime seg = getSegmentAhead();
			if (seg) TrackFeature.ConfigSegmentShield(seg);
		}
	}
}
