// Stand-in for UnityEngine's rendering types: plain holders that keep what the scripts set
// (renderers, meshes with bounds from their vertices, materials, shaders, textures, particle
// systems, GL), and a Camera with real perspective math for screen points. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, Depth = 3, Nothing = 4 }

    public class Texture : Object { }
    /// <summary>
    /// The width and height are ignored in this stub, unlike Unity, which gives the texture that
    /// size.
    /// </summary>
    public class Texture2D : Texture { public Texture2D(int width, int height) { } }
    public class RenderTexture : Texture { public RenderTexture(int width, int height, int depth) { } }

    public class Shader : Object
    {
        public static readonly Dictionary<string, float> globals = new Dictionary<string, float>();
        /// <summary>
        /// Any name gives a new Shader in this stub, even one that does not exist, unlike Unity,
        /// where Shader.Find returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static void SetGlobalFloat(string propertyName, float value) => globals[propertyName] = value;
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
        /// <summary>
        /// The shader argument is dropped in this stub, while Unity keeps it as the material's
        /// shader.
        /// </summary>
        public Material(Shader shader) { }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetFloat(string name, float value) => _properties[name] = value;
        public void SetColor(string name, Color value) => _properties[name] = value;
        public Color GetColor(string name) => _properties.TryGetValue(name, out var v) ? (Color)v : Color.white;
        public void SetTexture(string name, Texture value) => _properties[name] = value;
        public Texture GetTexture(string name) => _properties.TryGetValue(name, out var v) ? (Texture)v : null;
        public bool SetPass(int pass) => true;
    }

    public class Mesh : Object
    {
        readonly List<int[]> _triangles = new List<int[]>();
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Bounds bounds;
        public int subMeshCount { get => _triangles.Count; set { while (_triangles.Count < value) _triangles.Add(new int[0]); } }
        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; _triangles.Clear(); }
        public void SetTriangles(int[] triangles, int submesh) { subMeshCount = submesh + 1; _triangles[submesh] = triangles; }
        /// <summary>
        /// This does nothing in this stub, unlike Unity, which computes normals from the triangles.
        /// </summary>
        public void RecalculateNormals() { }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (var v in vertices)
            {
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        Material[] _materials = new Material[1];
        public bool enabled = true;
        public bool castShadows = true;
        public bool receiveShadows = true;
        public Material sharedMaterial { get => _materials.Length > 0 ? _materials[0] : null; set => _materials = new[] { value }; }
        public Material[] sharedMaterials { get => _materials; set => _materials = value; }
        public Material material
        {
            get => sharedMaterial ?? (sharedMaterial = new Material(Shader.Find("Diffuse")));
            set => sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;
        public float startSize = 1f;
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;
        public float fieldOfView = 60f;

        public static Camera main
        {
            get
            {
                foreach (var root in PlayerLoop.roots.ToArray())
                    foreach (var cam in root.GetComponentsInChildren<Camera>())
                        if (cam.enabled && cam.tag == "MainCamera") return cam;
                return null;
            }
        }

        Vector3 ViewDirection(Vector3 screen)
        {
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
            return new Vector3((screen.x / Screen.width * 2f - 1f) * tan * aspect, (screen.y / Screen.height * 2f - 1f) * tan, 1f);
        }

        public Ray ScreenPointToRay(Vector3 position) => new Ray(transform.position, transform.rotation * ViewDirection(position));
        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + transform.rotation * (ViewDirection(position) * position.z);
    }

    public static class GL
    {
        public const int LINES = 1;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void MultMatrix(Matrix4x4 m) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
    }
}
