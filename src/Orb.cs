/*
 * Pooled orb pickup. Collecting it scores, plays a sound and returns it to PickupPool. While the
 * magnet is active, an orb within range glides to the ship and is collected once it is close.
 */
using UnityEngine;

public class Orb : Pickup {

	public float HooverSpeed = 20f;
	public float CollectDistance = 20f;

	private bool _hoovering;

	void OnEnable()
	{
		_hoovering = false;
	}

	protected override Quaternion getSpinQuat()
	{
		return TrackGenerator.instance.GetOrbSpinQuat();
	}

	protected override void collect()
	{
		Game.instance.IncScoreForOrb();
		MasterAudio.PlaySound("orb");
		ParentSeg.Orbs.Remove(gameObject);
		PickupPool.instance.ReturnPickup(gameObject);
	}

	protected override void Update()
	{
		base.Update();
		// base.Update may already have collected the orb and returned it to the pool inactive, and
		// this check stops a second collect.
		if (!gameObject.activeSelf || !isRaceRunning())
		{
			return;
		}

		// the magnet pulls the orbs near the ship to it
		Vector3 shipPos = ShipPhysics.instance.Ship.position;
		if (PickupManager.instance.isMagnetActive() && !ShipPhysics.instance.IsFalling() && Vector3.Distance(transform.position, shipPos) < Game.instance.OrbHooverRadius)
		{
			_hoovering = true;
		}
		if (_hoovering)
		{
			// Each frame the orb covers the fraction deltaTime times HooverSpeed of the remaining
			// gap, for example 20 × 0.016 ≈ 0.33; Lerp clamps fractions above 1.
			transform.position = Vector3.Lerp(transform.position, shipPos, Time.deltaTime * HooverSpeed);
			if (Vector3.Distance(transform.position, shipPos) < CollectDistance)
			{
				collect();
			}
		}
	}
}
