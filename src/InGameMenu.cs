/*
 * One in-game menu panel known to InGameUIManager by ID; activating it shows Parent and moves the
 * pointer's crosshair to this menu's depth, while deactivating only hides it.
 */
using UnityEngine;

public class InGameMenu : MonoBehaviour
{
    public UIPanel Parent;
    public InGameUIContext.eID Context;
    public InGameUIManager.eInGameUIMenu ID = InGameUIManager.eInGameUIMenu.NONE;

    public float CrossHairDepth = 8.64f;

    public void SetActive(bool active)
    {
        Parent.gameObject.SetActive(active);

        if (active)
            Pointer.instance.SetCrossHairDepth(CrossHairDepth);
    }

	// Use this for initialization
	void Start ()
    {
	
	}

    // Update is called once per frame
    void Update()
    {
	}
}
