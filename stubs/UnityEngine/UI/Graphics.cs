// Stand-in for UnityEngine.UI's graphics (Graphic, MaskableGraphic, Text, Image, RawImage, VertexHelper, IMeshModifier,
// Outline; Unity engine UI API): written from the game's calls.
// Nothing is drawn: graphics keep their values (Text keeps `text` exactly, so tests read what the screen shows).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }

        /// <summary>Nothing is drawn, so there is no mesh to rebuild.</summary>
        public virtual void SetVerticesDirty() { }
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }

        /// <summary>Estimate: lines (explicit ones, wrapped at the rect's width at half the font size per narrow
        /// character and the full size per wide one) times the font size.</summary>
        public virtual float preferredHeight
        {
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                int lines = 0;
                foreach (string line in m_Text.Split('\n'))
                {
                    float w = 0f;
                    // Unity measures with the font's glyphs. Here 30 narrow characters at size 14
                    // in a 100-wide rect take 210 wide, so ceil(2.1) = 3 lines and a height of 42.
                    foreach (char ch in line) w += ch >= 0x2E80 ? m_FontSize : m_FontSize * 0.5f;
                    lines += width > 0f ? Math.Max(1, (int)Math.Ceiling(w / width)) : 1;
                }
                return lines * m_FontSize;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

        /// <summary>Sizes the rect to the sprite's rect.</summary>
        public override void SetNativeSize()
        {
            if (m_Sprite == null || rectTransform == null) return;
            Rect r = m_Sprite.rect;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(r.width, r.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public interface IMeshModifier
    {
        void ModifyMesh(Mesh mesh);
        void ModifyMesh(VertexHelper verts);
    }

    /// <summary>Collects vertices and triangles as a Graphic's mesh builder does; nothing is drawn from them.</summary>
    public class VertexHelper : IDisposable
    {
        readonly List<Vector3> m_Positions = new List<Vector3>();
        readonly List<Color> m_Colors = new List<Color>();
        readonly List<Vector2> m_Uv0S = new List<Vector2>();
        readonly List<int> m_Indices = new List<int>();

        /// <summary>
        /// The mesh is ignored, so the helper starts empty; Unity's starts with that mesh's
        /// vertices and triangles.
        /// </summary>
        public VertexHelper(Mesh m) { }

        public int currentVertCount { get { return m_Positions.Count; } }
        public void AddVert(Vector3 position, Color color, Vector2 uv0) { m_Positions.Add(position); m_Colors.Add(color); m_Uv0S.Add(uv0); }
        public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }
        /// <summary>Nothing is drawn, so the mesh is left as it is.</summary>
        public void FillMesh(Mesh mesh) { }
        public void Clear() { m_Positions.Clear(); m_Colors.Clear(); m_Uv0S.Clear(); m_Indices.Clear(); }
        public void Dispose() { Clear(); }
    }

    public abstract class BaseMeshEffect : UIBehaviour { }
    public class Shadow : BaseMeshEffect { }
    public class Outline : Shadow { }
}
