/*
 * Builds a ring of curved three-lane track segments around a vertical axis, spins it, and keeps it
 * filled with segments as it turns. Awake builds one template mesh per lane, plus a breakable
 * debris copy parented under it, and hands each template to TrackSegmentPool. Reset fills 360 /
 * SegmentSizeDegrees slots, one segment id each. Each Update computes shared spin rotations for
 * pickups and calls AnimateTrack. AnimateTrack advances _theta, rotates TrackCentre, and returns
 * slots that have passed to the pool, spawning replacements from randomly chosen section
 * templates. _theta, _slots and _lastSlot carry state between frames, and each new segment links
 * to the same lane of the previous slot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class TrackGenerator : MonoBehaviour {
    public Transform TrackCentre;
    public Material DefaultLaneMaterial;
	public Material DefaultWallMaterial;

	/// <summary>
	/// Angular length of one segment around the vertical axis; Reset makes floor(360 / this) slots,
	/// so the default 5 gives 72.
	/// </summary>
	public float SegmentSizeDegrees = 5;
	public float CylinderRadius = 500;
	/// <summary>
	/// Used as an angle in createVertex, where it offsets each lane's tilt, and as a radius step in
	/// GetLaneRadius.
	/// </summary>
	public float LaneSpacing = 50;
    private List<GameObject> _segmentBaseGeometry = new List<GameObject>();
    private List<GameObject> _segmentExplodeGeometry = new List<GameObject>();
	public int SegmentSubdivisionsWidth = 4;
	public int SegmentSubdivisionsLength = 4;
	public float LaneStartAngle = -90.0f;
	public float LaneEndAngle = 90.0f;

	/// <summary>
	/// Set in Awake; addTrackTemplate and GetLaneRadius read the track through this rather than
	/// through their own instance.
	/// </summary>
	public static TrackGenerator instance;
	private List<TrackSectionTemplate> _trackSectionTemplates = new List<TrackSectionTemplate>();

	public float StartTrackBeta = 60.0f;

	public GateRuntime GatePrefab;

	public Material BridgeMatLeft;
	public Material BridgeMatCentre;
	public Material BridgeMatRight;

	public Material SafeZoneMatLeft;
	public Material SafeZoneMatCentre;
	public Material SafeZoneMatRight;

	public Material SlowZoneMatLeft;
	public Material SlowZoneMatCentre;
	public Material SlowZoneMatRight;

	public Material JumpMatLeft;
	public Material JumpMatCentre;
	public Material JumpMatRight;

	public Material GapMat;

	public Orb OrbPrefab;
	public float OrbSpinSpeed = 60.0f;
	/// <summary>
	/// The spin rotation fields are rebuilt every Update from absolute Time.time, so every pickup
	/// reading the same getter turns in step.
	/// </summary>
	private Quaternion _orbSpinRot = Quaternion.identity;

	public float EnergyOrbSpinSpeed = 360;
	private Quaternion _energyOrbSpinRot = Quaternion.identity;

	public Mine MinePrefab;
	public float MineSpinSpeed = 60.0f;
	private Quaternion _mineSpinRot = Quaternion.identity;

	public Shield ShieldPrefab;
	public float ShieldSpinSpeed = 60;
	private Quaternion _shieldSpinRot = Quaternion.identity;

	public Magnet MagnetPrefab;
	public float MagnetSpinSpeed = 60;
	private Quaternion _magnetSpinRot = Quaternion.identity;

	public Material ChevronMatLeft;
	public Material ChevronMatCentre;
	public Material ChevronMatRight;

	public bool ConstructWalls = false;
	public float WallHeight = 20;

	public float JumpHeightSmall = 10;
	public float JumpHeightLarge = 20;

	public JumpPadEffect JumpEffect;

    private GameConfig.ShipData _currentShipData;
    private float _startTime;
    /// <summary>
    /// Accumulated track rotation in degrees. It moves by -_spinSpeed per second, so a positive
    /// speed makes it fall below zero and keep falling.
    /// </summary>
    private double _theta;
    /// <summary>
    /// Holds this starting value until AnimateTrack first overwrites it from the game or the menu.
    /// </summary>
    private float _spinSpeed = -35;
    /// <summary>
    /// Id of the next segment to spawn in Reset; in AnimateTrack, the slot count plus the whole
    /// segments passed.
    /// </summary>
    private int _currentSeg;
	private TrackSectionTemplate _currentTemplate;
	/// <summary>
	/// Segment id after which getCurrentTemplate picks a new section template.
	/// </summary>
	private int _nextTemplateChange;
	private int _lastTemplateChange;
	/// <summary>
	/// Most recently spawned slot, so spawnSegments can link the next slot's lanes to it.
	/// </summary>
	private TrackSlot _lastSlot;
	private List<TrackSlot> _slots = new List<TrackSlot>();
	/// <summary>
	/// 1 until Reset sets the real slot count.
	/// </summary>
	private int _numSegSlots = 1;
	
	/// <summary>
	/// One angular slot of the ring: its segment id and the pooled segment runtimes created for it,
	/// stored in lane order.
	/// </summary>
	private class TrackSlot {
		public int segid;
		public List<TrackSegmentRuntime> LaneSegs = new List<TrackSegmentRuntime>();		
		public void DestroyGeometry() {
			foreach( TrackSegmentRuntime tsr in LaneSegs ) {
				// Returns each segment to the pool under its own lane id, so it can be reused for
				// that lane.
				TrackSegmentPool.instance.DestroySegmentPool(tsr.LaneID, tsr.gameObject );
			}
		}
	}
	
	public Quaternion GetOrbSpinQuat ()
	{
		return _orbSpinRot;
	}

	public Quaternion GetEnergyOrbSpinQuat()
	{
		return _energyOrbSpinRot;
	}

	public Quaternion GetMineSpinQuat()
	{
		return _mineSpinRot;
	}

	public Quaternion GetShieldSpinQuat()
	{
		return _shieldSpinRot;
	}

	public Quaternion GetMagnetSpinQuat()
	{
		return _magnetSpinRot;
	}

	/// <summary>
	/// Returns all current geometry to the pool and rebuilds the ring from segment 0. Clearing
	/// _lastSlot keeps segment 0 from linking to old segments, and resetting _startTime restarts
	/// the speed ramp in updateSpinSpeed.
	/// </summary>
	public void Reset()
	{
		List<TrackSlot> destroyList = new List<TrackSlot>();
		foreach( TrackSlot it in _slots ) {
			it.DestroyGeometry();
		}
		_slots.Clear();
		
		_nextTemplateChange = 0;
		_lastTemplateChange = 0;
		_startTime = Time.time;
		_numSegSlots = Mathf.FloorToInt( 360.0f / SegmentSizeDegrees );
		_currentSeg = 0;
		_theta = 0;
		_lastSlot = null;
		
		// Spawns ids 0 to _numSegSlots - 1 in ascending order, so each slot links to the one
		// before it through _lastSlot.
		for( int i = 0; i < _numSegSlots; i++ ) {
			TrackSlot ts = new TrackSlot();
			spawnSegments( _currentSeg, ts );
			_slots.Add( ts );
			_currentSeg++;
		}
	}

    public float getSpinSpeed()
    {
        return _spinSpeed;
    }

    public float getCurrentSpinSpeed()
    {
        return _spinSpeed;
    }

    private float getMaxSpinSpeed()
    {
        return Game.instance.MaxSpeed * _currentShipData.SpeedScale;
    }

    /// <summary>
    /// Speed ramps linearly with minutes since Reset, is scaled by the ship, and is capped. For
    /// example, with StartSpeed 30 and an increment of 10, after 90 s dt = 1.5, giving 45; a
    /// SpeedScale of 1.2 gives 54, which stays under a cap of 50 * 1.2 = 60.
    /// </summary>
    private void updateSpinSpeed()
    {
        float deltaTime = Time.time - _startTime;
        float dt = deltaTime / 60.0f;
        _spinSpeed = Game.instance.StartSpeed + Game.instance.SpeedIncrementPerMinute * dt;
        _spinSpeed *= _currentShipData.SpeedScale;
        if (_spinSpeed > getMaxSpinSpeed())
        {
            _spinSpeed = getMaxSpinSpeed();
        }

        // The turbo multiplier is applied after the cap, so turbo speed can exceed
        // getMaxSpinSpeed.
        if( Game.instance.IsTurboModeActive() )
        {
            _spinSpeed *= Game.instance.getTurboModeSpeedMult();
        }
    }

    private Vector2 createUV(int sl, int sw)
    {
        // u runs from 1 at the first width column to 0 at the last, and v from 0 to 1 along the
        // length; with 4 columns, sw = 1 gives u ≈ 0.667.
        return new Vector2(1.0f - (sw / (SegmentSubdivisionsWidth - 1.0f)), (sl / (SegmentSubdivisionsLength - 1.0f)));
    }

    private Vector3 createVertex(int sl, int sw, float cylinderRadius, int laneid)
    {
		// Each lane's tilt is offset by LaneSpacing degrees: with the defaults, lane 0 centres on
		// 60, lane 1 on 10 and lane 2 on -40.
		float lanebeta = StartTrackBeta - laneid * LaneSpacing;
		float laneEnd = lanebeta + LaneEndAngle;
		float laneStart = lanebeta + LaneStartAngle;
        float x = Mathf.LerpAngle(laneEnd, laneStart, 1.0f - (sw / (SegmentSubdivisionsWidth - 1.0f)));
        float segStart = SegmentSizeDegrees * -0.5f;
        float segEnd = SegmentSizeDegrees * 0.5f;
        // The length angle is centred on zero (-2.5 to 2.5 for 5-degree segments), so the
        // segment's own rotation places it on the ring.
        float y = Mathf.LerpAngle(segStart, segEnd, sl / (SegmentSubdivisionsLength - 1.0f));
        // Every vertex starts on +Z at the given radius, tilts about the X axis for its position
        // across the lane, then turns about Y for its position along the segment, so all vertices
        // lie at that radius from the origin.
        Vector3 vert = new Vector3(0.0f, 0.0f, cylinderRadius);
        vert = Quaternion.AngleAxis(x, Vector3.left) * vert;
        vert = Quaternion.AngleAxis(y, Vector3.up) * vert;
        return vert;

    }

	public static void addTrackTemplate(TrackSectionTemplate template)
	{
		instance._trackSectionTemplates.Add(template);
	}
    
	/// <summary>
	/// Appends wall vertices to the lane's own vertex and uv lists, so the wall triangles can index
	/// the shared buffer as a second submesh. It builds three strips of inner/outer vertex pairs:
	/// one along the length at the first width column, and one across the width at each end of the
	/// segment.
	/// </summary>
	private void constructWalls(out int[] trisWalls, ref List<Vector3> vertsWalls, ref List<Vector2> uvsWalls, int lane)
	{
		float innerCylinderRadius = CylinderRadius;
		float outerCylinderRadius = CylinderRadius + WallHeight;

		int count = 0;
		// Wall vertices start after the lane grid, so every wall index is offset from this base.
		int v0 = vertsWalls.Count;
		for (int v = 0; v < SegmentSubdivisionsLength; ++v)
		{
			Vector3 vert = createVertex(v, 0, innerCylinderRadius, lane);
			float u = v / (SegmentSubdivisionsLength - 1.0f);
			float w = 1.0f;
			vertsWalls.Add(vert);
			uvsWalls.Add(new Vector2(u, w));
			
			vert = createVertex(v, 0, outerCylinderRadius, lane);
			w = 0.0f;
			vertsWalls.Add(vert);
			uvsWalls.Add(new Vector2(u, w));
			
			count++;
		}

		
		// Start index of the strip across the width at the first length row; this strip stores
		// each pair outer-then-inner, the reverse of the other two strips.
		int numRightWallVerts = vertsWalls.Count;
		int numRw = 0;
		for (int w = 0; w < SegmentSubdivisionsWidth; ++w)
		{
			Vector3 vert = createVertex(0, w, outerCylinderRadius, lane);
			
			float u = w / (SegmentSubdivisionsWidth - 1.0f);
			float v = 0.0f;
			vertsWalls.Add(vert);
			uvsWalls.Add(new Vector2(u, v));
			
			vert = createVertex(0, w, innerCylinderRadius, lane);
			v = 1.0f;
			vertsWalls.Add(vert);
			uvsWalls.Add(new Vector2(u, v));
			
			numRw++;
		}
		
		int numLeftWallVerts = vertsWalls.Count;

		int numLw = 0;
		for (int w = 0; w < SegmentSubdivisionsWidth; ++w)
		{
			Vector3 vert = createVertex(SegmentSubdivisionsLength - 1, w, innerCylinderRadius, lane);
			
			float u = w / (SegmentSubdivisionsWidth - 1.0f);
			float v = 0.0f;
			vertsWalls.Add(vert);
			uvsWalls.Add(new Vector2(u, v));

			vert = createVertex(SegmentSubdivisionsLength - 1, w, outerCylinderRadius, lane);
			v = 1.0f;
			vertsWalls.Add(vert);
			uvsWalls.Add(new Vector2(u, v));

			numLw++;
		}

		List<int> tris = new List<int>();

        // Joins consecutive vertex pairs into quads of two triangles. With 4 pairs the limit is 5,
        // so v takes 0, 2 and 4, making 3 quads from 8 vertices.
        for (int v = 0; v < (count - 1) * 2 - 1; v += 2)
        {
            tris.Add(v0 + v + 0);
            tris.Add(v0 + v + 2);
            tris.Add(v0 + v + 3);

            tris.Add(v0 + v + 0);
            tris.Add(v0 + v + 3);
            tris.Add(v0 + v + 1);
        }

		for (int w = 0; w < (numRw - 1) * 2 - 1; w += 2)
		{
			tris.Add(numRightWallVerts + w + 0);
			tris.Add(numRightWallVerts + w + 2);
			tris.Add(numRightWallVerts + w + 3);
			
			tris.Add(numRightWallVerts + w + 0);
			tris.Add(numRightWallVerts + w + 3);
			tris.Add(numRightWallVerts + w + 1);
		}

		for (int w = 0; w < (numLw - 1) * 2 - 1; w += 2)
		{
			tris.Add(numLeftWallVerts + w + 0);
			tris.Add(numLeftWallVerts + w + 2);
			tris.Add(numLeftWallVerts + w + 3);
			
			tris.Add(numLeftWallVerts + w + 0);
			tris.Add(numLeftWallVerts + w + 3);
			tris.Add(numLeftWallVerts + w + 1);
		}

		trisWalls = tris.ToArray();
	}

	/// <summary>
	/// Builds one inactive template object per lane, with a grid mesh, a kinematic rigidbody and a
	/// trigger box collider. These templates are what Awake pools for cloning.
	/// </summary>
	private List<GameObject> createSegmentBaseGeometry()
	{
		List<GameObject> ret = new List<GameObject>();
		
		float cylinderRadius = CylinderRadius;

		for (int laneid = 0; laneid < 3; ++laneid)
        {
		    List<Vector3> verts = new List<Vector3>();
		    List<Vector2> uvs = new List<Vector2>();
		    for (int i = 0; i < SegmentSubdivisionsLength; ++i)
		    {
		        // Vertices are stored row by row along the length, so grid point (i, j) has index
		        // i * SegmentSubdivisionsWidth + j.
		        for (int j = 0; j < SegmentSubdivisionsWidth; j++)
		        {
		            Vector3 vert = createVertex(i, j, cylinderRadius, laneid);
		            Vector2 uv = createUV(i, j);
		            verts.Add(vert);
		            uvs.Add(uv);
		        }
		    }

		    List<int> tris = new List<int>();
		    for (int i = 0; i < SegmentSubdivisionsLength - 1; ++i)
		    {
		        for (int j = 0; j < SegmentSubdivisionsWidth - 1; ++j)
		        {
		            // Each cell uses its corner p, the next column, and the same two points one
		            // row on. With width 4, cell (0,0) gives triangles (0,1,4) and (1,5,4).
		            int p = i * SegmentSubdivisionsWidth + j;
		            tris.Add(p);
		            tris.Add(p + 1);
		            tris.Add(p + SegmentSubdivisionsWidth);

		            tris.Add(p + 1);
		            tris.Add(p + SegmentSubdivisionsWidth + 1);
		            tris.Add(p + SegmentSubdivisionsWidth);
		        }
		    }

		    List<int> tris2 = new List<int>();
		    for (int i = 1; i < SegmentSubdivisionsWidth * 2; i++)
		    {
		        tris2.Add(0);
		        tris2.Add(i + 1);
		        tris2.Add(i);
		    }

			int[] trisWalls = null;
			// With walls on, the lane grid is submesh 0 with DefaultLaneMaterial and the walls are
			// submesh 1 with DefaultWallMaterial.
			if (ConstructWalls)
			{
				constructWalls(out trisWalls, ref verts, ref uvs, laneid);
			}


    Vector3[] vertArray = verts.ToArray();
    Vector2[] uvArray = uvs.ToArray();
    int[] trisArray = tris.ToArray();
    GameObject obj = new GameObject();
    obj.isStatic = false;
    obj.name = "Seg Template lane " + laneid;
    obj.layer = LayerMask.NameToLayer("Track"); 
    // Inactive because this object only serves as a pool template.
    obj.SetActive(false);
		    
		    Mesh mesh = new Mesh();
		    mesh.name = "lane template mesh";
		    mesh.Clear();

			if (ConstructWalls)
			{
				mesh.subMeshCount = 2;
			}
			else
			{
				mesh.subMeshCount = 1;
			}

			mesh.vertices = vertArray;
		    mesh.uv = uvArray;
		    mesh.SetTriangles(trisArray, 0);

			if (ConstructWalls)
			{
				mesh.SetTriangles(trisWalls, 1);
			}


		    obj.AddComponent("MeshFilter");
		    obj.AddComponent("MeshRenderer");
		    obj.AddComponent("TrackSegmentRuntime");

		    Rigidbody segRb = (Rigidbody) obj.AddComponent("Rigidbody");
		    segRb.isKinematic = true;

		    MeshFilter meshFilter = obj.GetComponent<MeshFilter>();
		    MeshRenderer meshRenderer = obj.GetComponent<MeshRenderer>();
		    meshRenderer.castShadows = false;
		    meshRenderer.receiveShadows = false;

		    // Bounds are recalculated before addCollider, which sizes the box from mesh.bounds.
		    mesh.RecalculateBounds();
            addCollider(mesh, obj);

		    mesh.RecalculateNormals();

		    meshFilter.mesh = mesh;

			if (ConstructWalls)
			{
				Material[] mats = new Material[2];
				mats[0] = DefaultLaneMaterial;
				mats[1] = DefaultWallMaterial;
				meshRenderer.sharedMaterials = mats;
			}
			else
			{
		    	meshRenderer.sharedMaterial = DefaultLaneMaterial;
			}
		    ret.Add(obj);
		}
	    return ret;
	}

    private Vector3 randomDebrisVertex()
	{
		float f = 5;
		// Each axis gets an independent uniform offset in [-5, 5].
		float x = UnityEngine.Random.Range(-f, f);
		float y = UnityEngine.Random.Range(-f, f);
		float z = UnityEngine.Random.Range(-f, f);
		
		return new Vector3(x, y, z);
	}
	
	/// <summary>
	/// Builds one inactive debris parent per lane. Each parent holds four separate jittered quads
	/// cut from a 3x3 grid over the same lane area.
	/// </summary>
	private List<GameObject> createSegmentExplodeGeometry()
	{
		int origSegL = SegmentSubdivisionsLength;
		int origSegW = SegmentSubdivisionsWidth;
		
		// createVertex and createUV read these fields, so they are overwritten for this build and
		// restored before returning.
		SegmentSubdivisionsLength = 3;
		SegmentSubdivisionsWidth = 3;
		
		List<GameObject> ret = new List<GameObject>();

	    float cylinderRadius = CylinderRadius;

	    for (int laneid = 0; laneid < 3; ++laneid)

        {
			// Grid point (1,1) is the middle of the 3x3 grid; the parent sits there and all piece
			// vertices are made relative to it.
			Vector3 position = createVertex(1,1, cylinderRadius, laneid);
			GameObject seg = new GameObject();

		    for (int i = 0; i < SegmentSubdivisionsLength - 1; ++i)
		    {
		        for (int j = 0; j < SegmentSubdivisionsWidth - 1; ++j)
		        {
		            List<Vector3> verts = new List<Vector3>();
		            List<Vector2> uvs = new List<Vector2>();
		            
		            Vector3 vert;
		            Vector2 uv;
					
					Vector3 bl = createVertex(i, j, cylinderRadius, laneid) - position;
					Vector3 tr = createVertex(i+1, j+1, cylinderRadius, laneid) - position;
					Vector3 center = Vector3.Lerp(bl, tr, 0.5f);
		            
		            // Builds the cell's four corners in the order (i,j), (i,j+1), (i+1,j),
		            // (i+1,j+1). They are made relative to the cell centre and moved randomly, so
		            // each piece is an irregular quad around its own origin.
		            for (int x = i; x < i + 2; ++x)
		            {
		                for (int y = j; y < j + 2; y++)
		                {
		                    vert = createVertex(x, y, cylinderRadius, laneid) - position - center;
							vert += randomDebrisVertex();
		                    uv = createUV(x, y);
		                    verts.Add(vert);
		                    uvs.Add(uv);
		                }
		            }
					
		            List<int> tris = new List<int>();
		            // These loops run exactly once, and the fixed indices (0,1,2) and (1,3,2)
		            // match the corner order above.
		            for (int x = i; x < i + 1; ++x)
		            {
		                for (int y = j; y < j + 1; ++y)
		                {
		                    int p = 0;
		                    tris.Add(p);
		                    tris.Add(p + 1);
		                    tris.Add(p + 2);
		                    
		                    tris.Add(p + 1);
		                    tris.Add(p + 2 + 1);
		                    tris.Add(p + 2);
		                }
		            }

											
		            Vector3[] vertArray = verts.ToArray();
		            Vector2[] uvArray = uvs.ToArray();
		            int[] trisArray = tris.ToArray();
		            
		            GameObject obj = new GameObject();
		            obj.isStatic = false;
		            obj.name = "Seg Template lane " + laneid;
		            obj.layer = LayerMask.NameToLayer("Debris"); 
		            obj.SetActive(true);
		            
		            Mesh mesh = new Mesh();
		            mesh.name = "lane template mesh";
		            mesh.Clear();
		            mesh.subMeshCount = 1;
		            
		            mesh.vertices = vertArray;
		            mesh.uv = uvArray;
		            mesh.SetTriangles(trisArray, 0);

					// Each piece sits at its cell centre inside the parent, which offsets the
					// centring of its vertices.
					obj.transform.localPosition = center;
		            
		            obj.AddComponent("MeshFilter");
		            obj.AddComponent("MeshRenderer"); 
		            obj.AddComponent("SegmentDebrisBit");
		
		            MeshFilter meshFilter = obj.GetComponent<MeshFilter>();
		            MeshRenderer meshRenderer = obj.GetComponent<MeshRenderer>();
		            meshRenderer.castShadows = false;
		            meshRenderer.receiveShadows = false;

		            mesh.RecalculateBounds();

		            mesh.RecalculateNormals();

		            meshFilter.mesh = mesh;

		            meshRenderer.sharedMaterial = DefaultLaneMaterial;
					obj.transform.parent = seg.transform;
				}
			}
		            

		    seg.transform.localPosition = position;
			seg.SetActive(false);
			seg.AddComponent("SegmentDebrisParent");
		    ret.Add(seg);
		}
		
		SegmentSubdivisionsLength = origSegL;
		SegmentSubdivisionsWidth = origSegW;
		
	    return ret;
	}

    /// <summary>
    /// Adds a trigger box matching the mesh bounds in the object's local space.
    /// </summary>
    private void addCollider(Mesh mesh, GameObject seg)
    {
        // add a collider

        seg.AddComponent("BoxCollider");
        BoxCollider boxCollider = seg.GetComponent<BoxCollider>();

        boxCollider.isTrigger = true;
		boxCollider.center = mesh.bounds.center;
        boxCollider.size = mesh.bounds.size;
    }

	public void getJumpProfileParams( TrackFeature.eJumpProfile prof, out float height, out float jumpbase )
	{
		// These defaults stand for any profile not listed in the switch: height 10 and jumpbase 0.
		height = 10;
		jumpbase = 0;
		switch( prof ) {
		case TrackFeature.eJumpProfile.HALF_SHORT:
			// The HALF profiles use a jumpbase of 0.5 and the FULL profiles 0; the SHORT profiles
			// use JumpHeightSmall and the TALL ones JumpHeightLarge.
			jumpbase = 0.5f;
			height = JumpHeightSmall;
			break;
		case TrackFeature.eJumpProfile.HALF_TALL:
			jumpbase = 0.5f;
			height = JumpHeightLarge;
			break;
		case TrackFeature.eJumpProfile.FULL_SHORT:
			jumpbase = 0.0f;
			height = JumpHeightSmall;
			break;
		case TrackFeature.eJumpProfile.FULL_TALL:
			jumpbase = 0.0f;
			height = JumpHeightLarge;
			break;
		}
	}
	

	public GameObject cloneTrackBaseGeometry( int laneid, Transform parent )
	{
		// Takes a segment from the pool for this lane and puts it under the given parent.
		GameObject obj = TrackSegmentPool.instance.GetSegment(laneid);
		obj.transform.parent = parent;
        return obj;
	}


    void Awake()
    {
		
        instance = this;
		
		// create the segment base geometry
		_segmentBaseGeometry = createSegmentBaseGeometry();
        _segmentExplodeGeometry = createSegmentExplodeGeometry();
        // The list index doubles as the lane id, so pool keys 0 to 2 match the lane ids used by
        // spawnSegments and DestroyGeometry.
        int index = 0;
        foreach( GameObject it in _segmentBaseGeometry )
        {
            // Each lane template carries its debris parent as a child and holds a reference to it,
            // so pooled copies come with their own debris.
            _segmentExplodeGeometry[index].transform.parent = it.transform;
            it.GetComponent<TrackSegmentRuntime>().Debris = _segmentExplodeGeometry[index].GetComponent<SegmentDebrisParent>();
            TrackSegmentPool.instance.PoolSegment(index, it);
            ++index;
        }
        
        if( OrbPrefab ) {
            PickupPool.instance.PoolPickup(PickupManager.ePickupType.ORB, OrbPrefab.gameObject);
        }

        // _currentShipData stays at its default when no GameConfig exists, and updateSpinSpeed
        // reads it.
        if (GameConfig.instance)
        {
            _currentShipData = GameConfig.instance.GetCurrentShipData();
        }
	    TrackSectionTemplate.InitAll();
    }

	/// <summary>
	/// Picks a random template from those whose difficulty is at or below the current track
	/// difficulty, after sorting them easiest first. Above difficulty 0 the lowest index, the
	/// easiest eligible template, is never picked.
	/// </summary>
	private TrackSectionTemplate getRandomTemplate()
	{
		if (_trackSectionTemplates.Count == 1)
		{
			return _trackSectionTemplates[0]; 
		}
		
		sortTemplates();
		
		List<TrackSectionTemplate> weighted = new List<TrackSectionTemplate>();
		
		foreach(TrackSectionTemplate t in _trackSectionTemplates)
		{
			if (t.Difficulty <= Game.instance.GetTrackDifficulty())
			{
				weighted.Add(t); 
			}
		}
		
		int firstIndex = 1;
		
		if (Game.instance.GetTrackDifficulty() == 0)
		{
			firstIndex = 0;
		}
		
        // The int overload of Random.Range excludes the upper bound. For example, with three
        // eligible templates at difficulty 2 it returns 1 or 2.
        int index = UnityEngine.Random.Range(firstIndex, weighted.Count);
        return weighted[index];
    }

	/// <summary>
	/// Keeps the current section template until segid passes _nextTemplateChange. For example,
	/// starting at segment 10 with NumSegments 8, segments 10 to 18 use it and 19 picks a new one.
	/// </summary>
	private TrackSectionTemplate getCurrentTemplate(int segid)
	{
		if (_currentTemplate == null)
		{
			_currentTemplate = getRandomTemplate(); 
			// _lastTemplateChange is the first segment id of the current section; spawnSegments
			// passes it on to the template.
			_lastTemplateChange = 0;
			_nextTemplateChange = segid + _currentTemplate.NumSegments; 
		}
		else if (segid > _nextTemplateChange)
		{
			_currentTemplate = getRandomTemplate(); 
			_lastTemplateChange = segid;
			_nextTemplateChange = segid + _currentTemplate.NumSegments; 
		}
		return _currentTemplate; 
    }

	private void spawnSegments (int segid, TrackSlot slot)
    {
		TrackSectionTemplate template = getCurrentTemplate(segid);
        // A segment's angle on the ring is its id times the segment size, so id 3 sits at 15
        // degrees.
        float beta = segid * SegmentSizeDegrees;

        for (int i = 0; i < 3; i++)
        {
			TrackSegmentRuntime runtime = template.ConfigSegmentGeometry(i, beta, segid, _lastTemplateChange);
			
			if (runtime)
			{
				runtime.Template = template;
				// Links each lane both ways to the same lane index in the previous slot, which
				// lets segments reach their neighbours.
				if (_lastSlot != null)
				{
					runtime.LastSeg = _lastSlot.LaneSegs[i];
					_lastSlot.LaneSegs[i].NextSeg = runtime;
				}
				slot.LaneSegs.Add(runtime);
				slot.segid = segid;
			}
        }
        _lastSlot = slot;
    }

	void sortTemplates()
	{
        _trackSectionTemplates.Sort((x, y) => x.Difficulty.CompareTo(y.Difficulty));	
	}

    void Start()
    {
        Reset();
    }

	/// <summary>
	/// Turns the accumulated angle into arc length at CylinderRadius; the sign follows _theta. For
	/// example, -36 degrees at radius 500 gives about -314.16.
	/// </summary>
	public float getDistanceTravelled()
	{
		return ( (float) _theta  / 360.0f ) * CylinderRadius * 2.0f * Mathf.PI;
	}

    /// <summary>
    /// Sets this frame's speed, rotates the track, recycles passed slots, then advances _theta.
    /// Recycling therefore uses the angle from before this frame's move.
    /// </summary>
    void AnimateTrack()
    {
        if (Game.instance && Game.instance.GameState != Game.eGameState.MENU)
        {
            updateSpinSpeed();
        }
        else if (MainMenu.instance != null)
        {
            _spinSpeed = MainMenu.instance.TrackSpeed;
        }   

        // C# % keeps the sign, so the angle lies between -360 and 360; AngleAxis accepts either.
        TrackCentre.rigidbody.rotation = Quaternion.AngleAxis((float)(_theta % 360), Vector3.up);


        float dt = Mathf.Abs((float) _theta) / SegmentSizeDegrees;
        // For example, with 72 slots and _theta = -12.5, dt is 2.5 and _currentSeg becomes 74. The
        // threshold below is then 3, so segments 0 to 2 are recycled as 72 to 74.
        _currentSeg = _numSegSlots + Mathf.FloorToInt(dt);


        //time-to-shift-new-segment-check
        
        List<TrackSlot> destroyList = new List<TrackSlot>();
        foreach( TrackSlot it in _slots ) {
			if( it.segid < _currentSeg - _numSegSlots + 1 ) {
				destroyList.Add(it);
				it.DestroyGeometry();
			}
		}
		// Removal happens in this second loop because changing _slots during the first foreach
		// would throw. Slots stay in ascending segid order, so replacements spawn in order and
		// link through _lastSlot.
		foreach( TrackSlot it in destroyList ) {
			TrackSlot ts = new TrackSlot();
			spawnSegments( it.segid + _numSegSlots, ts );
			_slots.Add( ts );
			
			_slots.Remove(it);
		}


        // The track only advances outside the menu state, or when no Game exists; in the menu the
        // speed is set but _theta holds still.
        if (Game.instance && Game.instance.GameState != Game.eGameState.MENU)
        {
            _theta += Time.deltaTime * -_spinSpeed;
        }
        else if (Game.instance == null)
        {

            _theta += Time.deltaTime * -_spinSpeed;

        }
    }

	/// <summary>
	/// Wraps _theta into [0, 360); for example, -30 becomes 330.
	/// </summary>
	public float getTheta()
	{
		float theta = (float) _theta % 360;
		if( theta < 0.0f ) {
			theta += 360.0f;
		}
		return theta;
	}

	/// <summary>
	/// Reads the values through instance. With the defaults, lanes 0, 1 and 2 give radii 450, 500
	/// and 550.
	/// </summary>
	public float GetLaneRadius( int laneid )
	{
		float radius = instance.CylinderRadius;
		float spacing = instance.LaneSpacing;
		return radius - spacing + (laneid * spacing);
	}

    public void updateTrackGaps( float theta )
    {
        foreach( TrackSlot it in _slots )
        {
			// Signed angle in [-180, 180] from the slot's lane 0 yaw to the opposite side of
			// theta. All three lanes get the same value, so each slot needs three lane entries.
			float beta = Mathf.DeltaAngle(it.LaneSegs[0].transform.eulerAngles.y, theta - 180.0f );
			it.LaneSegs[0].ThetaToShip = beta;
			it.LaneSegs[1].ThetaToShip = beta;
			it.LaneSegs[2].ThetaToShip = beta;
        }
    }
	
	/// <summary>
	/// Finds the slot whose lane 0 yaw lies within half a segment of beta - 180, and sets f to the
	/// position across it from 0 to 1. For example, a delta of -2.5 maps to 0 and +1.25 to 0.75. If
	/// no slot matches, it returns null with f = 0.
	/// </summary>
	public TrackSegmentRuntime getTrackFeatureAtPosition( float beta, int laneid, out float f )
	{
		float s = 0.0f;
		f = 0.0f;
		foreach( TrackSlot it in _slots )
		{
			float deltaTheta = Mathf.DeltaAngle( it.LaneSegs[0].transform.eulerAngles.y, beta - 180.0f );
			// The bounds are exclusive, so an angle exactly on a segment boundary matches neither
			// neighbouring slot.
			if( deltaTheta > SegmentSizeDegrees * -0.5f && deltaTheta < SegmentSizeDegrees * 0.5f ) {
				f = deltaTheta / SegmentSizeDegrees;
				f = f + 0.5f;
				return it.LaneSegs[laneid];
			} else {
				s += SegmentSizeDegrees;
			}
		}
		return null;
	}	

    void Update()
    {
        // The spin rotations are updated before AnimateTrack, so pickups read this frame's
        // rotation whatever the order of track updates.
        _orbSpinRot = Quaternion.AngleAxis(Time.time * OrbSpinSpeed, Vector3.back);
		_energyOrbSpinRot = Quaternion.AngleAxis(Time.time * EnergyOrbSpinSpeed, Vector3.back);
		_magnetSpinRot = Quaternion.AngleAxis(Time.time * MagnetSpinSpeed, Vector3.back);
		_shieldSpinRot = Quaternion.AngleAxis(Time.time * ShieldSpinSpeed, Vector3.back);
		_mineSpinRot = Quaternion.AngleAxis(Time.time * MineSpinSpeed, Vector3.back);
        AnimateTrack();
    }
}
