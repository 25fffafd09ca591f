/*
 * Binds the options screen's volume sliders and DC toggle to GameConfig. OnEnable copies the
 * stored settings into the controls. Each slider handler writes its value back to GameConfig,
 * applies it to MasterAudio and saves it in PlayerPrefs.
 */
using UnityEngine;

public class MainMenuSound : MonoBehaviour {
	
	public UISlider MasterVolumeSlider;
	public UISlider MusicVolumeSlider;
	public UISlider SFXVolumeSlider;
    public UIToggle DCToggle;
    public UILabel DCInfo;

    void setDCMessage()
    {
        // DCInfo and DCToggle may be unassigned, and both methods return early in that case.
        if(!DCInfo)
        {
            return;
        }
        if(GameConfig.IsDCEnabled())
        {
            DCInfo.text = "Disable this option for a better frame rate";
        }
        else
        {
            DCInfo.text = "Enable this option for more accurate VR";
        }
    }

    public void ToggleDC()
    {
        if (!DCToggle)
        {
            return;
        }
        // The handler flips the toggle itself rather than reading a new state, then stores the
        // result and updates the message.
        DCToggle.value = !DCToggle.value;
        GameConfig.SetDCEnabled(DCToggle.value);
        setDCMessage();
    }

    void OnEnable()
    {
        if(DCToggle)
        {
            DCToggle.value = GameConfig.IsDCEnabled();
        }
		MasterVolumeSlider.value = GameConfig.MasterVolume;
        MusicVolumeSlider.value = GameConfig.MusicVolume;
		SFXVolumeSlider.value = GameConfig.SFXVolume;
        
        setDCMessage();
    }
	
	public void setMasterVolume()
	{
		GameConfig.MasterVolume = MasterVolumeSlider.value;
		MasterAudio.MasterVolumeLevel = GameConfig.MasterVolume;
		// Playlist volume is master times music, so 0.5 master and 0.8 music gives 0.4, which is
		// why both handlers recompute it.
		MasterAudio.PlaylistMasterVolume = GameConfig.MasterVolume*GameConfig.MusicVolume;
		PlayerPrefs.SetFloat("MasterVolume", GameConfig.MasterVolume);
	}
	
	public void setMusicVolume()
	{
		GameConfig.MusicVolume = MusicVolumeSlider.value;
		MasterAudio.PlaylistMasterVolume = GameConfig.MusicVolume*GameConfig.MasterVolume;
		PlayerPrefs.SetFloat("MusicVolume", GameConfig.MusicVolume);
    }
	
	public void setSFXVolume()
	{
		GameConfig.SFXVolume = SFXVolumeSlider.value;
		// SFX volume goes straight to every bus and is not multiplied by the master volume.
		MasterAudio.SetAllBusVolume(GameConfig.SFXVolume);
		PlayerPrefs.SetFloat("SFXVolume", GameConfig.SFXVolume);
	}
	
	void Start () {
	}
	
	void Update () {
	}
}
