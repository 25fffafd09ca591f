/*
 * Singleton that switches menu screens by activating only the child MainMenuItem whose ID matches.
 * Because _firstSet is static, the first Awake opens INTRO and later Awakes open MAIN directly.
 */
using UnityEngine;

public class MainMenuUIManager : MonoBehaviour {

	public enum eID
	{
		INTRO,
		MAIN,
		OPTIONS,
		RECORDS,
		SHIPSELECT,
		NONE,
		TUTORIALS,
		TUTORIALSMAIN,
	}
	
	public static MainMenuUIManager instance;
	
	private MainMenuItem[] _menus;
	private eID _menuid = eID.NONE;
	
	private static bool _firstSet = true;
	
	void Awake()
	{
		instance = this;	
		// Passing true includes inactive children, so hidden menus are found too.
		_menus = GetComponentsInChildren<MainMenuItem>(true);		
		if(_firstSet)
		{
			SetMenu(eID.INTRO);
		}
        else
		{
			SetMenu(eID.MAIN);
		}
		_firstSet = false;
	}
	
	public eID GetMenu()
	{
		return _menuid;
	}
	
	public void SetMenu(eID id)
	{
		_menuid = id;
		foreach(var item in _menus)
		{
			item.SetActive(item.ID == id);
		}
		// The look-timer manager is told of the change only when it exists.
		if(LookTimerCollisionManager.instance)
		{
			LookTimerCollisionManager.instance.SetMenu(id);
		}
	}
	
	void Start () {
	}
}
