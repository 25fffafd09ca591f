/*
 * Shield pickup: it uses the shared shield spin, and collecting it activates the shield.
 */
using UnityEngine;

public class Shield : Pickup {

	protected override Quaternion getSpinQuat()
	{
		return TrackGenerator.instance.GetShieldSpinQuat();
	}

	protected override void collect()
	{
		collectInto(ParentSeg.Shields, PickupManager.ePickupType.SHIELD);
	}
}
