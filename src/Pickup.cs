/*
 * Each frame a pickup sets its model to the subclass spin, and while the race runs it tests
 * whether the ship is over it. If so, the subclass collect decides the outcome. collectInto is the
 * shared path for pickups that are destroyed when taken.
 */
using UnityEngine;
using System.Collections.Generic;

// what Orb, Mine, Shield and Magnet share: they ride on a segment, spin, and are collected
// when the ship passes them in their lane and side
public class Pickup : MonoBehaviour {

	public Transform Model;
	public TrackSegmentRuntime ParentSeg;

	protected virtual Quaternion getSpinQuat()
	{
		return Quaternion.identity;
	}

	protected virtual void collect()
	{
	}

	protected bool isRaceRunning()
	{
		return Game.instance && Game.instance.GameState == Game.eGameState.RUNNING;
	}

	protected bool isShipPassing()
	{
		ShipPhysics ship = ShipPhysics.instance;
		if (ParentSeg == null || ship.IsFalling() || ship.IsDead || ParentSeg.LaneID != ship.getLane())
		{
			return false;
		}
		// The segment counts only while it is within half a segment's angle of the ship.
		if (Mathf.Abs(ParentSeg.ThetaToShip) > TrackGenerator.instance.SegmentSizeDegrees * 0.5f)
		{
			return false;
		}
		// beta is the pickup's angle in its local y-z plane. The pickup is hit within 40% of
		// LaneEndAngle of the ship's angle, for example a 12° window for LaneEndAngle 30.
		float beta = Mathf.Atan2(transform.localPosition.y, transform.localPosition.z) * Mathf.Rad2Deg;
		return Mathf.Abs(Mathf.DeltaAngle(beta, ship.getVerticalAngle())) < TrackGenerator.instance.LaneEndAngle * 0.4f;
	}

	protected void collectInto(List<GameObject> segmentList, PickupManager.ePickupType type)
	{
		MasterAudio.PlaySound("pickup");
		PickupManager.instance.Collect(type);
		segmentList.Remove(gameObject);
		Destroy(gameObject);
	}

	void Start()
	{
		if (ParentSeg == null)
		{
			// A pickup placed without a segment takes its parent's TrackSegmentRuntime.
			ParentSeg = transform.parent.GetComponent<TrackSegmentRuntime>();
		}
	}

	protected virtual void Update()
	{
		Model.localRotation = getSpinQuat();
		if (isRaceRunning() && isShipPassing())
		{
			collect();
		}
	}
}
