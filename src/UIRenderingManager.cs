/*
 * Configures the UI camera. In mono mode it clears only depth and enables touch and mouse on the
 * UICamera, so the UI draws over the scene. In other modes it clears to a colour with zero alpha
 * and renders into UIRenderTExture. Start runs this setup unless SetRenderTextureOnInit is off.
 */
using UnityEngine;

public class UIRenderingManager : MonoBehaviour {

	public RenderTexture UIRenderTExture;
	public static UIRenderingManager instance;
	private Camera _cam;
	private bool _colset = false;
	public Color ClearColour=Color.white;
	public bool SetRenderTextureOnInit = true;

	public void SetClearColour(Color clearColour){
		if (!_cam) {
			_cam = GetComponent<Camera> ();		
		}

		// Alpha is forced to 0 so uncovered parts of the texture stay transparent. _colset stops
		// SetRenderTexture from overwriting a colour set earlier.
		_cam.backgroundColor = new Color (clearColour.r, clearColour.g, clearColour.b, 0f);
		_colset = true;

	}

	void Awake (){
		instance = this;
	}


	public void SetRenderTexture(){
		if ( GameConfig.instance.StereoMode == GameConfig.eStereoMode.MONO ) {
			_cam = GetComponent<Camera> ();
			_cam.clearFlags = CameraClearFlags.Depth;

			UICamera c = GetComponent<UICamera> ();
			c.useTouch = true;
			c.useMouse = true;
	
			return;
		}
		_cam = GetComponent<Camera> ();
		_cam.clearFlags = CameraClearFlags.Color;
		if (!_colset) {
			// ClearColour applies only when SetClearColour has not already been called.
			_cam.backgroundColor = new Color (ClearColour.r, ClearColour.g, ClearColour.b, 0f);
		}

		_cam.targetTexture = UIRenderTExture;
	}

	// Use this for initialization
	void Start () {
		if (SetRenderTextureOnInit) {
			SetRenderTexture();		
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
