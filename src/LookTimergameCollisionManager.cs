using UnityEngine;
using System.Collections.Generic;

public class LookTimergameCollisionManager : MonoBehaviour {

	public static LookTimergameCollisionManager instance;

	// the gaze items of each menu, in InGameUIManager.eInGameUIMenu order
	public List<GameObject> MenuItems = new List<GameObject>();

	void Awake()
	{
		instance = this;
	}

	public void SetMenu(InGameUIManager.eInGameUIMenu menu)
	{
		LookTimerCollisionManager.ShowMenuItems(MenuItems, (int)menu);
	}
}
