/*
 * A pickup that spins by the track's mine rotation and is collected into its segment's Mines as
 * MINE.
 */
using UnityEngine;

public class Mine : Pickup {

	protected override Quaternion getSpinQuat()
	{
		return TrackGenerator.instance.GetMineSpinQuat();
	}

	protected override void collect()
	{
		collectInto(ParentSeg.Mines, PickupManager.ePickupType.MINE);
	}
}
