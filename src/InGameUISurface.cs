/*
 * Turns a UI cylinder about the vertical axis to follow LookDirection's yaw, showing the top-only
 * cylinder during a run and the full one otherwise.
 */
using UnityEngine;

public class InGameUISurface : MonoBehaviour
{
    public Transform LookDirection;
    public Transform SurfaceCylinderFull;
    public Transform SurfaceCylinderTop;

    private float _targetRot = 0f;
    private float _roty = 0f;
    private float _vel = 0f;

	// Use this for initialization
	void Start ()
    {
        _targetRot = LookDirection.eulerAngles.y;
        _roty = _targetRot;
	}
	
	// Update is called once per frame
	void Update ()
    {
        _targetRot = LookDirection.eulerAngles.y;

        // SmoothDampAngle takes the short way across 0/360, so 350 to 10 moves through 20 degrees;
        // only the shown cylinder is rotated, so the other keeps its old angle until shown.
        _roty = Mathf.SmoothDampAngle(_roty, _targetRot, ref _vel, 0.025f);

        if (Game.instance.GameState == Game.eGameState.RUNNING)
        {
            SurfaceCylinderTop.transform.rotation = Quaternion.AngleAxis(_roty, Vector3.up);
            SurfaceCylinderFull.gameObject.SetActive(false);
            SurfaceCylinderTop.gameObject.SetActive(true);
        }
        else
        {
            SurfaceCylinderFull.transform.rotation = Quaternion.AngleAxis(_roty, Vector3.up);
            SurfaceCylinderFull.gameObject.SetActive(true);
            SurfaceCylinderTop.gameObject.SetActive(false);
        }
	}
}
