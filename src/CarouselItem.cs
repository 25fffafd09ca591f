/*
 * Colours a carousel label between ColorOff and ColorOn. SetSelected either snaps the colour at
 * once or leaves Update to blend it toward the new state over TransitionTime seconds.
 */
using UnityEngine;

public class CarouselItem : MonoBehaviour {

	private bool Selected=false;
	public Color ColorOn = Color.white;
	public Color ColorOff = Color.gray;
	private UILabel _label;
	public GameConfig.eShipModel ShipID;
	private float _selectedF;
	public float TransitionTime = 0.2f;


	void Awake(){
		_label = GetComponent<UILabel> ();	
	}

	public void SetSelected(bool selected, bool now)
	{
		// The label is fetched again so this call still works if it arrives before Awake has run.
		_label = GetComponent<UILabel> ();
		Selected = selected;
		
		if ( now == true) {
			if ( Selected == true) {
				_selectedF = 1f;
			}else{
				_selectedF = 0f;
			}
			_label.color = Color.Lerp (ColorOff , ColorOn , _selectedF);
		
		}
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		if (Selected) {
			// Each frame moves the blend by deltaTime/TransitionTime, so with 0.2 a full swing
			// takes 0.2 seconds.
			_selectedF = Mathf.MoveTowards(_selectedF , 1f , Time.deltaTime / TransitionTime);
		}else{
			_selectedF = Mathf.MoveTowards(_selectedF , 0f , Time.deltaTime / TransitionTime);
		}
		_label.color = Color.Lerp (ColorOff , ColorOn , _selectedF);
	}
}
