/*
 * Describes one track feature covering a run of segments in a lane, and builds the scene objects
 * for each of its segments. ConfigSegmentGeometry resolves a side, clones base geometry through
 * TrackGenerator.instance, then hands off by Type to a per-type configurer that sets the segment's
 * type, side and shared material; ConfigSegmentPickups places orbs in the same way. Static
 * per-lane arrays remember the last feature handled in each lane, so RANDOM_FIRST scatter rolls
 * one side and reuses it while consecutive calls for that lane come from the same feature. Static
 * helpers place pickups and effects on a cylinder of CylinderRadius by rotating a point around
 * Vector3.left by a lane angle.
 */
using System;
using UnityEngine;

[Serializable]
public class TrackFeature
{
    public enum eType
    {
        BOOST
        ,BRIDGE
        ,SLOWZONE
        ,GAP
        ,JUMP
        ,ORB
        ,NONE
    };

    /// <summary>
    /// LEFT, CENTRE and RIGHT are values 0 to 2, so the casts of UnityEngine.Random.Range(0, 3)
    /// below, whose integer upper bound is exclusive, only ever yield those three sides.
    /// </summary>
    public enum eSide
    {
        LEFT
        , CENTRE
        , RIGHT
        , RANDOM
        , ALL
        , NONE
    }

    /// <summary>
    /// Static, so shared by every TrackFeature, and indexed by lane id, so lane ids must be 0 to 2.
    /// The Orbs pair is kept apart from the geometry pair so pickup sides and geometry sides are
    /// rolled and remembered independently.
    /// </summary>
    private static int[] LaneScatterSegOrbs = new int[3];
    private static int[] LaneScatterSeg = new int[3];
    private static TrackFeature[] LaneScatterSegFID = new TrackFeature[3];
    private static TrackFeature[] LaneScatterSegOrbsFID = new TrackFeature[3];

    public enum eGapType
    {
        CAN_GO_ON_WITH_INVINCIBILITY
        , DEFINITLY_NOT_THERE
    }

    public enum eJumpProfile
    {
        FULL_SHORT
        , FULL_TALL
        , HALF_SHORT
        , HALF_TALL
        , COUNT
    }

    public enum eSlowZoneType
    {
        SAFE_ZONE
        , SLOW_ZONE
    }
    public enum eScatterMode
    {
        RANDOM_ALL
        , RANDOM_FIRST
    }
    /// <summary>
    /// Links one segment to the feature it belongs to. The configuration methods read data.Parent,
    /// so they need an instance built with the two-argument constructor; the parameterless one
    /// leaves Parent null and Enabled false.
    /// </summary>
    public class SegmentInfo
    {
        public int ID;
        public bool Enabled;
        public TrackFeature Parent;

        public SegmentInfo(TrackFeature parent, int id)
        {
            ID = id;
            Enabled = true;
            Parent = parent;
        }

        public SegmentInfo()
        {
            Enabled = false;
        }
    }

    public int StartSegment;
    public int NumSegments = 1;
    /// <summary>
    /// Excluded from serialization, so after loading it stays null until assigned through
    /// ParentLane.
    /// </summary>
    [NonSerialized]
    private TrackLaneTemplate _parentLane;

    public TrackLaneTemplate ParentLane { get { return _parentLane; } set { _parentLane = value; } }

    public eType Type;
    public float PickupHeight;
    public eSide Side = eSide.RANDOM;
    public eGapType Gaptype;
    public eScatterMode ScatterMode;
    public eJumpProfile JumpProfile = eJumpProfile.HALF_SHORT;
    public eSlowZoneType SlowZoneType;

    /// <summary>
    /// Returns one past the last covered segment: StartSegment 4 with NumSegments 3 gives 7,
    /// covering segments 4, 5 and 6.
    /// </summary>
    public int getEndSegment()
    {
        return StartSegment + NumSegments;
    }


    /// <summary>
    /// The gap segment is activated so it exists for runtime checks, but its renderer is disabled
    /// so nothing is drawn; GapType is copied from the owning feature.
    /// </summary>
    private void ConfigSegmentGeometryGap(TrackSegmentRuntime segment, SegmentInfo data, eSide side)
    {
        segment.Type = eType.GAP;
        segment.GapType = data.Parent.Gaptype;
        segment.gameObject.SetActive(true);
        segment.renderer.enabled = false;
        Material mat = TrackGenerator.instance.GapMat;
        segment.GetComponent<MeshRenderer>().sharedMaterial = mat;
    }



    /// <summary>
    /// ALL shares the centre chevron material; any other side not listed keeps the left material
    /// set as the default.
    /// </summary>
    private void ConfigSegmentGeometryBoost(TrackSegmentRuntime segment, SegmentInfo boostdata, eSide side)
    {
        segment.Type = eType.BOOST;
        Material mat = TrackGenerator.instance.ChevronMatLeft; 
        switch (side)
        {
            case eSide.LEFT:
                 mat = TrackGenerator.instance.ChevronMatLeft;
                break;

            case eSide.CENTRE:
                 mat = TrackGenerator.instance.ChevronMatCentre;
                break;

            case eSide.RIGHT:
                 mat = TrackGenerator.instance.ChevronMatRight;
                break;
            case eSide.ALL:
                 mat = TrackGenerator.instance.ChevronMatCentre;
                break;
        }

        segment.GetComponent<MeshRenderer>().sharedMaterial = mat;
        segment.Side = side;
        segment.gameObject.SetActive(true);


    }

    /// <summary>
    /// Besides the material, this clones a jump pad effect under the segment. Its particle scale
    /// shrinks with lane id: lane 0 gives 1.35, lane 1 gives 1.175, lane 2 gives 1.0.
    /// </summary>
    private void ConfigSegmentGeometryJump(TrackSegmentRuntime segment, SegmentInfo jumpdata, eSide side, int laneid)
    {
        segment.Type = eType.JUMP;
        Material mat = TrackGenerator.instance.JumpMatLeft; 
        switch (side)
        {
            case eSide.LEFT:
                 mat = TrackGenerator.instance.JumpMatLeft;
                break;

            case eSide.CENTRE:
                 mat = TrackGenerator.instance.JumpMatCentre;
                break;

            case eSide.RIGHT:
                 mat = TrackGenerator.instance.JumpMatRight;
                break;

        }

        segment.GetComponent<MeshRenderer>().sharedMaterial = mat;
        segment.Side = side;
        segment.gameObject.SetActive(true);
        segment.JumpProfile = jumpdata.Parent.JumpProfile;
        // Must be set before getJumpPosition and getJumpRotation run below, since both read
        // segment.LaneID to find the lane angle.
        segment.LaneID = laneid;

        JumpPadEffect effect = CloneTool.Clone(TrackGenerator.instance.JumpEffect, segment.transform);
        float scale = Mathf.Lerp(1.35f, 1f, laneid / 2f);
        effect.ParticleScale = scale;
        effect.transform.localPosition = getJumpPosition(segment, side, 0.0f);
        effect.transform.localRotation = getJumpRotation(segment);
        effect.transform.localScale = Vector3.one;
        segment.Jumps.Add(effect.gameObject);

    }

    /// <summary>
    /// Fraction of a segment's angular size by which the jump effect is turned around the up axis;
    /// with SegmentSizeDegrees of 10 it sits 2.5 degrees along the track.
    /// </summary>
    const float jumpEffectOffset = 0.25f;

    /// <summary>
    /// Sides other than LEFT, CENTRE and RIGHT fall back to the left bridge material.
    /// </summary>
    private void ConfigSegmentGeometryBridge(TrackSegmentRuntime segment, SegmentInfo bridgedata, eSide side)
    {
        segment.Type = eType.BRIDGE;
        Material mat = TrackGenerator.instance.BridgeMatLeft; 
        switch (side)
        {
            case eSide.LEFT:
                 mat = TrackGenerator.instance.BridgeMatLeft;
                break;

            case eSide.CENTRE:
                 mat = TrackGenerator.instance.BridgeMatCentre;
                break;

            case eSide.RIGHT:
                 mat = TrackGenerator.instance.BridgeMatRight;
                break;

        }

        segment.GetComponent<MeshRenderer>().sharedMaterial = mat;
        segment.Side = side;
        segment.gameObject.SetActive(true);
    }

    /// <summary>
    /// SlowZoneType picks which material set applies, safe zone or slow zone, and the side picks
    /// the variant within that set.
    /// </summary>
    private void ConfigSegmentGeometrySlowZone(TrackSegmentRuntime segment, SegmentInfo slowzonedata, eSide side)
    {
        segment.Type = eType.SLOWZONE;
        segment.SlowZoneType = slowzonedata.Parent.SlowZoneType;
        Material mat = TrackGenerator.instance.SafeZoneMatLeft;


        if (slowzonedata.Parent.SlowZoneType == eSlowZoneType.SAFE_ZONE)
        {
            switch (side)
            {
                case eSide.LEFT:
                    mat = TrackGenerator.instance.SafeZoneMatLeft;
                    break;

                case eSide.CENTRE:
                    mat = TrackGenerator.instance.SafeZoneMatCentre;
                    break;

                case eSide.RIGHT:
                    mat = TrackGenerator.instance.SafeZoneMatRight;
                    break;

            }
        }
        else
        {
            switch (side)
            {
                case eSide.LEFT:
                    mat = TrackGenerator.instance.SlowZoneMatLeft;
                    break;

                case eSide.CENTRE:
                    mat = TrackGenerator.instance.SlowZoneMatCentre;
                    break;

                case eSide.RIGHT:
                    mat = TrackGenerator.instance.SlowZoneMatRight;
                    break;

            }
        }

        segment.GetComponent<MeshRenderer>().sharedMaterial = mat;
        segment.Side = side;
        segment.gameObject.SetActive(true);
    }




    /// <summary>
    /// Tilts a pickup to face the lane's angle on the cylinder. With StartTrackBeta 30 and
    /// LaneSpacing 20, lane 2 gives 30 - 40 = -10 degrees around Vector3.left.
    /// </summary>
    private static Quaternion getPickupRotation(TrackSegmentRuntime basesegment)
    {
        float angle = TrackGenerator.instance.StartTrackBeta - basesegment.LaneID * TrackGenerator.instance.LaneSpacing;
        return UnityEngine.Quaternion.AngleAxis(angle, Vector3.left);
    }



    /// <summary>
    /// Starts from the lane angle and shifts it by 70% of LaneStartAngle for RIGHT or of
    /// LaneEndAngle for LEFT; CENTRE gets no shift.
    /// </summary>
    private static Vector3 getPickupPosition(TrackSegmentRuntime basesegment, eSide side, float height)
    {
        float angle = TrackGenerator.instance.StartTrackBeta - basesegment.LaneID * TrackGenerator.instance.LaneSpacing;
        if (side == eSide.RIGHT)
        {
            angle += (TrackGenerator.instance.LaneStartAngle * 0.7f);
        }
        if (side == eSide.LEFT)
        {
            angle += (TrackGenerator.instance.LaneEndAngle * 0.7f);
        }

        float jumpheight = 0f;
        float arcangle = 0f;
        // A pickup on the same side as a jump is raised by the jump's height at the middle of the
        // segment, so it sits over the ramp rather than inside it.
        if (basesegment.Type == eType.JUMP && side == basesegment.Side)
        {
           jumpheight = basesegment.getJumpHeight(0.5f,out arcangle) ;
        }

        jumpheight += height;
        // The point starts at distance CylinderRadius minus height from the axis, so a larger
        // height moves the object toward the axis, away from the track surface.
        Vector3 startpos = new Vector3(0, 0, TrackGenerator.instance.CylinderRadius - jumpheight);
        startpos = Quaternion.AngleAxis(angle, Vector3.left) * startpos;
        startpos = Quaternion.AngleAxis(0f, Vector3.up) * startpos;
        return startpos;
    }


    /// <summary>
    /// Like getPickupPosition but with a 0.666 side factor, no jump height term, and an extra turn
    /// around the up axis by jumpEffectOffset of a segment.
    /// </summary>
    private static Vector3 getJumpPosition(TrackSegmentRuntime basesegment, eSide side, float height)
    {
        float angle = TrackGenerator.instance.StartTrackBeta - basesegment.LaneID * TrackGenerator.instance.LaneSpacing;
        if (side == eSide.RIGHT)
        {
            angle += (TrackGenerator.instance.LaneStartAngle * 0.666f);
        }
        if (side == eSide.LEFT)
        {
            angle += (TrackGenerator.instance.LaneEndAngle * 0.666f);
        }


        float jumpheight = 0f;
        jumpheight = height;
        Vector3 startpos = new Vector3(0, 0, TrackGenerator.instance.CylinderRadius - jumpheight);
        startpos = Quaternion.AngleAxis(angle, Vector3.left) * startpos;
        startpos = Quaternion.AngleAxis(TrackGenerator.instance.SegmentSizeDegrees * jumpEffectOffset, Vector3.up) * startpos;
        return startpos;
    }


    private static Quaternion getJumpRotation(TrackSegmentRuntime basesegment)
    {
        float angle = TrackGenerator.instance.StartTrackBeta - basesegment.LaneID * TrackGenerator.instance.LaneSpacing;
        return UnityEngine.Quaternion.AngleAxis(angle, Vector3.left);
    }

    /// <summary>
    /// Takes an orb from the pool, parents it to the segment and places it on a resolved side. If
    /// the pool has none, or the object lacks an Orb component, it prints and returns before
    /// touching HasOrb or the per-lane record.
    /// </summary>
    private static void ConfigSegmentOrbs(SegmentInfo data,TrackSegmentRuntime basesegment)
    {

       
        GameObject go =PickupPool.instance.GetPickup(PickupManager.ePickupType.ORB);
        if (go == null)
        {
            MonoBehaviour.print("No orbs available in pool");
            return ;
        }

        Orb orb = go.GetComponent<Orb>();

        if (orb == null)
        {
            MonoBehaviour.print("Corrupt orb");
            return ;
        }


        orb.ParentSeg = basesegment;
        orb.transform.parent = basesegment.transform;

        go.SetActive(true);

        // Rerolls only when this feature differs from the one last recorded for the lane. For a
        // feature spanning three segments of lane 1, the first call rolls, and the next two find
        // the feature recorded and reuse the roll.
        if (data.Parent.Side == eSide.RANDOM
            && data.Parent.ScatterMode == eScatterMode.RANDOM_FIRST
            && data.Parent != LaneScatterSegOrbsFID[basesegment.LaneID])
        {
            LaneScatterSegOrbs[basesegment.LaneID] = UnityEngine.Random.Range(0, 3);
        }

        eSide side;
        if (data.Parent.Side == eSide.RANDOM && data.Parent.ScatterMode == eScatterMode.RANDOM_FIRST)
        {
            side = (eSide)(LaneScatterSegOrbs[basesegment.LaneID]);
        }
        else if (data.Parent.Side == eSide.RANDOM && data.Parent.ScatterMode == eScatterMode.RANDOM_ALL)
        {
            side = (eSide)(UnityEngine.Random.Range(0, 3));
        }
        else
        {
            side = data.Parent.Side;
        }

        orb.transform.localPosition = getPickupPosition(basesegment, side, data.Parent.PickupHeight);
        orb.transform.localRotation = getPickupRotation(basesegment);
        orb.transform.localScale = Vector3.one;
        basesegment.HasOrb = true;
        // Recorded only after a successful placement, so a failed pool fetch does not count as
        // this feature's first segment.
        LaneScatterSegOrbsFID[basesegment.LaneID] = data.Parent;
        basesegment.Orbs.Add(go);

    }

    /// <summary>
    /// Mines, shields and magnets ignore any feature: each is cloned as a child of the segment,
    /// placed at height 0 on a side rolled fresh among the three, and added to the segment's
    /// matching list.
    /// </summary>
    public static void ConfigSegmentMine(TrackSegmentRuntime basesegment)
    {

        Mine m = CloneTool.Clone(TrackGenerator.instance.MinePrefab, basesegment.transform);
        basesegment.Mines.Add(m.gameObject);
        eSide side = (eSide)(UnityEngine.Random.Range(0, 3));
        m.transform.localRotation = getPickupRotation(basesegment);
        m.transform.localPosition = getPickupPosition(basesegment, side, 0);
        m.transform.localScale = Vector3.one;

    }

    public static void ConfigSegmentShield(TrackSegmentRuntime basesegment)
    {

        Shield shield = CloneTool.Clone(TrackGenerator.instance.ShieldPrefab, basesegment.transform);
        basesegment.Shields.Add(shield.gameObject);
        eSide side = (eSide)(UnityEngine.Random.Range(0, 3));
        shield.transform.localPosition = getPickupPosition(basesegment, side, 0);
        shield.transform.localScale = Vector3.one;
        shield.transform.localRotation = getPickupRotation(basesegment);

    }

    public static void ConfigSegmentMagnet(TrackSegmentRuntime basesegment)
    {

        Magnet mag = CloneTool.Clone(TrackGenerator.instance.MagnetPrefab, basesegment.transform);
        basesegment.Magnets.Add(mag.gameObject);
        eSide side = (eSide)(UnityEngine.Random.Range(0, 3));
        mag.transform.localPosition = getPickupPosition(basesegment, side, 0);
        mag.transform.localScale = Vector3.one;
        mag.transform.localRotation = getPickupRotation(basesegment);

    }

    /// <summary>
    /// Only ORB features place anything here; every other type leaves the segment unchanged.
    /// </summary>
    public void ConfigSegmentPickups(SegmentInfo data, TrackSegmentRuntime basesegment)
    {
        switch (data.Parent.Type)
        {


            case eType.ORB:
                ConfigSegmentOrbs(data,basesegment);
                break;

        }


       

    }



    /// <summary>
    /// Builds one segment of this feature in lane laneid, turned theta degrees around the up axis.
    /// The side is resolved before cloning, using the same per-lane scheme as orbs but with its own
    /// arrays. Types with no configurer, such as ORB and NONE, leave the clone's type, material and
    /// active state as cloneTrackBaseGeometry produced them.
    /// </summary>
    public TrackSegmentRuntime ConfigSegmentGeometry(SegmentInfo data,int laneid, float theta,int segid,int templateStartID)
    {


        if (data.Parent.Side == eSide.RANDOM 
            && data.Parent.ScatterMode == eScatterMode.RANDOM_FIRST 
            && data.Parent != LaneScatterSegFID[laneid])
        {
            LaneScatterSeg[laneid] = UnityEngine.Random.Range(0, 3);
        }

        eSide side;
        if (data.Parent.Side == eSide.RANDOM && data.Parent.ScatterMode == eScatterMode.RANDOM_FIRST)
        {
             side = (eSide)(LaneScatterSeg[laneid]);
        }
        else if (data.Parent.Side == eSide.RANDOM && data.Parent.ScatterMode == eScatterMode.RANDOM_ALL)
        {
             side = (eSide)(UnityEngine.Random.Range(0, 3));
        }
        else
        {
             side = data.Parent.Side;
        }

        TrackSegmentRuntime segment = TrackGenerator.instance.cloneTrackBaseGeometry(laneid ,TrackGenerator.instance.TrackCentre).GetComponent<TrackSegmentRuntime>();

        switch (data.Parent.Type)
        {
            case eType.BOOST:
                ConfigSegmentGeometryBoost(segment,data,side);
                break;

            case eType.GAP:
                ConfigSegmentGeometryGap(segment,data,side);
                break;
            case eType.SLOWZONE:
                ConfigSegmentGeometrySlowZone(segment, data, side);
                break;
            case eType.BRIDGE:
                ConfigSegmentGeometryBridge(segment,data,side);
                break;
            case eType.JUMP:
                ConfigSegmentGeometryJump(segment,data,side,laneid);
                break;
            
        }

        // Applied after the per-type configurer; the jump effect is placed in the segment's local
        // space, so moving the segment here carries it along.
        segment.transform.localPosition = Vector3.zero;
        segment.transform.localRotation = UnityEngine.Quaternion.AngleAxis(theta, Vector3.up);
       
        segment.LaneID = laneid;
        segment.TemplateStartID = templateStartID;
        segment.SegID = segid;
        // Recorded after use, so the next call for this lane rerolls only if it comes from a
        // different feature.
        LaneScatterSegFID[laneid] = data.Parent;
        return segment;
    }
}
