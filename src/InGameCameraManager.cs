/*
 * Puts the last-awoken camera manager in a static field, and does nothing else.
 */
using UnityEngine;

public class InGameCameraManager : MonoBehaviour {

	public static InGameCameraManager instance;

	void Awake()
	{
		instance = this;
	}
}
