// Stand-in for UnityEngine's physics as the scripts use it: box colliders and kinematic rigidbodies,
// Physics.Raycast against the boxes, and trigger enter between overlapping boxes (tested in
// PlayerLoop each fixed step). Written from the scripts' calls, not from Unity's code.
namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public struct Ray
    {
        Vector3 _direction;
        public Vector3 origin;
        public Vector3 direction { get => _direction; set => _direction = value.normalized; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; _direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal Vector3 worldCenter, extents;
        internal float radius;
        internal Vector3[] axes = new Vector3[3];

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody rb) return rb;
                return null;
            }
        }

        internal Rigidbody body;
        internal virtual void Prepare() => body = attachedRigidbody;

        static float Get(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        // Separating-axis test of two oriented boxes: the three face axes of each, then their nine cross products.
        internal bool Overlaps(Collider other)
        {
            Vector3 d = other.worldCenter - worldCenter;
            if (d.sqrMagnitude > (radius + other.radius) * (radius + other.radius)) return false;
            var r = new float[3, 3];
            var abs = new float[3, 3];
            var t = new float[3];
            for (int i = 0; i < 3; i++)
            {
                t[i] = Vector3.Dot(d, axes[i]);
                for (int j = 0; j < 3; j++)
                {
                    r[i, j] = Vector3.Dot(axes[i], other.axes[j]);
                    abs[i, j] = Mathf.Abs(r[i, j]) + 1e-6f;
                }
            }
            for (int i = 0; i < 3; i++)
            {
                float rb = Get(other.extents, 0) * abs[i, 0] + Get(other.extents, 1) * abs[i, 1] + Get(other.extents, 2) * abs[i, 2];
                if (Mathf.Abs(t[i]) > Get(extents, i) + rb) return false;
                float ra = Get(extents, 0) * abs[0, i] + Get(extents, 1) * abs[1, i] + Get(extents, 2) * abs[2, i];
                if (Mathf.Abs(t[0] * r[0, i] + t[1] * r[1, i] + t[2] * r[2, i]) > ra + Get(other.extents, i)) return false;
            }
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    int i1 = (i + 1) % 3, i2 = (i + 2) % 3, j1 = (j + 1) % 3, j2 = (j + 2) % 3;
                    float ra = Get(extents, i1) * abs[i2, j] + Get(extents, i2) * abs[i1, j];
                    float rb = Get(other.extents, j1) * abs[i, j2] + Get(other.extents, j2) * abs[i, j1];
                    if (Mathf.Abs(t[i2] * r[i1, j] - t[i1] * r[i2, j]) > ra + rb) return false;
                }
            return true;
        }

        internal bool Raycast(Ray ray, out float distance)
        {
            float near = 0f, far = float.MaxValue;
            distance = 0f;
            Vector3 delta = worldCenter - ray.origin;
            for (int i = 0; i < 3; i++)
            {
                float e = Vector3.Dot(axes[i], delta), f = Vector3.Dot(axes[i], ray.direction), ext = Get(extents, i);
                if (Mathf.Abs(f) < 1e-6f)
                {
                    if (Mathf.Abs(e) > ext) return false;
                    continue;
                }
                float t1 = (e - ext) / f, t2 = (e + ext) / f;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
                if (near > far) return false;
            }
            // A ray that starts inside the box clips near to 0, so it hits at distance 0 in this
            // stub, while Unity's Physics.Raycast does not report a collider the ray starts
            // inside.
            distance = near;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override void Prepare()
        {
            base.Prepare();
            Quaternion rot = transform.rotation;
            Vector3 scale = transform.lossyScale;
            worldCenter = transform.TransformPoint(center);
            extents = new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z)) * 0.5f;
            axes[0] = rot * Vector3.right;
            axes[1] = rot * Vector3.up;
            axes[2] = rot * Vector3.forward;
            radius = extents.magnitude;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            foreach (var c in PlayerLoop.LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                c.Prepare();
                if (c.Raycast(ray, out float d) && d <= maxDistance && (hitInfo.collider == null || d < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = c, distance = d };
            }
            return hitInfo.collider != null;
        }
    }
}
