/*
 * Burst shows the debris flying for LifeTime seconds, then Hide resets each bit and deactivates
 * the group. A new Burst restarts the timer.
 */
using UnityEngine;

public class SegmentDebrisParent : MonoBehaviour {

	public float LifeTime = 1.5f;

	public void Burst()
	{
		gameObject.SetActive(true);
		foreach (SegmentDebrisBit bit in GetComponentsInChildren<SegmentDebrisBit>(true))
		{
			bit.Burst();
		}
		CancelInvoke("Hide");
		Invoke("Hide", LifeTime);
	}

	public void Hide()
	{
		CancelInvoke("Hide");
		if (!gameObject.activeSelf)
		{
			return;
		}
		foreach (SegmentDebrisBit bit in GetComponentsInChildren<SegmentDebrisBit>(true))
		{
			bit.Reset();
		}
		gameObject.SetActive(false);
	}
}
