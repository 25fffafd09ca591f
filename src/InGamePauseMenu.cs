using UnityEngine;

public class InGamePauseMenu : MonoBehaviour
{

	// Use this for initialization
	void Start ()
    {
	}
	
    public void Continue()
    {
        Game.instance.Continue();
    }

    public void Restart()
    {
        Game.instance.RestartGame();
    }

    public void Exit()
    {
        Game.instance.LoadMainMenu();
    }

    /// <summary>
    /// Recentres head tracking, then resumes like Continue.
    /// </summary>
    public void Recalibrate()
    {
        Cardboard.SDK.Recenter();
        Game.instance.Continue();
    }
 
    // Update is called once per frame
    void Update ()
    {
	}
}
