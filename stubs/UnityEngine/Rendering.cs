// Stand-ins for Unity's drawing types (the Unity engine is not here): they keep their values and
// draw nothing. Camera does the real projection math (perspective and orthographic).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FogMode { Linear = 1, Exponential, ExponentialSquared }
    public enum TextureFormat { Alpha8 = 1, ARGB4444, RGB24, RGBA32, ARGB32, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444, ETC_RGB4 = 34, RGBAFloat = 20 }
    public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, Default = 7, RGB565 = 4 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum CameraClearFlags { Skybox = 1, Color, SolidColor = 2, Depth, Nothing }
    public enum DepthTextureMode { None = 0, Depth = 1 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, orthographicSize = 5, depth;
        public bool orthographic;
        public int cullingMask = -1;
        public Rect rect = new Rect(0, 0, 1, 1);
        public Color backgroundColor;
        public CameraClearFlags clearFlags;
        public RenderTexture targetTexture;
        public float[] layerCullDistances = new float[32];
        public bool layerCullSpherical, useOcclusionCulling;
        public DepthTextureMode depthTextureMode;
        public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }

        public static Camera main { get { return Object.FindObjectsOfType<Camera>().Where(c => c.enabled && c.tag == "MainCamera").FirstOrDefault(); } }
        public static Camera current { get { return main; } }
        public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); } }

        public float pixelWidth { get { return rect.width * Screen.width; } }
        public float pixelHeight { get { return rect.height * Screen.height; } }
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } set { } }
        public float aspect { get { return pixelWidth / pixelHeight; } set { } }
        public void Render() { }
        public void SetReplacementShader(Shader shader, string replacementTag) { }
        public void ResetAspect() { }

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
        public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(ViewportToScreenPoint(p)); }
        public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3((s.x - rect.x * Screen.width) / pixelWidth, (s.y - rect.y * Screen.height) / pixelHeight, s.z); }
        public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * pixelWidth + rect.x * Screen.width, p.y * pixelHeight + rect.y * Screen.height, p.z); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3((p.x - rect.x * Screen.width) / pixelWidth, (p.y - rect.y * Screen.height) / pixelHeight, p.z); }
        public Ray ScreenPointToRay(Vector3 p)
        {
            if (orthographic) { var o = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)); return new Ray(o, transform.forward); }
            var far = ScreenToWorldPoint(new Vector3(p.x, p.y, 1));
            return new Ray(transform.position, far - transform.position);
        }
        public Ray ViewportPointToRay(Vector3 p) { return ScreenPointToRay(ViewportToScreenPoint(p)); }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
        public float mipMapBias { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; this.format = format; pixels = new Color[width * height]; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
        public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * width), (int)(v * height)); }
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
        public bool Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; return true; }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
        /// <summary>No image decoder here: the texture keeps its size and pixels; the bytes are only checked to be there.</summary>
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
        public byte[] EncodeToPNG() { return new byte[0]; }
        public void Compress(bool highQuality) { }
    }

    public class RenderTexture : Texture
    {
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public static RenderTexture active { get; set; }
        bool created;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
        public bool Create() { created = true; return true; }
        public void Release() { created = false; }
        public void DiscardContents() { }
        public bool IsCreated() { return created; }
        public static RenderTexture GetTemporary(int w, int h, int depth = 0) { return new RenderTexture(w, h, depth); }
        public static void ReleaseTemporary(RenderTexture t) { }
    }

    public class Shader : Object
    {
        public static int globalMaximumLOD { get; set; }
        public int maximumLOD { get; set; }
        public bool isSupported { get { return true; } }
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name) { return name.GetHashCode(); }
        static readonly Dictionary<string, object> globals = new Dictionary<string, object>();
        public static void SetGlobalFloat(string name, float v) { globals[name] = v; }
        public static void SetGlobalColor(string name, Color v) { globals[name] = v; }
        public static void SetGlobalVector(string name, Vector4 v) { globals[name] = v; }
        public static void SetGlobalTexture(string name, Texture v) { globals[name] = v; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; renderQueue = source.renderQueue; name = source.name; foreach (var kv in source.props) props[kv.Key] = kv.Value; }
        public Material(string contents) { }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; }
        public bool HasProperty(string name) { return true; }
        public void SetFloat(string name, float v) { props[name] = v; }
        public float GetFloat(string name) { object v; return props.TryGetValue(name, out v) ? (float)v : 0; }
        public void SetInt(string name, int v) { props[name] = (float)v; }
        public void SetColor(string name, Color v) { props[name] = v; }
        public Color GetColor(string name) { object v; return props.TryGetValue(name, out v) ? (Color)v : Color.white; }
        public void SetVector(string name, Vector4 v) { props[name] = v; }
        public Vector4 GetVector(string name) { object v; return props.TryGetValue(name, out v) ? (Vector4)v : Vector4.zero; }
        public void SetTexture(string name, Texture v) { props[name] = v; }
        public Texture GetTexture(string name) { object v; return props.TryGetValue(name, out v) ? (Texture)v : null; }
        public void SetTextureOffset(string name, Vector2 v) { }
        public void SetTextureScale(string name, Vector2 v) { }
        public void EnableKeyword(string k) { }
        public void DisableKeyword(string k) { }
        public void CopyPropertiesFromMaterial(Material m) { foreach (var kv in m.props) props[kv.Key] = kv.Value; }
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
        public int[] GetTriangles(int submesh) { return subMeshes[submesh]; }
        public int[] GetIndices(int submesh) { return subMeshes[submesh]; }
        public void Clear() { Clear(true); }
        public void Clear(bool keepVertexLayout) { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; uv1 = new Vector2[0]; uv2 = new Vector2[0]; colors = new Color[0]; subMeshes = new List<int[]> { new int[0] }; bounds = new Bounds(); }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateNormals() { normals = new Vector3[vertices.Length]; }
        public void Optimize() { }
        public void MarkDynamic() { }
        public void UploadMeshData(bool markNoLogerReadable) { }
    }

    public class MeshFilter : Component
    {
        Mesh _mesh;
        public Mesh sharedMesh { get { return _mesh; } set { _mesh = value; } }
        public Mesh mesh { get { return _mesh ?? (_mesh = new Mesh()); } set { _mesh = value; } }
    }

    public class Renderer : Component
    {
        bool _enabled = true;
        [SerializeField] Material[] _materials = new Material[0];
        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool castShadows { get; set; }
        public bool receiveShadows { get; set; }
        public bool isVisible { get { return _enabled && gameObject.activeInHierarchy; } }
        public int sortingOrder { get; set; }
        public int lightmapIndex { get; set; }
        public Material sharedMaterial { get { return _materials.FirstOrDefault(); } set { _materials = new[] { value }; } }
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
        public Material[] sharedMaterials { get { return _materials; } set { _materials = value ?? new Material[0]; } }
        public Material[] materials { get { return _materials; } set { _materials = value ?? new Material[0]; } }
        public Bounds bounds
        {
            get
            {
                var f = GetComponent<MeshFilter>(); var s = this as SkinnedMeshRenderer;
                var m = s != null ? s.sharedMesh : f != null ? f.sharedMesh : null;
                var b = m == null ? new Bounds() : m.bounds;
                return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(transform.lossyScale, b.size));
            }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
    public class LineRenderer : Renderer { public void SetPosition(int i, Vector3 p) { } public void SetVertexCount(int n) { } public void SetWidth(float a, float b) { } public void SetColors(Color a, Color b) { } }
    public class TrailRenderer : Renderer { }

    public class Projector : Behaviour
    {
        public Material material;
        public float nearClipPlane = 0.1f, farClipPlane = 100, fieldOfView = 30, aspectRatio = 1, orthographicSize = 10;
        public bool orthographic;
        public int ignoreLayers;
    }
    public enum LightType { Spot, Directional, Point }
    public class Light : Behaviour { public Color color; public float intensity = 1, range = 10; public LightType type; }

    public static class RenderSettings
    {
        public static bool fog;
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static float fogDensity, fogStartDistance, fogEndDistance = 300;
        public static Color fogColor, ambientLight;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool loop { get; set; }
        public float emissionRate { get; set; }
        public Color startColor { get; set; }
        public float startSize { get; set; }
        public bool playOnAwake { get; set; }
        public void Play() { isPlaying = true; }
        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
        public void Emit(int count) { }
    }
}
