/*
 * Keeps a template and a free list for each lane, 0 to 2. GetSegment reuses the most recently
 * freed segment of that lane, or instantiates the lane's template, and activates it.
 * DestroySegmentPool clears the segment, deactivates it, reparents it to the pool and pushes it
 * back onto its lane's list.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackSegmentPool : MonoBehaviour {

	public static TrackSegmentPool instance;

	private GameObject[] _templates = new GameObject[3];
	private List<GameObject>[] _free = { new List<GameObject>(), new List<GameObject>(), new List<GameObject>() };

	void Awake()
	{
		instance = this;
	}

	public void PoolSegment(int laneid, GameObject template)
	{
		_templates[laneid] = template;
	}

	public GameObject GetSegment(int laneid)
	{
		GameObject obj;
		List<GameObject> free = _free[laneid];
		if (free.Count > 0)
		{
			obj = free[free.Count - 1];
			free.RemoveAt(free.Count - 1);
		}
		else
		{
			obj = (GameObject)Instantiate(_templates[laneid]);
		}
		obj.SetActive(true);
		return obj;
	}

	public void DestroySegmentPool(int laneid, GameObject obj)
	{
		obj.GetComponent<TrackSegmentRuntime>().Clear();
		obj.SetActive(false);
		obj.transform.parent = transform;
		_free[laneid].Add(obj);
	}
}
