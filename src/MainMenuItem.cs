/*
 * One menu screen. SetActive shows or hides its panel, and when the panel is shown it applies the
 * screen's clear colour and cross-hair depth. While the panel is visible, the back button plays
 * SoundID and returns to BackID.
 */
using UnityEngine;

public class MainMenuItem : MonoBehaviour {
	public UIPanel ParentPanel;
	public MainMenuUIManager.eID ID = MainMenuUIManager.eID.NONE;
	public MainMenuUIManager.eID BackID = MainMenuUIManager.eID.MAIN;
	public string SoundID = "bleep";
	public float CrossHairDepth = 1.9f;
	public Color BGClearColour = Color.white;
	
	public void Back()
	{
		MainMenuUIManager.instance.SetMenu(BackID);
	}
	
	public void SetActive(bool active)
	{
		ParentPanel.gameObject.SetActive(active);		
		if(active)
		{
			UIRenderingManager.instance.SetClearColour(BGClearColour);
			Pointer.instance.SetCrossHairDepth(CrossHairDepth);
		}
	}
	
	void Start () {
	}
	
	void Update () {
		if(ParentPanel.gameObject.activeSelf && GameInput.instance.GetBackButtonDown())
		{
			MasterAudio.PlaySound(SoundID);
			Back();
		}
	}
}
