/*
 * A laser's hit target. Its collider is enabled only while the laser's target flag is set.
 * DestroySegment plays a blast and can spawn an explosion, parented to the segment or its gap
 * segment, that is destroyed after 4 seconds.
 */
using UnityEngine;

public class DroneTarget : MonoBehaviour
{
public DroneLaser Laser;
public bool EnableExplosion;

void Start()
{
}

	public void DestroySegment(TrackSegmentRuntime seg)
	{
		MasterAudio.PlaySound3DAtVector3AndForget("blastDeep", transform.position);

		if (EnableExplosion)
		{
			Transform t = seg.transform;
			if (seg.getGapSeg()!=null)
			{
				t = seg.getGapSeg().transform;
			}
			Explosion e = CloneTool.Clone(Laser.ExplodePrefab, t);
			e.transform.position = transform.position;
			e.transform.localRotation = Quaternion.AngleAxis(45, Vector3.left);
			
			Destroy(e.gameObject, 4);
		}
	}

	public void TargetOff()
	{
		Laser.TargetOff();
	}

	public bool IsOn()
	{
		return Laser.isTargetOn();
	}

	void Update()
	{
		collider.enabled = IsOn();
	}
}
