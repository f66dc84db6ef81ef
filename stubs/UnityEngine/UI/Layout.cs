// Stand-in for UnityEngine.UI's layout components and helpers (LayoutGroup and its kinds, LayoutRebuilder, LayoutUtility)
// and UnityEngine.RectOffset (Unity engine UI API): written from the game's calls.
// Layout groups keep their values; nothing is drawn, so no layout pass moves children.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ICloneHook
    {
        protected RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }

        void ICloneHook.OnCloned(Component copy)
        {
            ((LayoutGroup)copy).m_Padding = new RectOffset { left = m_Padding.left, right = m_Padding.right, top = m_Padding.top, bottom = m_Padding.bottom };
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        /// <summary>No layout pass runs (nothing is drawn): the children keep their rects.</summary>
        public virtual void SetLayoutVertical() { }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
    }

    public static class LayoutRebuilder
    {
        /// <summary>No layout pass runs (nothing is drawn): the rects keep their values.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    public static class LayoutUtility
    {
        /// <summary>A Text's estimated preferred height, else the rect's own height.</summary>
        public static float GetPreferredHeight(RectTransform rect)
        {
            if (rect == null) return 0f;
            Text t = rect.gameObject.GetComponentRaw(typeof(Text)) as Text;
            return t != null ? t.preferredHeight : rect.rect.height;
        }
    }
}
