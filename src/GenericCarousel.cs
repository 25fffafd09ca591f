/*
 * Generic version of the ship carousel, with the same sliding and highlighting. It always opens on
 * item 0, times its animation with RealTime.deltaTime instead of Time.deltaTime, and passes a
 * select press to the chosen item's Select instead of checking a lock. ForceFocus keeps it
 * accepting input whatever OnSelect reports.
 */
using UnityEngine;
using System.Collections;

public class GenericCarousel : MonoBehaviour {
	
	public Transform Parent;
	public AnimationCurve SwishCurve;
	
	public System.Collections.Generic.List<GenericCarouselItem> Items = new System.Collections.Generic.List<GenericCarouselItem>();
	
	private int _selectedItem;
	private bool _focused=false;
	public float SwishPeriod = 0.5f;
	private bool _inTransition=false;
	private int _targetItem;
	private bool _locked = false;
	public string SoundID = "bleep";
	private float _currentX;
	private bool _buttonPending = false;
	public bool ForceFocus = false;
	
	// Use this for initialization
	void Start () {	
	}
	
	void OnEnable(){		
		_locked = false;
		_inTransition = false;
		
		// Every enable resets the carousel to the first item.
		_selectedItem = 0;
	
	
		GotoSelected();
		_buttonPending = false;

		// With ForceFocus set, focus is turned on here and OnSelect can no longer turn it off.
		if ( ForceFocus)
			_focused = true;
	}
	
	public void OnSelect(bool select){
		if ( ForceFocus == false)
			_focused = select;
	}
	
	private void PreSelection(int selectid){
	}
	
	
	IEnumerator TransitionToSelected(){
		

		
		PreSelection( _targetItem );
		highlightSelected(_targetItem , false);
		
		_currentX = Parent.localPosition.x;
		// Negating the item's x slides that item to the centre at local x zero.
		float targetx = -Items [_targetItem].transform.localPosition.x;
		_inTransition = true;
		
	

		float t=0f;
		while ( t < SwishPeriod) {
			
			float t2 = t / SwishPeriod;
			t2 = SwishCurve.Evaluate( t2 );
			
			
			float x = Mathf.Lerp (_currentX , targetx , t2);	
			
			Parent.localPosition = new Vector3( x , 0f, 0f);
			
			yield return null ;
			
			// RealTime is used here, and in the items' colour blend too.
			t += RealTime.deltaTime;
		}
		
		_currentX = Parent.localPosition.x;
		
		_inTransition = false;
		_selectedItem = _targetItem;
	}
	
	private void highlightSelected(int selected, bool now){
		int count = 0;
		foreach (GenericCarouselItem c in Items) {
			c.SetSelected( (count == selected) , now );
			count++;		
		}
		
	}
	
	
	public void GotoSelected(){
		GenericCarouselItem c = Items[ _selectedItem ];
		
		_targetItem = _selectedItem;
		
		Parent.localPosition = new Vector3( -c.transform.localPosition.x , 0f, 0f);
		_currentX = Parent.localPosition.x;
		
		highlightSelected(_targetItem , true);
		
		PreSelection(_targetItem);
	}
	
	private void transitionTo(int s){
		StopCoroutine ("TransitionToSelected");
		StartCoroutine ("TransitionToSelected");
	}
	
	private void SelectAnItem(){
		
		// The pending press is cleared only after the item has handled it.
		Items[ _selectedItem ].Select();
		_buttonPending = false;
	}
	// Update is called once per frame
	void Update () {
		
		if (_focused) {
			
			if (GameInput.instance.GetSelectButtonDown ()) {
				MasterAudio.PlaySound (SoundID);
				_buttonPending = true;			
			}		
		}	
		
		if(!_inTransition && _focused){
			
			// A buffered press is acted on only when no slide is running.
			if ( _buttonPending ) {
				SelectAnItem();			
			}else if ( GameInput.instance.GetMenuHorizontal ()>0.3f) {
				
				// The 0.3 dead zone and the clamp work as in Carousel: at the last item a push to
				// the right changes nothing.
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
