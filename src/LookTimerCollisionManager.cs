using UnityEngine;
using System.Collections.Generic;

public class LookTimerCollisionManager : MonoBehaviour {

	public static LookTimerCollisionManager instance;

	// the gaze items of each menu, in MainMenuUIManager.eID order
	public List<GameObject> MenuItems = new List<GameObject>();

	void Awake()
	{
		instance = this;
	}

	public void SetMenu(MainMenuUIManager.eID menu)
	{
		ShowMenuItems(MenuItems, (int)menu);
	}

	// only the gaze items of the menu shown can be hit
	public static void ShowMenuItems(List<GameObject> menuItems, int menu)
	{
		for (int i = 0; i < menuItems.Count; i++)
		{
			if (menuItems[i]) menuItems[i].SetActive(i == menu);
		}
	}
}
