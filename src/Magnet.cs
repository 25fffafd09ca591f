/*
 * Magnet pickup: it uses the shared magnet spin, and collecting it activates the magnet.
 */
using UnityEngine;

public class Magnet : Pickup {

	protected override Quaternion getSpinQuat()
	{
		return TrackGenerator.instance.GetMagnetSpinQuat();
	}

	protected override void collect()
	{
		collectInto(ParentSeg.Magnets, PickupManager.ePickupType.MAGNET);
	}
}
