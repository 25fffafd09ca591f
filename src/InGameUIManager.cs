/*
 * Switches among the in-game menus found under it, showing only the one whose ID matches, its UI
 * context, and passing the choice to the look collision manager. Awake gathers menus, inactive
 * ones included, and hides them; Start then opens the countdown.
 */
using UnityEngine;

public class InGameUIManager : MonoBehaviour
{
    private InGameMenu[] _menus;

    public static InGameUIManager instance = null;

    public enum eInGameUIMenu
    {
        COUNTDOWN,
        HUD,
        GAMEOVER,
        PAUSE,
        NONE
    }

    private eInGameUIMenu _currentMenu = eInGameUIMenu.NONE;

    public void SetMenu(eInGameUIMenu menuid)
    {
        foreach (InGameMenu m in _menus)
        {
            // A menu left at the default ID NONE matches SetMenu(NONE) and stays shown.
            m.SetActive(m.ID == menuid);

            if (m.ID == menuid)
                InGameUIContext.ShowContext(m.Context);
        }

        LookTimergameCollisionManager.instance.SetMenu(menuid);

        _currentMenu = menuid;
    }

    public eInGameUIMenu Getmenu()
    {
        return _currentMenu;
    }

    private void Awake()
    {
        instance = this;
        _menus = GetComponentsInChildren<InGameMenu>(true);

        SetMenu(eInGameUIMenu.NONE);
    }

	// Use this for initialization
	void Start ()
    {
        SetMenu(eInGameUIMenu.COUNTDOWN);
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
