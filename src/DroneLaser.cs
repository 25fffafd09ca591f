/*
 * A drone's laser. Fire picks a target angle ahead of BaseTheta using the parent's
 * MinThetaFire/MaxThetaFire and a lane angle from the hover point's lane, keeps the beam on for
 * 0.5 seconds, and sets the target flag after 0.2 seconds. The flag is cleared only by TargetOff.
 * While the parent hovers, Update places the laser target on the track surface at that angle and
 * starts or stops the beam.
 */
using UnityEngine;

public class DroneLaser : MonoBehaviour
{
public WSP_HighRezLaser Laser;
public ShipPhysics Ship;
public Explosion ExplodePrefab;
public Drone ParentDrone;

public float BaseTheta;
public float AltOffset = 2;
	
bool _isOn;
bool _isTargetOn;

float _targetTheta;
float _targetBeta;
int _laneid;

float getAlt()
{
	return TrackGenerator.instance.CylinderRadius-AltOffset;
}

void TargetOn()
{
	_isTargetOn = true;
}

public void TargetOff()
{
	_isTargetOn = false;
}

	public void Fire()
	{
		// get the direction the ship is going
		float theta = ShipPhysics.instance.getThetaPreBoost();

		// Example: BaseTheta 100 with Min 20 and Max 40 gives an angle between 120 and 140
		// degrees.
		_targetTheta = Random.Range(BaseTheta+ParentDrone.MinThetaFire, BaseTheta+ParentDrone.MaxThetaFire);
		_laneid = ParentDrone.HoverPoint.LaneID;

		_targetBeta = TrackGenerator.instance.StartTrackBeta - _laneid * TrackGenerator.instance.LaneSpacing;

		_isOn = true;

		MasterAudio.PlaySound3DAtTransformAndForget("laser1", transform);

		Invoke("TurnOff", 0.5f);
		Invoke("TargetOn", 0.2f);
	}

	void TurnOff()
	{
		_isOn = false;
	}

	public bool isTargetOn()
	{
		return _isTargetOn;
	}

	public bool isOn()
	{
		return _isOn;
	}

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (ParentDrone.GetState() == Drone.eState.HOVER)
		{
			bool on= isOn();


			float dummy = 0;

			float alt = ShipPhysics.detectTrackAlt(_targetTheta, _laneid, 0, out dummy);

			// Negative track heights are treated as zero, so the target never sits beyond the
			// radius getAlt returns.
			if (alt < 0) alt = 0;

			Vector3 p = new Vector3(0,0, getAlt()-alt);
			
			p = Quaternion.AngleAxis(_targetBeta, Vector3.left)* p;
			p = Quaternion.AngleAxis(_targetTheta+180, Vector3.up)* p;

			// FireLaser is called only on the first frame the beam is on and not already firing.
			if (!Laser.LaserFiring && on)
			{
				Laser.FireLaser();
			}else
			if (!on)
			{
				Laser.StopLaserFire();
			}

			Laser.CurrentTarget.position = p;
		}
	}


}
