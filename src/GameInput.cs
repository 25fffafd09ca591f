/*
 * Turns gameplay and menu actions into Unity Input queries using button and axis names set in the
 * inspector, reached through the static instance. Every getter first asks
 * GameConfig.instance.IsGamePadUsed() and returns false or 0 when it reports false; gameplay
 * getters also return neutral values while a MainMenu.instance exists, but menu getters do not.
 * Pause, back and select also accept keyboard keys.
 */
using UnityEngine;

public class GameInput : MonoBehaviour
{
    public static GameInput instance = null;

    /// <summary>
    /// The defaults share buttons: Select and ChangeLanes are both Button A, Back and
    /// ActivatePickup both Button B; the MainMenu check keeps the gameplay pair silent while the
    /// main menu exists.
    /// </summary>
    public string SelectButton = "Button A";
    public string BackButton = "Button B";
    public string ChangeLanesButton = "Button A";
    public string ActivatePickupButton = "Button B";
    public string SteerAxis = "Vertical";
    public string ThrustAxis = "Horizontal";
    public string PauseButton = "Start";
    public string MenuHorizontal = "Horizontal";
    public string MenuVertical = "Vertical";
    
    public bool GetChangeLanesButtonDown()
    {
        if (!GameConfig.instance.IsGamePadUsed())
            return false;

        if (MainMenu.instance)
            return false;

        return Input.GetButtonDown(ChangeLanesButton);
    }

    public bool GetChangeLanesButtonUp()
    {
        if (!GameConfig.instance.IsGamePadUsed())
            return false;

        if (MainMenu.instance)
            return false;
        
        return Input.GetButtonUp(ChangeLanesButton);
    }

    public bool GetChangeLanesButton()
    {
        if (!GameConfig.instance.IsGamePadUsed())
            return false;

        if (MainMenu.instance)
            return false;

        // Only the held check also accepts Space; the Down and Up checks read the button alone.
        return Input.GetButton(ChangeLanesButton) || Input.GetKey(KeyCode.Space);
    }

    public bool GetActivatePickupButtonDown()
    {
        if (!GameConfig.instance.IsGamePadUsed())
            return false;

        if (MainMenu.instance)
            return false;
        
        return Input.GetButtonDown(ActivatePickupButton);
    }

    public bool GetPauseButtonDown()
    {
        if (!GameConfig.instance.IsGamePadUsed())
            return false;

        // Escape counts as both pause and back, so one press makes GetPauseButtonDown and
        // GetBackButtonDown both true in the same frame.
        return Input.GetButtonDown(PauseButton) || Input.GetKeyDown(KeyCode.Escape);
    }

    public bool GetBackButtonDown()
    {
        if (!GameConfig.instance.IsGamePadUsed())
            return false;
        return Input.GetButtonDown(BackButton) || Input.GetKeyDown(KeyCode.Escape);
    }

    public bool GetSelectButtonDown()
    {
        if (!GameConfig.instance.IsGamePadUsed())
            return false;

        return Input.GetButtonDown(SelectButton) || Input.GetKeyDown(KeyCode.Return);
    }

    public float GetMenuVertical()
    {
        if (!GameConfig.instance.IsGamePadUsed())
            return 0.0f;

        return Input.GetAxis(MenuVertical);
    }

    public float GetMenuHorizontal()
    {
        if (!GameConfig.instance.IsGamePadUsed())
            return 0.0f;

        return Input.GetAxis(MenuHorizontal);
    }

    public float GetSteerAxis()
    {
        if (!GameConfig.instance.IsGamePadUsed())
            return 0.0f;

        if (MainMenu.instance)
            return 0.0f;

        return Input.GetAxis(SteerAxis);
    }

    public float GetThrustAxis()
    {
        if (!GameConfig.instance.IsGamePadUsed())
            return 0.0f;

        if (MainMenu.instance)
            return 0.0f;

        return Input.GetAxis(ThrustAxis);
    }

    private void Awake()
    {
        instance = this;
    }

	// Use this for initialization
	void Start ()
    {
	
	}

}
