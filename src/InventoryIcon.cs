/*
 * Animates the inventory frame open while the game holds a pickup and closed while it holds none.
 * A single blend value, _f, eases toward 1 or 0 over TransitionTime. It moves the corner sprites
 * from their starting positions toward the CornersOpen positions and pushes the two label arrows
 * outward by half the label width. The label and the pickup icon appear only when the frame is
 * fully open. When the held pickup changes, the text and the matching pickup icon are refreshed.
 */
using UnityEngine;

public class InventoryIcon : MonoBehaviour {

	public GameObject CornerParentOpen;
	public GameObject PickupParent;
	public UILabel LabelText;

	private bool _state = false;
	private float _f;

	public System.Collections.Generic.List<UISprite> CornersClosed = new System.Collections.Generic.List<UISprite> ();
	public System.Collections.Generic.List<UISprite> CornersOpen = new System.Collections.Generic.List<UISprite> ();
	public System.Collections.Generic.List<InventoryIconPickup> PickupIcons = new System.Collections.Generic.List<InventoryIconPickup> ();

	public float TransitionTime = 0.5f;

	public System.Collections.Generic.List<UISprite> LabelArrows = new System.Collections.Generic.List<UISprite> ();
	public float ArrowStartPos = 15f;


	private System.Collections.Generic.List<Vector3> _initPos = new System.Collections.Generic.List<Vector3>();
	private PickupManager.ePickupType _pickupID = PickupManager.ePickupType.NONE;

	// Use this for initialization
	void Start () {
		CornerParentOpen.SetActive (false);
		// Starting positions are recorded here. CornersOpen is matched to CornersClosed by index,
		// so it needs at least as many entries.
		foreach (UISprite s in CornersClosed) {
			_initPos.Add(s.transform.localPosition);		
		}
	}
	
	// Update is called once per frame
	void Update () {

		float tf = 0f;
		if (Game.instance.GetInventory () != PickupManager.ePickupType.NONE) {
			tf = 1f;
		}

		_f = Mathf.MoveTowards (_f, tf, Time.deltaTime / TransitionTime);


		int i = 0;
		foreach (UISprite s in CornersClosed) {
			s.transform.localPosition = Vector3.Lerp (_initPos[i], CornersOpen[i].transform.localPosition, _f);
			i++;
		}

		// Worked case: with ArrowStartPos 15 and a label 100 wide, the left arrow moves from x -15
		// to -75 and the right arrow from 15 to 75.
		LabelArrows [0].transform.localPosition = Vector3.Lerp (new Vector3 (-ArrowStartPos, 0f, 0f), new Vector3 (-(LabelText.width * 0.5f) - ArrowStartPos-10f, 0f, 0f), _f);
		LabelArrows [1].transform.localPosition = Vector3.Lerp (new Vector3 (ArrowStartPos, 0f, 0f), new Vector3 (  (LabelText.width * 0.5f) + ArrowStartPos+10f, 0f, 0f), _f);

		LabelArrows [0].gameObject.SetActive (_f > 0f);
		LabelArrows [1].gameObject.SetActive (_f > 0f);

		LabelText.gameObject.SetActive (_f == 1f);

		PickupParent.SetActive (_f == 1f);

		// Comparing with last frame's value means the text and icons are refreshed only on a
		// change. The pickup enum's name becomes the label text.
		if (_pickupID != Game.instance.GetInventory () ) {
			LabelText.text = Game.instance.GetInventory ().ToString ();
			foreach (InventoryIconPickup inv in PickupIcons) {
				inv.gameObject.SetActive (inv.PickupType == Game.instance.GetInventory ());		
			}		
		}


		_pickupID = Game.instance.GetInventory ();
	}


}
