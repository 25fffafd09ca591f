/*
 * Fades a full-view cube in while the main menu is on its intro screen and out on any other
 * screen. It writes the fade level into the material's "_Alpha" property and hides the renderer
 * once the level reaches zero.
 */
using UnityEngine;

public class BlankoutCubeIntro : MonoBehaviour {

	public static BlankoutCubeIntro instance;


	private float _alpha = 1f;

	void Awake(){
		instance = this;
	}

	// Use this for initialization
	void Start () {
		renderer.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {

	if ( MainMenuUIManager.instance ) {
		if ( MainMenuUIManager.instance.GetMenu() == MainMenuUIManager.eID.INTRO) {
			// The level moves one unit per second, so a full fade between 1 and 0 takes about one
			// second.
			_alpha = Mathf.MoveTowards ( _alpha, 1f, Time.deltaTime);		
		}else{
			_alpha = Mathf.MoveTowards ( _alpha, 0f, Time.deltaTime);				
		}
	
		if ( _alpha > 0f) {
			renderer.material.SetFloat("_Alpha", _alpha);
			renderer.enabled = true;		
		}else{
			renderer.enabled = false;
		}

	}
	
		

	}
}
