/*
 * Runs the main menu scene. Start resets the ship and the boss, mutes in-game audio, plays the
 * menu playlist and recentres the headset. Public methods switch menu screens or begin leaving the
 * scene. Leaving fades the music and ramps FadeBlank's alpha from 0 to 1 over about a second, then
 * loads scene 2 or quits. Flags stop either exit from being started twice.
 */
using UnityEngine;
using System.Collections;

public class MainMenu : MonoBehaviour {


	public BossPhysics Boss;
	public static MainMenu instance;
	private bool _gameStarting=false;
	private bool _gamequiting=false;

	public float TrackSpeed = 35f;
	public float BossTheta = -20f;
	public float ShipTheta = 20f;
	public float BossLaserTimeOn = 6f;
	public float BossLaserTimeOff = 2f;
	public float BossRoamFreq = 0.2f;
	
	void Awake () {
		instance = this;
	}

	/// <summary>
	/// Returns true while any fade is visible, including the fade-in drain right after the scene
	/// starts.
	/// </summary>
	public bool IsTransitionInProgress(){
		return (FadeBlank.instance.GetAlpha() > 0f);
	}

	IEnumerator TransitionToGame(){
		MasterAudio.FadePlaylistToVolume (0f, 1f);
		float t = 0f;
		while (t < 1f) {
		
			// Calling SetAlpha every frame stops FadeBlank from draining the fade. Because its
			// level is static, the next scene opens black and fades in.
			FadeBlank.instance.SetAlpha(t);
			yield return null ;
		
			t += Time.deltaTime;
		}
		Application.LoadLevel (2);
	}


	
	IEnumerator TransitionToQuit(){
		MasterAudio.FadePlaylistToVolume (0f, 1f);
		float t = 0f;
		while (t < 1f) {
			
			FadeBlank.instance.SetAlpha(t);
			yield return null ;
			
			t += Time.deltaTime;
		}
		Application.Quit ();
	}

	public void Quit(){
		if (_gamequiting)
			return;
		_gamequiting = true;
		StartCoroutine ("TransitionToQuit");
	}

	public void Options(){
		MainMenuUIManager.instance.SetMenu (MainMenuUIManager.eID.OPTIONS);	
	}

	public void Records(){
		MainMenuUIManager.instance.SetMenu (MainMenuUIManager.eID.RECORDS);	
	}

	public void Tips(){
		MainMenuUIManager.instance.SetMenu (MainMenuUIManager.eID.TUTORIALSMAIN);	
	}

	public void SelectShip(){
		MainMenuUIManager.instance.SetMenu (MainMenuUIManager.eID.SHIPSELECT);	
	}

	public void LoadGameOrTutorials(){
		int val = 0;
			// On a first run the key is missing and reads as 0, so the tutorials are shown.
			// LoadGame stores 1, so later runs go straight to the game.
			val = PlayerPrefs.GetInt("NOTFIRSTRUN");
		
		if ( val > 0) {
			LoadGame();		
		}else{
			MainMenuUIManager.instance.SetMenu (MainMenuUIManager.eID.TUTORIALS);	
		}
	}



	public void LoadGame(){
		if (_gameStarting)
			return;

		//First run complete
		PlayerPrefs.SetInt ("NOTFIRSTRUN", 1);
		PlayerPrefs.Save ();

		_gameStarting = true;

		
		StartCoroutine ("TransitionToGame");

	}

	// Use this for initialization
	void Start () {

		MasterAudio.MuteBus ("INGAME");
		
		ShipPhysics.instance.Restart ();

		Boss.Restart ();
		
		
		MasterAudio.StartPlaylist ("MainMenu");
		MasterAudio.FadePlaylistToVolume (1f, 1f);
		
		QualitySettings.shadowDistance = 100;
		
		Cardboard.SDK.Recenter ();


		
	}
	
	// Update is called once per frame
	void Update () {
		


	}
}
