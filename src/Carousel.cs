/*
 * Horizontal ship-selection carousel. It slides a parent transform so the chosen item sits at
 * local x zero and highlights that item. It also checks whether the ship is unlocked by comparing
 * the best recorded high score with the ship's unlock score. Unlocked choices are written to
 * GameConfig and PlayerPrefs, and locked ones show an unlock message. Update reads the stick and
 * the select button only while the carousel is focused. A select press waits until any slide ends,
 * then starts the game or flashes the lock message.
 */
using UnityEngine;
using System.Collections;

public class Carousel : MonoBehaviour {

	public Transform Parent;
	public AnimationCurve SwishCurve;
	public ShipModelSelector ShipSelector;
	public UILabel LockedInfo;

	public System.Collections.Generic.List<CarouselItem> Items = new System.Collections.Generic.List<CarouselItem>();

	private int _selectedItem;
	private bool _focused=false;
	public float SwishPeriod = 0.5f;
	private bool _inTransition=false;
	private int _targetItem;
	private bool _locked = false;
	public string SoundID = "bleep";
	private float _currentX;

	private bool _buttonPending = false;

	// Use this for initialization
	void Start () {	
	}

	/// <summary>
	/// On each enable the carousel snaps to the stored ship without animation and clears any
	/// pending press or lock state.
	/// </summary>
	void OnEnable(){		
		_locked = false;
		LockedInfo.text = string.Empty;
		_inTransition = false;
		// The ship enum value is used directly as an index into Items, and SetShip casts the index
		// back, so Items must be ordered to match the enum.
		_selectedItem = (int)GameConfig.SelectedShip;
		GotoSelected();
		_buttonPending = false;
	}

	public void OnSelect(bool select){
		_focused = select;
	}

	private void SetShip(int shipid){

		GameConfig.eShipModel en = (GameConfig.eShipModel)shipid;
		ShipSelector.DoSelection (en);

		int highest = GameConfig.instance.GetRecord (GameConfig.eRecord.HIGH_SCORE);

		GameConfig.ShipData s = GameConfig.instance.GetShipData( en );

		// A ship unlocks once the high score reaches ScoreUnlock: a best of 5000 against an unlock
		// score of 5000 unlocks it, while 4999 does not. A locked ship is never stored, so
		// GameConfig.SelectedShip keeps the last unlocked choice.
		if ( highest >= s.ScoreUnlock ) {
			GameConfig.SelectedShip = en;
			PlayerPrefs.SetInt("SelectedShip", (int)GameConfig.SelectedShip);
			PlayerPrefs.Save();
			LockedInfo.text = string.Empty;
			_locked = false;

		}else{
			LockedInfo.text = "SCORE " + s.ScoreUnlock.ToString()+ " TO UNLOCK";
			_locked = true;
		}
		// The message stays invisible until FlashLockMessage shows it.
		LockedInfo.alpha = 0f;
	}


	/// <summary>
	/// Started and stopped by name through transitionTo. The ship check and the highlight take
	/// effect at once, while _selectedItem changes only after the slide ends.
	/// </summary>
	IEnumerator TransitionToSelected(){
	

			SetShip(_targetItem);
			highlightSelected(_targetItem , false);
		
			_currentX = Parent.localPosition.x;
			// Negating the item's x puts that item at the centre: an item at local x 200 moves the
			// parent to -200.
			float targetx = -Items [_targetItem].transform.localPosition.x;
			_inTransition = true;


			float t=0f;
			while ( t < SwishPeriod) {
			
				float t2 = t / SwishPeriod;
				t2 = SwishCurve.Evaluate( t2 );
		
			
				// SwishCurve maps normalised time from 0 to 1 onto the blend. With SwishPeriod
				// 0.5, the frame at t = 0.25 uses curve(0.5).
				float x = Mathf.Lerp (_currentX , targetx , t2);	
			
				Parent.localPosition = new Vector3( x , 0f, 0f);
		
				yield return null ;
			
				t += Time.deltaTime;
			}
	
			_currentX = Parent.localPosition.x;

			_inTransition = false;
			_selectedItem = _targetItem;
	}

	private void highlightSelected(int selected, bool now){
		int count = 0;
		foreach (CarouselItem c in Items) {
			c.SetSelected( (count == selected) , now );
			count++;		
		}
	
	}


	public void GotoSelected(){
		CarouselItem c = Items[ _selectedItem ];

		_targetItem = _selectedItem;

		Parent.localPosition = new Vector3( -c.transform.localPosition.x , 0f, 0f);
		_currentX = Parent.localPosition.x;

		highlightSelected(_targetItem , true);

		SetShip(_targetItem);
	}

	private void transitionTo(int s){
		// Hides any lock message left from the previous ship, then restarts the slide so a slide
		// already running is abandoned. The target is read from _targetItem.
		StopCoroutine ("FlashLockMessage");
		LockedInfo.alpha = 0f;
		StopCoroutine ("TransitionToSelected");
		StartCoroutine ("TransitionToSelected");
	}

	public void Next(){
		moveBy(1);
	}

	public void Previous(){
		moveBy(-1);
	}

	private void moveBy(int step){
		if ( _inTransition ){
			return;
		}
		// Clamping holds the ends: at index 0 a step of -1 gives 0 again, which matches the
		// current index, so no slide starts.
		_targetItem = Mathf.Clamp(_selectedItem+step, 0 , (Items.Count-1));
		if ( _targetItem != _selectedItem ){
			transitionTo(_targetItem);
		}
	}

	IEnumerator FlashLockMessage(){
		LockedInfo.alpha = 0f;
		
	
		float t=0f;
		// Holds the message at full alpha for about two seconds, then hides it.
		while ( t < 2f) {
		LockedInfo.alpha = 1f;
			
			yield return null ;
			
			t += Time.deltaTime;
		}

		LockedInfo.alpha = 0f;
	}

	private void Loadgame(){

		StopCoroutine ("FlashLockMessage");
		LockedInfo.alpha = 0f;

		if (_locked) {
			StartCoroutine("FlashLockMessage");
		}else{
			MainMenu.instance.LoadGameOrTutorials();
		}
		_buttonPending = false;
	}
	// Update is called once per frame
	void Update () {

		if (_focused) {
			
			// The press is buffered in _buttonPending, so a press made during a slide is acted on
			// once the slide ends.
			if (GameInput.instance.GetSelectButtonDown ()) {
				MasterAudio.PlaySound (SoundID);
				_buttonPending = true;			
			}		
		}	

		if(!_inTransition && _focused){
		
			if ( _buttonPending ) {
				//Game load...
				Loadgame ();			
			}else if ( GameInput.instance.GetMenuHorizontal ()>0.3f) {
			
				// The 0.3 dead zone ignores small stick drift. Holding the stick chains slides,
				// because each new slide can start only after the previous one ends.
				_targetItem = _selectedItem+1;
				_targetItem = Mathf.Clamp(_targetItem, 0 , (Items.Count-1));
			
				if ( _targetItem != _selectedItem ){
				transitionTo(_targetItem);
				}
				
			}else if ( GameInput.instance.GetMenuHorizontal ()<-0.3f) {
			
				_targetItem = _selectedItem-1;
				_targetItem = Mathf.Clamp(_targetItem, 0 , (Items.Count-1));
			
				if ( _targetItem != _selectedItem ){
					transitionTo(_targetItem);
				}
				
			}			
		
		
		
		}
	
	

	
	
	
	}
}
