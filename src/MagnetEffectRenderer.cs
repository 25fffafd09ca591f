/*
 * Draws a magnet field effect as up to MaxLines short GL line segments streaming inward toward
 * MountPoint. Each frame, updateEffect fades a shared alpha toward 1 while the magnet pickup is
 * active and the ship is neither falling nor dead, and toward 0 otherwise. It also adds one new
 * line per frame until the pool is full and re-initialises lines that have finished. DrawGLLines
 * draws the in-use lines in MountPoint's space with the material alpha set from that fade, and
 * draws nothing once the fade reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class MagnetEffectRenderer : MonoBehaviour {

    public Transform MountPoint;
    public float Radius = 50f;
    public int MaxLines = 100;
    public float minLength = 2f;
    public float maxLength = 4f;
    public float MinAlpha = 0.1f;
    public float MaxAlpha = 0.8f;
    public float MinSpeed = 20f;
    public float MaxSpeed = 35f;
    public float MinDist = 0.3f;

    public Color MinShardColour = Color.white;
    public Color MaxShardColour = Color.blue;
    public ShipPhysics Ship;

    private List<ShardLine> _lines = new List<ShardLine>();

    /// <summary>
    /// One pooled line. InUse turns false when it reaches the centre region, and updateEffect then
    /// re-initialises it instead of allocating a new one.
    /// </summary>
    class ShardLine
    {
        public MagnetEffectRenderer Parent;
        float length;
        Vector3 direction;
        public Color colour = Color.white;

        public Vector3 p1 = Vector3.zero;
        public Vector3 p2 = Vector3.zero;
        float period = 1f;
        Vector3 p1add = Vector3.zero;
        public bool InUse = false;
        float f = 0;
        float radius = 0;

        /// <summary>
        /// Picks random colour, alpha, length and speed, and a direction yawed by up to 360 degrees
        /// and tilted by up to 20. Period is the time to cross the full radius: Radius 50 at speed
        /// 25 gives 2 s.
        /// </summary>
        public void Init()
        {
            radius = Parent.Radius;
            colour = Color.Lerp(Parent.MinShardColour, Parent.MaxShardColour, Random.Range(0f, 1f));
            colour.a = Random.Range(Parent.MinAlpha, Parent.MaxAlpha);
            length = Random.Range(Parent.minLength, Parent.maxLength);

            float theta = Random.Range(0, 360f);
            float phi = Random.Range(0f, 20f);
            float speed = Random.Range(Parent.MinSpeed, Parent.MaxSpeed);
            direction = Vector3.forward;

            direction = Quaternion.AngleAxis(theta, Vector3.up) * Quaternion.AngleAxis(phi, Vector3.left) * direction;
            period = Parent.Radius / speed;
            p1add = direction * length;

            f = 1;

            InUse = true;
        }

        /// <summary>
        /// f runs from 1 down to 0 over one period. p2 sits at that fraction of the radius, and p1
        /// trails one length closer to the centre. The line retires at f &lt;= MinDist, so with 0.3
        /// it lives for 70% of its period.
        /// </summary>
        public void Update()
        {
            f = Mathf.MoveTowards(f, 0, Time.deltaTime / period);

            p2 = direction * radius * f;
            p1 = p2 - p1add;

            if (f <= Parent.MinDist)
            {
                InUse = false;
            }
        }
    }

    private bool IsMagnetActive()
    {
       if(PickupManager.instance == null)
        {
            return false;
        }

        return !Ship.IsFalling() && !Ship.IsDead && PickupManager.instance.isMagnetActive();
    }

    private float _alpha = 0f;
    void updateEffect()
    {
        if (!IsMagnetActive())
        {
            // The fade takes 0.2 seconds either way, since it moves 5 units per second.
            _alpha = Mathf.MoveTowards(_alpha, 0, Time.deltaTime * 5);
        }
        else
        {
            _alpha = Mathf.MoveTowards(_alpha, 1, Time.deltaTime * 5);
        }

        if (_alpha < 0f)
        {
            return;
        }

        // Growing the pool by one line per frame staggers their start times, so lines don't all
        // retire together.
        if(_lines.Count < MaxLines)
        {
            ShardLine l = new ShardLine();
            l.Parent = this;
            l.Init();
            _lines.Add(l);
        }

        foreach (ShardLine l in _lines)
        {
            if(!l.InUse)
            {
                l.Init();
            }

            l.Update();
        }
    }

    public Material mat;

    public void DrawGLLines()
    {
        if (_alpha <= 0f)
        {
            return;
        }

        // Unit scale places the lines in the mount point's position and rotation while ignoring
        // its scale.
        Matrix4x4 localToWorldMatrix = Matrix4x4.TRS(MountPoint.position, MountPoint.rotation, Vector3.one);

        GL.PushMatrix();
        GL.MultMatrix(localToWorldMatrix);

        // The fade alpha is written into the material colour before SetPass so that the pass uses
        // it. Per-line colours come from GL.Color.
        Color c = mat.color;
        c.a = _alpha;
        mat.color = c;

        mat.SetPass(0);

        GL.Begin(GL.LINES);

        foreach (ShardLine l in _lines)
        {
            if (!l.InUse)
            {
                continue;
            }

            GL.Color(l.colour);
            GL.Vertex(l.p1);
            GL.Vertex(l.p2);
        }

        GL.End();
        GL.PopMatrix();
    }

    public static MagnetEffectRenderer instance = null;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        updateEffect();
    }
}
