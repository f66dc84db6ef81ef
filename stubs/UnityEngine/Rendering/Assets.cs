// Stand-in for Unity's rendering assets and components (Unity engine API): written from the game's calls.
// Nothing is drawn: assets and renderers keep the values the game sets and reads.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the values the game sets on textures, materials, meshes and renderers, while pixel,
    /// blit and draw calls do nothing. Materials store every property in one dictionary, and a
    /// renderer makes a default material the first time it is read.
    /// </summary>
    public class Texture : Object
    {
        public virtual int width { get; set; } = 4;
        public virtual int height { get; set; } = 4;
    }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        Color[] m_pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; m_pixels = new Color[width * height]; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        internal Texture2D() : this(4, 4) { }
        /// <summary>
        /// Nothing in this stub writes pixels (LoadImage and ReadPixels do nothing), so every read
        /// gives the default Color; coordinates out of range clamp to the edge.
        /// </summary>
        public Color GetPixel(int x, int y) { return m_pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void Apply() { }
        public void ReadPixels(Rect source, int destX, int destY) { }
    }

    public static class ImageConversion
    {
        /// <summary>No image decoder here: the texture keeps its size and reports success for non-empty data.</summary>
        public static bool LoadImage(Texture2D tex, byte[] data) { return data != null && data.Length > 0; }
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, RGB565 = 4, Default = 7 }
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
        internal RenderTexture() { }
        public static RenderTexture active { get; set; }
        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(width, height, depthBuffer); }
        public static void ReleaseTemporary(RenderTexture temp) { }
        public bool Create() { return true; }
        public void DiscardContents() { }
        public void Release() { }
    }

    /// <summary>Low-level graphics: nothing is drawn.</summary>
    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
        public static void ExecuteCommandBuffer(Rendering.CommandBuffer buffer) { }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        /// <summary>
        /// This stub returns a new shader for any name, unlike Unity, which returns null when no
        /// shader of that name is found.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name)
        {
            lock (s_ids) { if (!s_ids.TryGetValue(name, out int id)) s_ids[name] = id = s_ids.Count + 1; return id; }
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; name = source.name; foreach (var p in source.m_props) m_props[p.Key] = p.Value; }
        internal Material() { }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        /// <summary>
        /// A value set by name and one set by the id of that name are kept under different keys
        /// here, unlike Unity, where both reach one property.
        /// </summary>
        static string Key(int id) { return "#" + id; }
        public void SetColor(string n, Color v) { m_props[n] = v; }
        public void SetColor(int id, Color v) { m_props[Key(id)] = v; }
        public Color GetColor(string n) { return m_props.TryGetValue(n, out var v) ? (Color)v : Color.white; }
        public Color GetColor(int id) { return GetColor(Key(id)); }
        public void SetFloat(string n, float v) { m_props[n] = v; }
        public void SetFloat(int id, float v) { m_props[Key(id)] = v; }
        public float GetFloat(string n) { return m_props.TryGetValue(n, out var v) ? (float)v : 0f; }
        public float GetFloat(int id) { return GetFloat(Key(id)); }
        public void SetInt(string n, int v) { m_props[n] = (float)v; }
        public void SetTexture(string n, Texture v) { m_props[n] = v; }
        public void SetTexture(int id, Texture v) { m_props[Key(id)] = v; }
        public Texture GetTexture(string n) { return m_props.TryGetValue(n, out var v) ? (Texture)v : null; }
        public void SetVector(string n, Vector4 v) { m_props[n] = v; }
        public void SetTextureOffset(string n, Vector2 offset) { m_props[n + "_ST.offset"] = offset; }
    }

    public class Sprite : Object
    {
        internal Sprite() { }
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        public Vector2 pivot { get; internal set; }
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0f)); } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
        }
        /// <summary>
        /// pixelsPerUnit is ignored here, and bounds always uses 100 pixels per unit centred on
        /// zero, whatever the pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
    }

    public class Mesh : Object
    {
        public Mesh() { }
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; normals = new Vector3[0]; colors = new Color[0]; }
        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        public void SetTriangles(List<int> inTriangles, int submesh) { triangles = inTriangles.ToArray(); }
        public void SetTriangles(int[] inTriangles, int submesh) { triangles = (int[])inTriangles.Clone(); }
        public void SetNormals(List<Vector3> inNormals) { normals = inNormals.ToArray(); }
        /// <summary>
        /// The channel is ignored here, so every channel overwrites uv, unlike Unity, where channel
        /// 0 is uv and higher channels are separate sets.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) { uv = uvs.ToArray(); }
        public void SetColors(List<Color> inColors) { colors = inColors.ToArray(); }
        /// <summary>
        /// Every normal points up here, unlike Unity, which computes normals from the triangles.
        /// </summary>
        public void RecalculateNormals() { normals = new Vector3[vertices.Length]; for (int i = 0; i < normals.Length; i++) normals[i] = Vector3.up; }
    }

    public class MeshFilter : Component
    {
        Mesh m_mesh;
        public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; } }
        public Mesh mesh { get { return m_mesh ?? (m_mesh = new Mesh()); } set { m_mesh = value; } }
    }

    public class Renderer : Component, ICloneHook
    {
        Material[] m_materials;
        /// <summary>An instance keeps the prefab's materials (a manifest may list them).</summary>
        void ICloneHook.OnCloned(Component copy) { ((Renderer)copy).m_materials = m_materials == null ? null : (Material[])m_materials.Clone(); }
        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get { return m_materials ?? (m_materials = new[] { new Material { name = name } }); } set { m_materials = value; } }
        /// <summary>
        /// This returns the shared array itself, unlike Unity, which gives the renderer its own
        /// copies of the materials.
        /// </summary>
        public Material[] materials { get { return sharedMaterials; } set { m_materials = value; } }
        public Material sharedMaterial { get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; } set { sharedMaterials = new[] { value }; } }
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
        public bool receiveShadows { get; set; }
    }
    public class MeshRenderer : Renderer
    {
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
    }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2 }
    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public LightType type { get; set; } = LightType.Directional;
    }
    public class Projector : Behaviour
    {
        public Material material { get; set; }
    }

    public class ParticleSystem : Component
    {
        bool m_playing;
        public bool isPlaying { get { return m_playing; } }
        public void Play() { m_playing = true; }
        public void Play(bool withChildren) { m_playing = true; }
        public void Stop() { m_playing = false; }
        public void Stop(bool withChildren) { m_playing = false; }
        public void Pause() { m_playing = false; }
        public void Clear() { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }

    public struct RenderTargetIdentifier
    {
        readonly Texture m_texture;
        public RenderTargetIdentifier(Texture tex) { m_texture = tex; }
    }

    /// <summary>A command buffer: nothing is drawn, so commands are accepted and dropped.</summary>
    public class CommandBuffer
    {
        public string name { get; set; }
        public void Clear() { }
        public void SetRenderTarget(RenderTargetIdentifier rt) { }
        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex, int shaderPass) { }
    }
}
