// Stand-in for the Unity engine: rendering types (Camera, Renderer, Material, Shader, textures, meshes, fonts, Screen, GUI,
// Gizmos). Nothing is drawn: these hold their values; Camera converts between world, viewport and screen space.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2 }
    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13,
        PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ATC_RGB4 = 35, ATC_RGBA8 = 36,
        BGRA32 = 37, ETC2_RGB = 45, ETC2_RGBA1 = 46, ETC2_RGBA8 = 47
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 640 by 1136 pixels and never changes, while Unity reports the real
        /// window or display size; Camera.pixelRect and every screen conversion below scale by
        /// these.
        /// </summary>
        static int w = 640, h = 1136;
        public static int width { get { return w; } }
        public static int height { get { return h; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        public bool enabled { get; set; } = true;
        /// <summary>
        /// True whenever the renderer is enabled and its object is active, while Unity only reports
        /// true when some camera actually sees the renderer.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        /// <summary>
        /// Always a zero-size box at the transform's position, while Unity gives the world-space
        /// box around the rendered geometry.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; }
        }

        public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = value ?? new Material[0]; } }

        // Unity gives this renderer its own copies of its materials on first use.
        public Material material
        {
            get
            {
                var m = sharedMaterial;
                // The copy keeps the source's name, while Unity appends " (Instance)" to the name
                // of the material it instantiates.
                if (m != null && !m.instanced) { m = new Material(m) { instanced = true }; sharedMaterial = m; }
                return m;
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < shared.Length; i++)
                    if (shared[i] != null && !shared[i].instanced) shared[i] = new Material(shared[i]) { instanced = true };
                return (Material[])shared.Clone();
            }
            set { shared = value ?? new Material[0]; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh { get; set; } }

    public class MeshFilter : Component
    {
        Mesh meshField;
        public Mesh sharedMesh { get { return meshField; } set { meshField = value; } }
        public Mesh mesh
        {
            // Hands back the shared mesh itself and makes a new empty one only when none is set,
            // whereas Unity's mesh first duplicates an assigned shared mesh so that edits stay on
            // this filter.
            get { if (meshField == null) meshField = new Mesh(); return meshField; }
            set { meshField = value; }
        }
    }

    public sealed class Mesh : Object
    {
        int[][] subMeshes = { new int[0] };

        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public Bounds bounds { get; set; }
        public int[] triangles { get { return subMeshes[0]; } set { subMeshes = new[] { value ?? new int[0] }; } }

        public int subMeshCount
        {
            get { return subMeshes.Length; }
            set { Array.Resize(ref subMeshes, Math.Max(1, value)); for (int i = 0; i < subMeshes.Length; i++) subMeshes[i] = subMeshes[i] ?? new int[0]; }
        }

        public void SetTriangles(int[] triangles, int submesh) { if (submesh >= subMeshes.Length) subMeshCount = submesh + 1; subMeshes[submesh] = triangles ?? new int[0]; }

        public void Clear() { Clear(true); }

        /// <summary>
        /// keepVertexLayout is ignored, so every array and the bounds are emptied either way,
        /// whereas in Unity true keeps the vertex attribute layout while clearing the data.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; uv2 = new Vector2[0];
            colors = new Color[0]; colors32 = new Color32[0]; subMeshes = new[] { new int[0] }; bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            foreach (var tris in subMeshes)
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    var f = Vector3.Cross(vertices[tris[i + 1]] - vertices[tris[i]], vertices[tris[i + 2]] - vertices[tris[i]]);
                    n[tris[i]] += f; n[tris[i + 1]] += f; n[tris[i + 2]] += f;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }

    }

    /// <summary>
    /// Find here makes a new Shader object for any non-empty name, while Unity gives null for a
    /// shader it cannot find; isSupported is always true, whereas Unity checks the graphics
    /// hardware.
    /// </summary>
    public class Shader : Object
    {
        static readonly HashSet<string> keywords = new HashSet<string>();

        // Shaders are built into the player: Find gives one by that name.
        public static Shader Find(string name) { return string.IsNullOrEmpty(name) ? null : new Shader { name = name }; }
        public static void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool isSupported { get { return true; } }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        internal bool instanced;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (var p in source.values) values[p.Key] = p.Value;
        }

        /// <summary>
        /// The string only becomes the name and no shader is set, whereas Unity's obsolete
        /// constructor compiled it as shader source.
        /// </summary>
        public Material(string contents) { name = contents; }

        internal override Object CloneAsset() { return new Material(this); }

        public Shader shader { get; set; }
        /// <summary>
        /// Stays -1 unless it is set, while Unity's getter gives the shader's queue for a material
        /// that has not overridden it.
        /// </summary>
        public int renderQueue { get; set; } = -1;

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        T Get<T>(string key, T fallback) { object v; return values.TryGetValue(key, out v) && v is T ? (T)v : fallback; }

        public void SetTexture(string propertyName, Texture texture) { values[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
        public void SetFloat(string propertyName, float value) { values[propertyName] = value; }
        public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
        public void SetInt(string propertyName, int value) { values[propertyName] = (float)value; }
        public void SetColor(string propertyName, Color color) { values[propertyName] = color; }
        public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
        public void EnableKeyword(string keyword) { values["#" + keyword] = true; }
        public void DisableKeyword(string keyword) { values.Remove("#" + keyword); }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }

        public TextureFormat format { get; private set; }

        Color32[] Pixels { get { if (pixels == null || pixels.Length != width * height) pixels = new Color32[width * height]; return pixels; } }

        /// <summary>
        /// Unity uploads pixel changes to the GPU in Apply; these do nothing here, and both flags
        /// are ignored.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public bool Resize(int width, int height) { this.width = width; this.height = height; pixels = null; return true; }

        // Reads the size from a PNG or JPEG header; the pixels stay blank (no image decoder here).
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ImageSize(data, out w, out h))
            {
                // Unity also falls back to 8 by 8 on data it cannot read but fills that texture
                // with a placeholder image; here the pixels stay blank.
                width = height = 8;
                pixels = null;
                return false;
            }
            width = w; height = h; pixels = null;
            return true;
        }

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    int marker = d[i + 1], len = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }

        // A real PNG of the texture's pixels (RGBA, rows bottom-up as Unity stores them).
        public byte[] EncodeToPNG()
        {
            var p = Pixels;
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++) { var c = p[y * width + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var ihdr = new byte[13];
            Put(ihdr, 0, width); Put(ihdr, 4, height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Put(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4]; Put(len, 0, data.Length); s.Write(len, 0, 4);
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var c = new byte[4]; Put(c, 0, (int)~crc); s.Write(c, 0, 4);
        }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
        public void Release() { }
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public Material material { get; set; }
        /// <summary>
        /// Always true here, while Unity reports whether the font asset is set to dynamic.
        /// </summary>
        public bool dynamic { get { return true; } }
    }

    public sealed class GUISkin : ScriptableObject { public Font font { get; set; } }

    public class GUIElement : Behaviour { }

    public sealed class GUIText : GUIElement
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public Color color { get; set; } = Color.white;
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public Material material { get; set; }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public Color color { get; set; } = Color.white;
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
    }

    public sealed class Camera : Behaviour
    {
        public Camera() { }

        public static Camera main
        {
            get
            {
                foreach (var g in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    var c = g.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        /// <summary>
        /// Always null: Unity only gives a camera here while one is rendering, which never happens
        /// in this stub.
        /// </summary>
        public static Camera current { get { return null; } }

        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (Camera c in FindObjectsOfType(typeof(Camera))) if (c.enabled) list.Add(c);
                return list.ToArray();
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public TransparencySortMode transparencySortMode { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        float? aspectSet;
        Matrix4x4? projectionSet;

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }

        public float aspect
        {
            get { return aspectSet ?? (pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f); }
            set { aspectSet = value; }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (projectionSet.HasValue) return projectionSet.Value;
                if (orthographic)
                    return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            set { projectionSet = value; }
        }

        // Camera space looks down -z (OpenGL convention), as Unity's worldToCameraMatrix.
        public Matrix4x4 worldToCameraMatrix
        {
            get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
        }

        public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var eye = worldToCameraMatrix.MultiplyPoint(position);
            var clip = projectionMatrix * new Vector4(eye.x, eye.y, eye.z, 1f);
            float w = clip.w == 0f ? 1f : clip.w;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -eye.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var inv = projectionMatrix.inverse;
            float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f;
            var near = inv * new Vector4(nx, ny, -1f, 1f);
            var far = inv * new Vector4(nx, ny, 1f, 1f);
            Vector3 a = (Vector3)near / near.w, b = (Vector3)far / far.w;
            float t = (b.z - a.z) == 0f ? 0f : (-position.z - a.z) / (b.z - a.z);
            var eye = a + (b - a) * t;
            return cameraToWorldMatrix.MultiplyPoint(eye);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        public Vector3 ViewportToScreenPoint(Vector3 p)
        {
            var r = pixelRect;
            return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p)
        {
            var r = pixelRect;
            return new Vector3(r.width == 0f ? 0f : (p.x - r.x) / r.width, r.height == 0f ? 0f : (p.y - r.y) / r.height, p.z);
        }

        public Ray ViewportPointToRay(Vector3 p)
        {
            var origin = ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            var far = ViewportToWorldPoint(new Vector3(p.x, p.y, farClipPlane));
            return new Ray(origin, far - origin);
        }

        public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }

    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }
        public static GUISkin skin { get; set; }
        /// <summary>
        /// Always false because no input reaches it, while Unity returns true on the frame the
        /// button is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
        public static bool Button(Rect position, Texture image) { return false; }
        public static void Label(Rect position, string text) { }
        public static void Box(Rect position, string text) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawRay(Ray r) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
