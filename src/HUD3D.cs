/*
 * Builds curved HUD strips as meshes at the track cylinder's radius and turns them with the ship.
 * Start calls generateGeometry, which makes a tall and a short top strip through genHUDMesh and
 * parents both to RotateParent. Update eases RotateParent's yaw toward the ship's angle and shows
 * the short strip during an unpaused run, the tall one otherwise. TrackGenerator and ShipPhysics
 * instances must exist by then.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUD3D : MonoBehaviour
{
    public static HUD3D instance = null;

    public Transform RotateParent;

    public float TopHUDWidthDegrees = 40f;
    public float TopHUDTallHeight = 100f;
    public float TopHUDShortHeight = 50f;
    public float OffsetTopDegrees = 1f;
    public float OffsetBottomDegrees = -1f;

    public float BottomHUDWidthDegrees = 40f;
    public float BottomHUDHeight = 100f;
    public int NumSubDivisions = 10;

    public Material TopTallMat;
    public Material TopShortMat;
    public Material BottomMat;

    private GameObject _topTallObj = null;
    private GameObject _topShortObj = null;
    private GameObject _bottomObj = null;

    private float _theta = 0f;
    private float _thetaVel = 0f;

    private void Awake()
    {
        instance = this;
    }

    private float getAlt()
    {
        return TrackGenerator.instance.CylinderRadius;
    }

    /// <summary>
    /// Lays out columns of two vertices: a bottom point at radius getAlt(), tilted by beta degrees
    /// about the left axis and turned by angle plus 180 about up, and a top point heightMetres
    /// higher. With width 40 and 10 subdivisions the angles run -20 to 20 in steps of 4, giving 11
    /// columns, 22 vertices and 10 quads; U runs 0 to 1 across, V is 0 at the bottom and 1 at the
    /// top.
    /// </summary>
    private GameObject genHUDMesh(float widthDegrees, float beta, float heightMetres, Material mat)
    {
        var verts = new List<Vector3>();
        var uvs = new List<Vector2>();

        GameObject go = new GameObject();

        float angleStep = widthDegrees / NumSubDivisions;

        float uvx = 0f;
        float uvsize = 1f / NumSubDivisions;

        int numVerts = 0;
        for (float angle = -widthDegrees * 0.5f; angle <= widthDegrees * 0.5f; angle += angleStep)
        {
            Vector3 ringCentre = new Vector3(0f, 0f, getAlt());
            ringCentre = Quaternion.AngleAxis(beta, Vector3.left) * ringCentre;
            ringCentre = Quaternion.AngleAxis(angle + 180f, Vector3.up) * ringCentre;
            
            verts.Add(ringCentre);
            ringCentre.y += heightMetres;
            verts.Add(ringCentre);

            float uvy = 0f;
            uvs.Add(new Vector2(uvx, uvy));
            uvy = 1f;
            uvs.Add(new Vector2(uvx, uvy));

            uvx += uvsize;
            numVerts += 2;
        }

        List<int> indices = new List<int>();

        // Each quad joins the column at i with the next at i+2 using triangles (i+3, i+2, i) and
        // (i+1, i+3, i); stopping before numVerts-2 keeps i+3 inside the vertex list.
        for (int i = 0; i < (numVerts - 2); i += 2)
        {
            indices.Add(i + 0 + 3);
            indices.Add(i + 0 + 2);
            indices.Add(i + 0);
            indices.Add(i + 1);
            indices.Add(i + 1 + 2);
            indices.Add(i + 0);
        }

        var triArray = indices.ToArray();
        var vertArray = verts.ToArray();
        var uvArray = uvs.ToArray();

        go.isStatic = false;
        go.name = "HUD";
        go.layer = LayerMask.NameToLayer("HUD");
        go.SetActive(true);

        Mesh mesh = new Mesh();
        mesh.name = "HUD";
        mesh.Clear();
        mesh.subMeshCount = 1;
        mesh.vertices = vertArray;
        mesh.uv = uvArray;
        mesh.SetTriangles(triArray, 0);

        go.AddComponent("MeshFilter");
        go.AddComponent("MeshRenderer");

        MeshFilter mf = go.GetComponent<MeshFilter>();
        MeshRenderer mr = go.GetComponent<MeshRenderer>();

        mr.castShadows = false;
        mr.receiveShadows = true;

        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
        mf.mesh = mesh;

        mr.sharedMaterial = mat;

        return go;
    }

    private void generateGeometry()
    {
        // Both strips use this one tilt, the start track angle plus the lane end angle and
        // OffsetTopDegrees, and differ only in height and material.
        float hudtop = TrackGenerator.instance.StartTrackBeta - 0f * TrackGenerator.instance.LaneSpacing + TrackGenerator.instance.LaneEndAngle + OffsetTopDegrees;

        _topTallObj = genHUDMesh(TopHUDWidthDegrees, hudtop, TopHUDTallHeight, TopTallMat);
        _topTallObj.transform.parent = RotateParent;
        _topTallObj.transform.localPosition = Vector3.zero;
        _topTallObj.transform.localScale = Vector3.one;
        _topTallObj.transform.localRotation = Quaternion.identity;

        _topShortObj = genHUDMesh(TopHUDWidthDegrees, hudtop, TopHUDShortHeight, TopShortMat);
        _topShortObj.transform.parent = RotateParent;
        _topShortObj.transform.localPosition = Vector3.zero;
        _topShortObj.transform.localScale = Vector3.one;
        _topShortObj.transform.localRotation = Quaternion.identity;
    }

	// Use this for initialization
	void Start ()
    {
        generateGeometry();
	}
	
	// Update is called once per frame
	void Update ()
    {
        float theta = ShipPhysics.instance.getThetaPreBoost();
        // A 0.5 s smoothing time makes the strips trail the ship's turning instead of snapping to
        // it; _thetaVel carries the damping speed between frames.
        _theta = Mathf.SmoothDamp(_theta, theta, ref _thetaVel, 0.5f);
        RotateParent.localRotation = Quaternion.AngleAxis(_theta, Vector3.up);

        if ((Game.instance.GameState == Game.eGameState.RUNNING) && (!Game.instance.IsPaused()))
        {
            _topShortObj.SetActive(true);
            _topTallObj.SetActive(false);
        }
        else
        {
            _topShortObj.SetActive(false);
            _topTallObj.SetActive(true);
        }
    }
}
