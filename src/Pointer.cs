using UnityEngine;

public class Pointer : MonoBehaviour
{
	public Transform TestObject;
	public bool EnablePointer;
	public float LastButtonActiveTime;
	public float MaxThetaActive = 10;
	public Vector3 OrbEndPos = Vector3.zero;
	public Transform Cursor;
	public static Pointer instance;
	LookTimerCollisionItem _currentItem;

	LookTimerCollisionItem _lastItem;
	void Awake()
	{
		instance = this;
	}

	public void SetCrossHairDepth(float depth)
	{
		if (Cursor == null) return;
		Cursor.localPosition = new Vector3(0,0,depth);
		Cursor.localScale = Vector3.one * ((1f/19f)*depth);
	}

	public static void FindLineSphereIntersections(Vector3 linePoint0, Vector3 linePoint1, Vector3 circleCenter, float circleRadius, out Vector3 point1, out Vector3 point2)
	{
		float cx = circleCenter.x;
		float cy = circleCenter.y;
		float cz = circleCenter.z;

		float px = linePoint0.x;
		float py = linePoint0.y;
		float pz = linePoint0.z;

		float vx = (linePoint1.x - px);
		float vy = (linePoint1.y - py);
		float vz = (linePoint1.z - pz);

		float A = vx * vx + vy * vy + vz * vz;
		float B = 2.0f * (px * vx + py * vy + pz * vz - vx * cx - vy * cy - vz * cz);
		float C = px * px - 2 * px * cx + cx*cx + py*py - 2 * py * cy + cy*cy + pz*pz - 2 * pz * cz + cz*cz - circleRadius*circleRadius ;

		point1 = Vector3.zero;
		point2 = Vector3.zero;

		// discriminant
		float D = B * B - 4 * A * C;
		if (D < 0)
		{
			return;
		}

		float t1 = (-B - Mathf.Sqrt(D)) / (2.0f*A);
		Vector3 solution1 = new Vector3(linePoint0.x * (1 - t1) + t1 * linePoint1.x, linePoint0.y * (1 - t1) + t1 * linePoint1.y, linePoint0.z * (1 - t1) + t1 * linePoint1.z);
		
		if (D==0)
		{
			point1 = solution1;
			return;
		}

		float t2 = (-B + Mathf.Sqrt(D)) / (2.0f*A);
		Vector3 solution2 = new Vector3(linePoint0.x * (1 - t2) + t2 * linePoint1.x, linePoint0.y * (1 - t2) + t2 * linePoint1.y, linePoint0.z * (1 - t2) + t2 * linePoint1.z);

		if (Mathf.Abs(t1-0.5f)<Mathf.Abs(t2-0.5f))
		{
			point1 = solution1;
			point2 = solution2;
			return;
		}

		point1 = solution2;
		point2 = solution1;

	}

	// Use this for initialization
	void Start()
	{
	
	}

	// state
	float getAlt()
	{
		return TrackGenerator.instance.CylinderRadius;
	}

	Vector3 getTouchPos()
	{
		return Input.mousePosition;
	}

	bool getTouchDown()
	{
		return Input.GetMouseButton(0);
	}

	void Update()
	{

		if (GameConfig.instance.StereoMode == GameConfig.eStereoMode.MONO)
		{
			Ray r = Camera.main.ScreenPointToRay(getTouchPos());
			transform.forward = r.direction;

			OrbEndPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width/2, Screen.height*0.95f, 50));
		}
		// intersect line to get the point where the crosshair is going, and convert to cylindrical coords, feed to shipphysics

		Vector3 linePos0 = transform.position;
		Vector3 linePos1 = transform.position + transform.forward*1000;

		Vector3 p0;
		Vector3 p1;
		FindLineSphereIntersections(linePos0, linePos1, Vector3.zero, TrackGenerator.instance.CylinderRadius, out p0, out p1);

		float theta = Mathf.Atan2(p0.x, p0.z)*Mathf.Rad2Deg;

		float h = Mathf.Sqrt(p0.x*p0.x+p0.z*p0.z);
		float beta = Mathf.Atan2(p0.y, h)*Mathf.Rad2Deg;

		Vector3 cylpos = new Vector3(0, 0, getAlt());
		cylpos = Quaternion.AngleAxis(beta, Vector3.left)*cylpos;
		cylpos = Quaternion.AngleAxis(theta, Vector3.up)*cylpos;


		float dirTheta = Mathf.DeltaAngle(theta+180, ShipPhysics.instance.getThetaPreBoost());

		if (GameConfig.instance.StereoMode == GameConfig.eStereoMode.MONO)
		{
			if (MainMenu.instance == null)
			{
				ShipPhysics.instance.SetPointerBeta(beta, getTouchDown());
			}
			Cursor.gameObject.SetActive(false);
		}
		else
		{
			if (MainMenu.instance == null)
			{
				ShipPhysics.instance.SetPointerBeta(beta, false || Mathf.Abs(dirTheta)<MaxThetaActive);
			}

		}

		ShipPhysics.eSteerDir dir = ShipPhysics.instance.getCurrentSteerDir();
	
#if true
		if (GameConfig.instance.StereoMode != GameConfig.eStereoMode.MONO)
		{
			// new way
			int layerMask = 0;
			layerMask = 1 << LayerMask.NameToLayer("LookTimerCollisionObjects");
			RaycastHit hit = new RaycastHit();


			Ray r = new Ray();
			r.direction = transform.forward;
			r.origin = transform.position;

			bool raycastResult = Physics.Raycast(r, out hit, 1000f, layerMask);


			if (hit.collider!=null)
			{
				LookTimerCollisionItem item = hit.collider.GetComponent<LookTimerCollisionItem>();
				if (item)
				{
					if (_currentItem!=null && _currentItem != item)
					{
						_currentItem.IsOver(false);
					}
					item.IsOver(true);
					_currentItem = item;
				}
			}
			else
			{
				if (_currentItem)
				{
					_currentItem.IsOver(false);
					_currentItem = null;
				}
			}

			if (LookTimer.instance)
			{
				bool allowed = true;
				if ((RealTime.time - LastButtonActiveTime) < 1.0f)
				{
					allowed = false;
				}

				if (MainMenu.instance)
				{
					if (MainMenu.instance.IsTransitionInProgress())
					{
						allowed = false;
					}
				}
				else if (Game.instance)
				{
					if (Game.instance.IsTransitionInProgress())
					{
						allowed = false;
					}
				}

				if (allowed)
				{

					LookTimer.instance.Enable = _currentItem!=null;
					if (_currentItem!=null)
					{
						if (_currentItem.Button.ProgressPosition)
						{
							LookTimer.instance.transform.position = _currentItem.Button.ProgressPosition.transform.position;
						}
						LookTimer.instance.ActiveButton = _currentItem.Button;

						if (_currentItem !=_lastItem)
						{
							LookTimer.instance.Reset();
						}
						LookTimer.instance.IconScale = _currentItem.Button.ProgressScale;
						LookTimer.instance.Enable = !_currentItem.Button.Inactive;
					}
					else
					{
						LookTimer.instance.ActiveButton = null;
					}
				}
				else
				{
					LookTimer.instance.Enable = false;
					LookTimer.instance.ActiveButton = null;
				}
				_lastItem = _currentItem;
			}

			if (MainMenu.instance)
			{
				bool enable = true;
				switch(MainMenuUIManager.instance.GetMenu())
				{
					case MainMenuUIManager.eID.NONE:
						enable = false;
						break;
				}

				if (MainMenu.instance.IsTransitionInProgress())
				{
					enable = false;
				}
				Cursor.gameObject.SetActive(enable);
			}
			else if (Game.instance)
			{
				bool enable = true;
				switch(InGameUIManager.instance.Getmenu())
				{
					case InGameUIManager.eInGameUIMenu.COUNTDOWN:
					case InGameUIManager.eInGameUIMenu.HUD:
					case InGameUIManager.eInGameUIMenu.NONE:
						enable = false;
						break;
				}
				if (Game.instance.IsTransitionInProgress())
				{
					enable = false;
				}
				Cursor.gameObject.SetActive(enable);
			}			
		}
#endif
	}
}
