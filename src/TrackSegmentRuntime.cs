using UnityEngine;
using System.Collections.Generic;

public class TrackSegmentRuntime : MonoBehaviour {

	public TrackFeature.eType Type = TrackFeature.eType.NONE;
	public TrackFeature.eGapType GapType;
	public TrackFeature.eSide Side = TrackFeature.eSide.NONE;
	public TrackFeature.eSlowZoneType SlowZoneType;
	public TrackFeature.eJumpProfile JumpProfile;
	public int LaneID;
	public int SegID;
	public int TemplateStartID;
	public TrackSectionTemplate Template;
	public TrackSegmentRuntime LastSeg;
	public TrackSegmentRuntime NextSeg;
	public bool HasOrb;
	public List<GameObject> Orbs = new List<GameObject>();
	public List<GameObject> Mines = new List<GameObject>();
	public List<GameObject> Shields = new List<GameObject>();
	public List<GameObject> Magnets = new List<GameObject>();
	public List<GameObject> Jumps = new List<GameObject>();
	public SegmentDebrisParent Debris;
	public float ThetaToShip;

	// the ramp of the jump profile: flat before its base, rising to its height at the end of the segment
	public float getJumpHeight(float f, out float pitch)
	{
		float height;
		float jumpbase;
		TrackGenerator.instance.getJumpProfileParams(JumpProfile, out height, out jumpbase);
		if (f < jumpbase)
		{
			pitch = 0f;
			return 0f;
		}
		float rampLength = (1f - jumpbase) * TrackGenerator.instance.CylinderRadius * TrackGenerator.instance.SegmentSizeDegrees * Mathf.Deg2Rad;
		pitch = Mathf.Atan2(height, rampLength) * Mathf.Rad2Deg;
		return height * (f - jumpbase) / (1f - jumpbase);
	}

	public TrackSegmentRuntime getGapSeg()
	{
		if (Type == TrackFeature.eType.GAP)
		{
			return this;
		}
		return null;
	}

	// blown away by a drone's laser or a meteor: nobody can cross it any more
	public void Explode()
	{
		Type = TrackFeature.eType.GAP;
		GapType = TrackFeature.eGapType.DEFINITLY_NOT_THERE;
		renderer.enabled = false;
		Debris.Burst();
	}

	void OnTriggerEnter(Collider other)
	{
		DroneTarget target = other.GetComponent<DroneTarget>();
		if (target && target.IsOn() && Type != TrackFeature.eType.GAP)
		{
			Explode();
			target.DestroySegment(this);
			target.TargetOff();
		}
	}

	// undo all that a template and the pickups put on this segment, before it goes back to the pool
	public void Clear()
	{
		foreach (GameObject orb in Orbs)
		{
			PickupPool.instance.ReturnPickup(orb);
		}
		foreach (GameObject obj in Mines) Destroy(obj);
		foreach (GameObject obj in Shields) Destroy(obj);
		foreach (GameObject obj in Magnets) Destroy(obj);
		foreach (GameObject obj in Jumps) Destroy(obj);
		Orbs.Clear();
		Mines.Clear();
		Shields.Clear();
		Magnets.Clear();
		Jumps.Clear();

		Type = TrackFeature.eType.NONE;
		GapType = TrackFeature.eGapType.CAN_GO_ON_WITH_INVINCIBILITY;
		Side = TrackFeature.eSide.NONE;
		HasOrb = false;
		Template = null;
		LastSeg = null;
		NextSeg = null;
		renderer.enabled = true;
		renderer.sharedMaterial = TrackGenerator.instance.DefaultLaneMaterial;
		Debris.Hide();
	}
}
