// Stand-in for the Unity engine's rendering types (not the engine): inert Mesh, Material, Shader, textures, sprites, renderers, cameras and canvases that keep what is set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextAnchor { UpperLeft = 0, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    [Serializable]
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader here, while Unity's Shader.Find returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            foreach (var kv in source.props) props[kv.Key] = kv.Value;
        }
        public Shader shader { get; set; }
        public Color color { get => props.TryGetValue("_Color", out var v) && v is Color c ? c : Color.white; set => SetColor("_Color", value); }
        public Texture mainTexture { get => props.TryGetValue("_MainTex", out var v) ? v as Texture : null; set => SetTexture("_MainTex", value); }
        public void SetColor(string n, Color v) => props[n] = v;
        public void SetFloat(string n, float v) => props[n] = v;
        public void SetTexture(string n, Texture v) => props[n] = v;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        internal IntPtr nativePtr;
        public IntPtr GetNativeTexturePtr() => nativePtr;
    }

    // Pixels are kept only for what the game writes and reads back itself; images decode to their size.
    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }

        public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipmap, bool linear, IntPtr nativeTex)
            => new Texture2D(width, height, format, mipmap) { nativePtr = nativeTex };

        Color[] Pixels() => pixels ?? (pixels = new Color[Math.Max(0, width * height)]);
        /// <summary>
        /// A write outside the texture is dropped here, while Unity clamps or repeats the
        /// coordinate by the texture's wrap mode.
        /// </summary>
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels()[y * width + x] = c; }
        /// <summary>
        /// Pixels outside the texture read back as zero colours, where Unity reports the rectangle
        /// as out of bounds. After LoadImage all pixels also read zero, because nothing is decoded.
        /// </summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var p = Pixels();
            var r = new Color[Math.Max(0, blockWidth * blockHeight)];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    if (x + i >= 0 && y + j >= 0 && x + i < width && y + j < height) r[j * blockWidth + i] = p[(y + j) * width + x + i];
            return r;
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        // Nothing is rendered, so the screen reads back black.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int j = 0; j < (int)source.height; j++) for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, Color.black);
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        // Reads only the image size from a PNG or JPEG header.
        public bool LoadImage(byte[] data)
        {
            pixels = null;
            loaded = data;
            if (!ImageSize(data, out int w, out int h)) { width = height = 8; loaded = null; return false; }
            width = w; height = h;
            return true;
        }
        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47)
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF) { i++; continue; }
                byte m = d[i + 1];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = (d[i + 5] << 8) | d[i + 6]; w = (d[i + 7] << 8) | d[i + 8];
                    return true;
                }
                if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
                i += 2 + ((d[i + 2] << 8) | d[i + 3]);
            }
            return false;
        }
        // No encoder: a loaded image gives back the file it was loaded from, anything else no bytes.
        byte[] loaded;
        public byte[] EncodeToJPG() => pixels == null && loaded != null ? loaded : new byte[0];
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2[] uv
        {
            get
            {
                float tw = texture != null && texture.width > 0 ? texture.width : 1f, th = texture != null && texture.height > 0 ? texture.height : 1f;
                float x0 = rect.xMin / tw, x1 = rect.xMax / tw, y0 = rect.yMin / th, y1 = rect.yMax / th;
                return new[] { new Vector2(x0, y1), new Vector2(x1, y1), new Vector2(x0, y0), new Vector2(x1, y0) };
            }
        }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
    }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        Color[] cols = new Color[0];
        int[] tris = new int[0];
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public Color[] colors { get => (Color[])cols.Clone(); set => cols = (Color[])(value ?? new Color[0]).Clone(); }
        /// <summary>
        /// Indices are not checked against the vertices and bounds are not recalculated here, while
        /// Unity rejects out-of-range indices and recalculates bounds when triangles are assigned.
        /// </summary>
        public int[] triangles { get => (int[])tris.Clone(); set => tris = (int[])(value ?? new int[0]).Clone(); }
        /// <summary>
        /// These four properties hand out and keep the stored array itself, so editing it edits the
        /// mesh. Unity copies them, as the four above do.
        /// </summary>
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public Bounds bounds { get; set; }
        public void Clear() { verts = new Vector3[0]; uvs = new Vector2[0]; cols = new Color[0]; tris = new int[0]; normals = new Vector3[0]; tangents = new Vector4[0]; uv2 = new Vector2[0]; colors32 = new Color32[0]; bounds = default(Bounds); }
        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = default(Bounds); return; }
            Vector3 min = verts[0], max = verts[0];
            foreach (var v in verts) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
        // A flat mesh facing the camera.
        public void RecalculateNormals() { var n = new Vector3[verts.Length]; for (int i = 0; i < n.Length; i++) n[i] = Vector3.back; normals = n; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Gives the shared mesh itself, creating one only when none is set, while Unity's mesh
        /// getter first gives the filter its own copy.
        /// </summary>
        public Mesh mesh { get => sharedMesh ?? (sharedMesh = new Mesh()); set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        [NonSerialized] bool instanced;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set { mats = value == null ? new Material[0] : new[] { value }; instanced = false; } }
        // Like the engine, reading material gives this renderer its own copy the first time.
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; instanced = true; }
        }
        public Material[] materials { get { Instance(); return (Material[])mats.Clone(); } set { mats = (Material[])(value ?? new Material[0]).Clone(); instanced = true; } }
        void Instance()
        {
            if (instanced) return;
            instanced = true;
            for (int i = 0; i < mats.Length; i++) if (mats[i] != null) mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
        }
    }
    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class Camera : Behaviour
    {
        // The enabled camera tagged MainCamera, else the first enabled one.
        public static Camera main
        {
            get
            {
                // When no enabled camera is tagged MainCamera, Unity's Camera.main gives null
                // instead of falling back.
                Camera first = null;
                foreach (Camera c in Engine.ActiveComponents(typeof(Camera)))
                {
                    if (!c.enabled) continue;
                    if (c.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }
        public static Camera[] allCameras => Engine.ActiveComponents(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToArray();

        /// <summary>
        /// Cameras start orthographic here, while a new Unity camera is perspective.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public void Render() { }
        /// <summary>
        /// This is always sized from Screen, even with a targetTexture set, while Unity sizes it
        /// from the target texture then.
        /// </summary>
        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);

        // Orthographic projection: the view is 2*orthographicSize world units high, centred on the camera.
        float UnitsPerPixel => pixelRect.height == 0 ? 0f : 2f * orthographicSize / pixelRect.height;
        /// <summary>
        /// The point is always projected orthographically, even when orthographic is false, while
        /// Unity uses a perspective projection then.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Rect pr = pixelRect;
            float u = UnitsPerPixel;
            var local = new Vector3((p.x - pr.x - pr.width / 2f) * u, (p.y - pr.y - pr.height / 2f) * u, p.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Rect pr = pixelRect;
            float u = UnitsPerPixel;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            return u == 0 ? Vector3.zero : new Vector3(local.x / u + pr.x + pr.width / 2f, local.y / u + pr.y + pr.height / 2f, local.z);
        }
    }

    // Marks a screen-space canvas root: its RectTransform covers the screen, in pixels.
    public class Canvas : Behaviour { }

    public static class RectTransformUtility
    {
        // Screen-space canvases live in screen pixels; with a camera the point goes through it first.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam == null ? new Vector3(screenPoint.x, screenPoint.y, 0f) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            Vector3 p = rect.InverseTransformPoint(world);
            localPoint = new Vector2(p.x, p.y);
            return true;
        }
    }

    // Legacy immediate-mode GUI: nothing is drawn and no button is ever pressed.
    public static class GUI
    {
        public static bool Button(Rect position, string text) => false;
    }
}
