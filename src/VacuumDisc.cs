/*
 * Builds a ring-shaped mesh at runtime. buildDisc sweeps a full circle in steps of 360 / (StepsX -
 * 1) degrees, placing an inner vertex at Inner * Radius and an outer vertex at Radius raised by
 * EdgeHeight, with both lifted by HeightOffset. It joins consecutive inner and outer pairs with
 * two triangles each, then puts the mesh on a new child object using DiscMat, turned 90 degrees
 * about the x axis so that the ring's y axis points along the parent's z axis.
 */
using UnityEngine;
using System.Collections.Generic;

public class VacuumDisc : MonoBehaviour {

    public Material DiscMat;

    public float Radius = 50f;
    public float StepsX = 50f;

    public float Inner = 0.1f;
    public float EdgeHeight = 2f;
    public float HeightOffset = 1f;

    void Awake () {
    }

    // Use this for initialization
    void Start () {

	}

    void buildDisc()
    {
        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();

        // StepsX is a float, so this division is fractional. With 50, the step is about 7.35
        // degrees, and the extra half step in the loop bound lets the sample at 360 survive
        // rounding, giving 50 samples and 100 vertices.
        float theta = 360/(StepsX-1);

        int currentStep = 0;
        for(float s = 0;s <= 360 + theta/2;s+=theta)
        {
            Vector3 v = Vector3.forward;

            v *= Inner;
            v *= Radius;

            v = Quaternion.AngleAxis(s, Vector3.up) * v;
            v.y += HeightOffset;

            vertices.Add(v);

            v = Vector3.forward;

            v *= Radius;

            v = Quaternion.AngleAxis(s, Vector3.up) * v;
            v.y += EdgeHeight;
            v.y += HeightOffset;


            vertices.Add(v);

            // U goes from 0 to 1 around the ring, and V is 0 on the inner edge and 1 on the outer
            // edge.
            float uvsx = s / 360f;
            float uvsy = 0f;

            Vector2 uv = new Vector2(uvsx, uvsy);
            uvs.Add(uv);

            uvsx = s / 360f;
            uvsy = 1f;

            uv = new Vector2(uvsx, uvsy);
            uvs.Add(uv);

            currentStep ++;
        }

        List<int> triangles = new List<int>();

        // Sample i has its inner vertex at 2i and its outer vertex at 2i + 1. Each quad uses 2i to
        // 2i + 3, and there are one fewer quads than samples.
        int cVert = 0;
        for(int i=0;i< currentStep-1;i++)
        {
            // tri 1
            triangles.Add(cVert+1);
            triangles.Add(cVert+3);
            triangles.Add(cVert);

            //tri2
            triangles.Add(cVert + 3);
            triangles.Add(cVert + 2);
            triangles.Add(cVert);
            cVert += 2;
        }

        int[] tris = triangles.ToArray();
        Vector3[] total_vertices = vertices.ToArray();
        Vector2[] total_uvs = uvs.ToArray();

        GameObject go = new GameObject();
        go.isStatic = false;
        go.name = "disc";
        go.SetActive(true);

        Mesh mesh = new Mesh();
        mesh.name = "disc";
        mesh.Clear();

        mesh.subMeshCount = 1;
        mesh.vertices = total_vertices;
        mesh.uv = total_uvs;
        mesh.SetTriangles(tris, 0);

        go.AddComponent("MeshFilter");
        go.AddComponent("MeshRenderer");
        MeshFilter meshFilter = go.GetComponent<MeshFilter>();
        MeshRenderer r = go.GetComponent<MeshRenderer>();
        r.castShadows = false;
        // Only the main menu's disc receives shadows; none cast them.
        if(MainMenu.instance)
        {
            r.receiveShadows = true;
        }
        else
        {
            r.receiveShadows = false;
        }

        mesh.RecalculateBounds();
        // Normals are computed after the triangles are set, since they are derived from them.
        mesh.RecalculateNormals();

        meshFilter.mesh = mesh;

        r.material = DiscMat;

        go.transform.parent = transform;
        go.transform.localRotation = Quaternion.AngleAxis(-90f, Vector3.left);
    }

	// Update is called once per frame
	void Update () {
	
	}
}
