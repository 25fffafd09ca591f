/*
 * Button handlers that forward each main-menu choice to the MainMenu singleton, with PlayGame
 * going to ship selection.
 */
using UnityEngine;

public class MainMenuMain : MonoBehaviour {

	public void PlayGame()
	{
		MainMenu.instance.SelectShip();
	}
	
	public void Options()
	{
		MainMenu.instance.Options();
	}
	
	public void Records()
	{
		MainMenu.instance.Records();
	}
	
	public void Quit()
	{
		MainMenu.instance.Quit();
	}
	
	public void Tips()
	{
		MainMenu.instance.Tips();
	}
}
