using UnityEngine;

public class DroneHoverPoint : DroidPoint
{
public int LaneID;
public float AltOffset = 50;

float _theta;

	// Use this for initialization
	void Start ()
	{
		renderer.enabled = false;
	}

	/// <summary>
	/// Sits AltOffset inside the track cylinder radius.
	/// </summary>
	float getAlt()
	{
		return TrackGenerator.instance.CylinderRadius-AltOffset;
	}

	public float GetTheta()
	{
		return _theta;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// set theta
		_theta = ShipPhysics.instance.getThetaPreBoost()+Game.instance.DroneAttackDistanceAheadOfShip;

		// get the beta from the lane
		float beta =TrackGenerator.instance.StartTrackBeta - LaneID*TrackGenerator.instance.LaneSpacing;

		// set world position
		Vector3 p = new Vector3(0,0, getAlt());

		// Tilt by the lane's beta, then swing round the cylinder to theta+180. This follows the
		// ship a fixed distance ahead.
		p = Quaternion.AngleAxis(beta, Vector3.left)* p;
		p = Quaternion.AngleAxis(_theta+180, Vector3.up)* p;

		transform.position = p;

	}
}
