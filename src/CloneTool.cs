/*
 * Instantiates a copy of a prefab component and places it under a parent.
 */
using UnityEngine;

public class CloneTool {

	public static T Clone<T>(T prefab, Transform parent) where T : Component
	{
		T copy = (T)Object.Instantiate(prefab);
		copy.transform.parent = parent;
		return copy;
	}
}
