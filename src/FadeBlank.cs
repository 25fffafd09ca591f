/*
 * Owns the screen fade level and builds curved HUD strips for the VR main menu, intro and score
 * screens. Awake creates only the strips the loaded scene needs, parents them to the in-game
 * camera, and disables them in mono mode. A caller holds the fade by calling SetAlpha every frame,
 * and on any frame without such a call Update drains it toward zero. Update then sends the level
 * to FadeRenderer in stereo mode or to the 2D fade manager in mono mode.
 */
using UnityEngine;

public class FadeBlank : MonoBehaviour {

	public static FadeBlank instance;

	public Renderer FadeRenderer;
	public Material ScoreScreenUIMat;
	public Material MainMenuUIMat;
	public Material IntroUIMat;
	public Transform PauseMenuPivot;
	public GameObject PauseDownIndicator;

	/// <summary>
	/// Because the field is static, the level survives a scene load. A scene entered after fading
	/// to 1 starts black and fades in, and so does the first launch.
	/// </summary>
	private static float Alpha = 1f;

	/// <summary>
	/// Set by SetAlpha and cleared at the end of every Update, so one call holds the fade for a
	/// single Update.
	/// </summary>
	private bool _isset = false;

	public int NumSubDivisions = 10; 
	public float Radius = 2f;
	public float WidthDegrees = 60f;
	public float HeightMetres = 3f;
	public float HeightMetresIntro = 6f;
	public float AltOffset = -0.5f;
	public float BetaOffset = -15f;

	private GameObject _mainMenuUIobj;
	private GameObject _introUIobj;

	private GameObject _scoreScreenUIobj;

	// Use this for initialization
	void Awake () {
		instance = this;

		PauseMenuPivot.gameObject.SetActive ( false );
		PauseDownIndicator.SetActive( false );

			if (MainMenu.instance) {

			// The menu strip is lowered by AltOffset and tilted by BetaOffset about the left axis.
			// The intro strip is level and uses the taller HeightMetresIntro.
			_mainMenuUIobj = genMainMenuObject (WidthDegrees, HeightMetres, MainMenuUIMat, AltOffset, NumSubDivisions, Radius); 
			_mainMenuUIobj.transform.parent = InGameCameraManager.instance.transform;
			_mainMenuUIobj.transform.localPosition = Vector3.zero;
			_mainMenuUIobj.transform.localScale = Vector3.one;
			_mainMenuUIobj.transform.localRotation = Quaternion.AngleAxis (BetaOffset,Vector3.left);

			_introUIobj = genMainMenuObject (WidthDegrees, HeightMetresIntro, IntroUIMat, 0, NumSubDivisions, Radius); 
			_introUIobj.transform.parent = InGameCameraManager.instance.transform;
			_introUIobj.transform.localPosition = Vector3.zero;
			_introUIobj.transform.localScale = Vector3.one;
			_introUIobj.transform.localRotation = Quaternion.identity;

		}


		if (Game.instance) {
		
			_scoreScreenUIobj  = genMainMenuObject (WidthDegrees, HeightMetresIntro, ScoreScreenUIMat, 0, NumSubDivisions, Radius); 
			_scoreScreenUIobj.transform.parent = InGameCameraManager.instance.transform;
			_scoreScreenUIobj.transform.localPosition = Vector3.zero;
			_scoreScreenUIobj.transform.localScale = Vector3.one;
			_scoreScreenUIobj.transform.localRotation = Quaternion.identity;

			// The score-screen strip is tagged with the SCORES context through an added
			// ScoreScreenObject.
			ScoreScreenObject s = (ScoreScreenObject)_scoreScreenUIobj.AddComponent ("ScoreScreenObject");
			s.ContextID = InGameUIContext.eID.SCORES;
		}


		if (GameConfig.instance.StereoMode == GameConfig.eStereoMode.MONO) {		
			if (_scoreScreenUIobj)
				_scoreScreenUIobj.SetActive (false);
			if (_introUIobj)
				_introUIobj.SetActive (false);
			if (_mainMenuUIobj)
				_mainMenuUIobj.SetActive (false);		
		}
	
		

	}

	public float GetAlpha(){
		return Alpha;
	}

	public void SetAlpha(float a){
		_isset = true;
		Alpha = a;
	}



	/// <summary>
	/// Builds part of a cylinder centred on the origin. Every widthDegrees/numSubDivisions degrees
	/// around the y axis it places a column of two vertices at distance radius: the lower one at
	/// -heightMetres/2 + altOffset and the upper one heightMetres above it. U runs from 0 to 1
	/// across the strip, and v runs from 0 at the bottom to 1 at the top. For example, 60 degrees
	/// with 10 subdivisions gives columns every 6 degrees from -30 to 30.
	/// </summary>
	public static GameObject genMainMenuObject( float widthDegrees , float heightMetres , Material mat, float altOffset, int numSubDivisions , float radius){
		
		System.Collections.Generic.List<Vector3> verts = new System.Collections.Generic.List<Vector3>();
		System.Collections.Generic.List<Vector2> uv = new System.Collections.Generic.List<Vector2>();
		
		GameObject g = new GameObject();
		
		float xincr = widthDegrees / numSubDivisions;
		float x = 0f;
		float xuvincr = 1f / numSubDivisions;

		int count=0;
			
			for (float i = -(widthDegrees * 0.5f); i <= widthDegrees * 0.5f; i += xincr) {
				Vector3 v = new Vector3(0f , 0f , radius);
				v = Quaternion.AngleAxis( i , Vector3.up ) * v;
		
				v.y -= heightMetres * 0.5f;
				v.y += altOffset;
				verts.Add (v);
				uv.Add(new Vector2(x , 0));
				
				v.y += heightMetres;
				verts.Add(v);
				uv.Add(new Vector2(x , 1));
				
				x += xuvincr;
				// The number of columns is counted here and not assumed, because the triangle loop
				// below depends on it.
				count++;

		}

		System.Collections.Generic.List<int> tris = new System.Collections.Generic.List<int> ();
		
		// Each column pair k and k+1 is joined to the next pair k+2 and k+3 by two triangles,
		// giving count-1 quads. For example, 11 columns make 22 vertices, k runs from 0 to 18, and
		// the result is 10 quads or 20 triangles.
		for (int k = 0; k < (count * 2)-2 ; k += 2) {
			tris.Add(k + 3);
			tris.Add(k + 2);
			tris.Add(k + 0);
			
			tris.Add(k + 1);
			tris.Add(k + 3);
			tris.Add(k + 0);
		}


		int[] triangles = tris.ToArray();
		
		Vector3[] vertices = verts.ToArray();
		Vector2[] uv0 = uv.ToArray();
		
		g.isStatic = false;
		g.name = "HUD";
		g.layer = LayerMask.NameToLayer ("HUD");
		g.SetActive (true);
		
		Mesh mesh = new Mesh ();
		mesh.name = "HUD";
		
		mesh.Clear ();
		mesh.subMeshCount = 1;
		
		mesh.vertices = vertices;
		mesh.uv = uv0;
		
		mesh.SetTriangles (triangles, 0);
		
		g.AddComponent ("MeshFilter");
		g.AddComponent ("MeshRenderer");
		
		MeshFilter m = g.GetComponent<MeshFilter> ();
		MeshRenderer mr = g.GetComponent<MeshRenderer> ();
		mr.castShadows = false;
		mr.receiveShadows = true;
		
		mesh.RecalculateBounds ();
		mesh.RecalculateNormals ();
		m.mesh = mesh;
		
		mr.sharedMaterial = mat;
		
		return g;
		
	}

	// Use this for initialization
	void Start () {
	
	}


	void LateUpdate(){
		
		if (Game.instance && GameConfig.instance.StereoMode != GameConfig.eStereoMode.MONO) {

			// Only the head's yaw is kept. Zeroing pitch and roll lets the pause pivot turn with
			// the head around the vertical axis while it stays level.
			Vector3 v = Cardboard.SDK.HeadRotation.eulerAngles;
			v.x = 0;
			v.z = 0;
			
			Quaternion q = Quaternion.Euler( v );

			PauseMenuPivot.localRotation = q;
			
			PauseMenuPivot.gameObject.SetActive( true );
		
	
			// The look-down indicator shows only while the in-game UI is on its HUD menu.
			PauseDownIndicator.SetActive(InGameUIManager.instance.Getmenu () == InGameUIManager.eInGameUIMenu.HUD );

		}
	}
	
	// Update is called once per frame
	void Update () {

		
		if (MainMenu.instance && GameConfig.instance.StereoMode != GameConfig.eStereoMode.MONO) {
			// Tutorial and intro screens use the tall intro strip, and every other menu uses the
			// main menu strip.
			switch ( MainMenuUIManager.instance.GetMenu()){
				case MainMenuUIManager.eID.TUTORIALS:
				case MainMenuUIManager.eID.TUTORIALSMAIN:
				case MainMenuUIManager.eID.INTRO:
					_introUIobj.SetActive ( true );
				_mainMenuUIobj.SetActive( false );
				break;
			default:
				_introUIobj.SetActive ( false );
				_mainMenuUIobj.SetActive( true );
				break;
			
			
			}
			
		}
		

		
		// With no SetAlpha call since the last Update, the fade drains at one unit per second.
		if (!_isset) {
			Alpha = Mathf.MoveTowards ( Alpha, 0f, Time.deltaTime );		
		}

		if (GameConfig.instance.StereoMode != GameConfig.eStereoMode.MONO) {
			FadeRenderer.material.SetFloat ("_Alpha", Alpha);	

			// The renderer is turned off once the fade is fully clear.
			FadeRenderer.enabled = (Alpha > 0f);
			if ( FadeToBlackManager2D.instance ) {
				FadeToBlackManager2D.instance.gameObject.SetActive( false );					
			}

		}else{
			if ( FadeToBlackManager2D.instance ) {
				FadeToBlackManager2D.instance.gameObject.SetActive( true );
				FadeToBlackManager2D.instance.SetAlpha( Alpha );
			}
			FadeRenderer.enabled = false;
		}

		_isset = false;
	}
}
