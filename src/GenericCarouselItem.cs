/*
 * Carousel entry with an icon and a label whose colours blend between off and on. SetSelected
 * either snaps the colours or leaves Update to fade them over TransitionTime, timed by RealTime.
 * Select reports the choice by sending the message named in EventFunctionName to EventObject.
 */
using UnityEngine;

public class GenericCarouselItem : MonoBehaviour {
	
	private bool Selected=false;
	public UIWidget Icon;
	public UILabel Label;
	public Color IconColorOn = Color.white;
	public Color IconColorOff = Color.gray;
	
	public Color LabelColorOn = Color.white;
	public Color LabelColorOff = Color.gray;

	private float _selectedF;
	public float TransitionTime = 0.2f;
	public GameObject EventObject;
	public string EventFunctionName = "SelectCarouselItem";
	

	public void Select(){
		// SendMessage calls every method with this name on EventObject's components. Under Unity's
		// default options it logs an error if no component has that method.
		EventObject.SendMessage( EventFunctionName );
	}

	public void SetSelected(bool selected, bool now)
	{
		Selected = selected;
		
		if ( now == true) {
			if ( Selected == true) {
				_selectedF = 1f;
			}else{
				_selectedF = 0f;
			}
			Icon.color = Color.Lerp (IconColorOff , IconColorOn , _selectedF);
			Label.color = Color.Lerp (LabelColorOff , LabelColorOn , _selectedF);
		}
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		float dt = RealTime.deltaTime;
		if (Selected) {
			// With TransitionTime 0.2, a frame of 0.05 seconds moves the blend by 0.25.
			_selectedF = Mathf.MoveTowards(_selectedF , 1f , dt / TransitionTime);
		}else{
			_selectedF = Mathf.MoveTowards(_selectedF , 0f , dt / TransitionTime);
		}
		Icon.color = Color.Lerp (IconColorOff , IconColorOn , _selectedF);
		Label.color = Color.Lerp (LabelColorOff , LabelColorOn , _selectedF);
	}
}
