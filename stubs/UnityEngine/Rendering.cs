// Stand-ins for Unity's drawing types (the Unity engine is not here): they keep their values and
// draw nothing. Camera does the real projection math (perspective and orthographic).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FogMode { Linear = 1, Exponential, ExponentialSquared }
    public enum TextureFormat { Alpha8 = 1, ARGB4444, RGB24, RGBA32, ARGB32, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444, ETC_RGB4 = 34, RGBAFloat = 20 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, orthographicSize = 5;
        public bool orthographic;
        public int cullingMask = -1;
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture;
        public float[] layerCullDistances = new float[32];

        public static Camera main { get { return Object.FindObjectsOfType<Camera>().Where(c => c.enabled && c.tag == "MainCamera").FirstOrDefault(); } }

        public float pixelWidth { get { return rect.width * Screen.width; } }
        public float pixelHeight { get { return rect.height * Screen.height; } }
        /// <summary>
        /// Assigning aspect is ignored here, and the ratio always comes from the pixel size, unlike
        /// Unity, where an assigned aspect holds until ResetAspect.
        /// </summary>
        public float aspect { get { return pixelWidth / pixelHeight; } set { } }
        public void Render() { }
        public void SetReplacementShader(Shader shader, string replacementTag) { }

        // Camera space: x right, y up, z forward; half extents of the view at distance z.
        Vector2 HalfSize(float z)
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
            return new Vector2(h * aspect, h);
        }
        Vector2 ToNdc(Vector3 screen) { return new Vector2((screen.x - rect.x * Screen.width) / pixelWidth * 2 - 1, (screen.y - rect.y * Screen.height) / pixelHeight * 2 - 1); }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var n = ToNdc(p); var h = HalfSize(p.z);
            return transform.position + transform.rotation * new Vector3(n.x * h.x, n.y * h.y, p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            var h = HalfSize(local.z);
            if (h.x == 0 || h.y == 0) return new Vector3(0, 0, local.z);
            return new Vector3((local.x / h.x + 1) / 2 * pixelWidth + rect.x * Screen.width, (local.y / h.y + 1) / 2 * pixelHeight + rect.y * Screen.height, local.z);
        }
        public Ray ScreenPointToRay(Vector3 p)
        {
            if (orthographic) { var o = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)); return new Ray(o, transform.forward); }
            var far = ScreenToWorldPoint(new Vector3(p.x, p.y, 1));
            return new Ray(transform.position, far - transform.position);
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public int anisoLevel { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
        /// <summary>No image decoder here: the texture keeps its size and pixels; the bytes are only checked to be there.</summary>
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
        public void Compress(bool highQuality) { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public void DiscardContents() { }
    }

    public class Shader : Object
    {
        public static int globalMaximumLOD { get; set; }
        /// <summary>
        /// Any name gives a new Shader here, unlike Unity, which returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; renderQueue = source.renderQueue; name = source.name; foreach (var kv in source.props) props[kv.Key] = kv.Value; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetFloat(string name, float v) { props[name] = v; }
        public float GetFloat(string name) { object v; return props.TryGetValue(name, out v) ? (float)v : 0; }
        public void SetColor(string name, Color v) { props[name] = v; }
        public Color GetColor(string name) { object v; return props.TryGetValue(name, out v) ? (Color)v : Color.white; }
        public void SetTexture(string name, Texture v) { props[name] = v; }
        public Texture GetTexture(string name) { object v; return props.TryGetValue(name, out v) ? (Texture)v : null; }
    }

    public class Mesh : Object
    {
        List<int[]> subMeshes = new List<int[]> { new int[0] };
        public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
        public Vector4[] tangents = new Vector4[0];
        public Vector2[] uv = new Vector2[0], uv1 = new Vector2[0], uv2 = new Vector2[0];
        public Color[] colors = new Color[0];
        public Color32[] colors32 = new Color32[0];
        public Bounds bounds;
        public int vertexCount { get { return vertices.Length; } }
        public int[] triangles { get { return subMeshes.SelectMany(s => s).ToArray(); } set { subMeshes = new List<int[]> { value ?? new int[0] }; } }
        public int subMeshCount
        {
            get { return subMeshes.Count; }
            set { while (subMeshes.Count < value) subMeshes.Add(new int[0]); if (value >= 1 && subMeshes.Count > value) subMeshes.RemoveRange(value, subMeshes.Count - value); }
        }
        public void SetTriangles(int[] tris, int submesh) { subMeshCount = Math.Max(subMeshCount, submesh + 1); subMeshes[submesh] = tris ?? new int[0]; }
        public void Clear() { Clear(true); }
        /// <summary>
        /// tangents and colors32 survive Clear in this stub, while Unity's Clear removes all vertex
        /// data.
        /// </summary>
        public void Clear(bool keepVertexLayout) { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; uv1 = new Vector2[0]; uv2 = new Vector2[0]; colors = new Color[0]; subMeshes = new List<int[]> { new int[0] }; bounds = new Bounds(); }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    public class MeshFilter : Component
    {
        Mesh _mesh;
        public Mesh sharedMesh { get { return _mesh; } set { _mesh = value; } }
        /// <summary>
        /// The getter hands back the shared mesh itself, so edits reach every filter sharing it,
        /// unlike Unity, which duplicates a shared mesh on first access.
        /// </summary>
        public Mesh mesh { get { return _mesh ?? (_mesh = new Mesh()); } set { _mesh = value; } }
    }

    public class Renderer : Component
    {
        bool _enabled = true;
        [SerializeField] Material[] _materials = new Material[0];
        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool isVisible { get { return _enabled && gameObject.activeInHierarchy; } }
        public Material sharedMaterial { get { return _materials.FirstOrDefault(); } set { _materials = new[] { value }; } }
        /// <summary>
        /// This returns the shared material itself, so changes reach every renderer that uses it,
        /// unlike Unity, which gives this renderer its own copy on first access.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class Projector : Behaviour
    {
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static float fogDensity, fogStartDistance, fogEndDistance = 300;
    }

    public class ParticleSystem : Component { }
}
