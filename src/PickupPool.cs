/*
 * Creates PoolSize inactive copies of a prefab per pickup type, parented to the pool. It hands out
 * the first inactive copy; returning a copy only deactivates and reparents it, and the list keeps
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PickupPool : MonoBehaviour {

	public static PickupPool instance;
	public int PoolSize = 150;

	private Dictionary<PickupManager.ePickupType, List<GameObject>> _pickups = new Dictionary<PickupManager.ePickupType, List<GameObject>>();

	void Awake()
	{
		instance = this;
	}

	public void PoolPickup(PickupManager.ePickupType type, GameObject prefab)
	{
		List<GameObject> pickups = new List<GameObject>();
		for (int i = 0; i < PoolSize; i++)
		{
			GameObject go = (GameObject)Instantiate(prefab);
			ReturnPickup(go);
			pickups.Add(go);
		}
		// Pooling a type again replaces its list, and the old copies are no longer handed out.
		_pickups[type] = pickups;
	}

	// an inactive copy to hand out, or null when none is left
	public GameObject GetPickup(PickupManager.ePickupType type)
	{
		List<GameObject> pickups;
		if (_pickups.TryGetValue(type, out pickups))
		{
			foreach (GameObject go in pickups)
			{
				// GetPickup does not activate the copy, so calling it again before activation
				// returns the same one.
				if (!go.activeSelf)
				{
					return go;
				}
			}
		}
		return null;
	}

	public void ReturnPickup(GameObject go)
	{
		go.SetActive(false);
		go.transform.parent = transform;
	}
}
