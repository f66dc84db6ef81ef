// Stand-in for UnityEngine.UI's interactive components (Selectable, Button, Toggle, Slider, Scrollbar, InputField,
// ScrollRect; Unity engine UI API): written from the game's calls.
// They keep their values and raise their events; the pointer path (Button.OnPointerClick) honours `interactable`,
// a direct onClick.Invoke() does not (as in Unity).
using System;
using UnityEngine.Events;
#pragma warning disable CS0649 // serialized fields that scene manifests and Instantiate set by reflection
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        /// <summary>The pointer path: a click on an active, interactable button invokes onClick.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        /// <summary>Setting isOn to a new value raises onValueChanged.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; m_OnValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] float m_Value;

        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value); } }
        /// <summary>Kept between minValue and maxValue (rounded when wholeNumbers).</summary>
        public float value { get { return m_Value; } set { Set(value); } }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            m_Value = m_WholeNumbers ? Mathf.Round(v) : v;
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] float m_Value;
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        bool m_Focused;
        SubmitEvent m_OnEndEdit = new SubmitEvent();
        OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public bool isFocused { get { return m_Focused; } }

        /// <summary>Setting a different text keeps it and raises onValueChanged.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (m_Text == v) return;
                m_Text = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        public void ActivateInputField() { if (IsActive() && interactable) m_Focused = true; }
        /// <summary>A tap on the field focuses it for typing.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) { ActivateInputField(); }
        /// <summary>Enter (or the keypad's) on a focused field ends its edit, as the keyboard's submit does.</summary>
        void Update()
        {
            if (m_Focused && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))) DeactivateInputField();
        }
        /// <summary>Ends editing: a focused field loses focus and raises onEndEdit with its text.</summary>
        public void DeactivateInputField()
        {
            if (!m_Focused) return;
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }
        /// <summary>Nothing is drawn, so there is no caret to move.</summary>
        public void MoveTextEnd(bool shift) { }
    }

    /// <summary>Content moves by drag deltas and by the normalized-position setter; onValueChanged is raised in
    /// LateUpdate when the content moved or resized since the last frame (as in Unity).</summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        bool m_Dragging;
        Vector2 m_PrevPosition;
        Vector2 m_PrevContentSize;
        ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }

        RectTransform ViewRect { get { return m_Viewport != null ? m_Viewport : transform as RectTransform; } }

        /// <summary>The view's and the content's bounds in the view's local space.</summary>
        bool Bounds(out Vector2 viewMin, out Vector2 viewSize, out Vector2 contentMin, out Vector2 contentSize)
        {
            viewMin = viewSize = contentMin = contentSize = Vector2.zero;
            RectTransform view = ViewRect;
            if (m_Content == null || view == null) return false;
            Rect vr = view.rect, cr = m_Content.rect;
            viewMin = new Vector2(vr.x, vr.y); viewSize = new Vector2(vr.width, vr.height);
            Vector3 a = view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(cr.x, cr.y, 0f)));
            Vector3 b = view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(cr.x + cr.width, cr.y + cr.height, 0f)));
            contentMin = new Vector2(Math.Min(a.x, b.x), Math.Min(a.y, b.y));
            contentSize = new Vector2(Math.Abs(b.x - a.x), Math.Abs(b.y - a.y));
            return true;
        }

        float GetNormalized(int axis)
        {
            if (!Bounds(out Vector2 vMin, out Vector2 vSize, out Vector2 cMin, out Vector2 cSize)) return 0f;
            float hidden = axis == 0 ? cSize.x - vSize.x : cSize.y - vSize.y;
            float off = axis == 0 ? vMin.x - cMin.x : vMin.y - cMin.y;
            if (hidden <= 0f) return off > 0.001f ? 1f : 0f;
            return off / hidden;
        }

        void SetNormalized(float value, int axis)
        {
            if (!Bounds(out Vector2 vMin, out Vector2 vSize, out Vector2 cMin, out Vector2 cSize)) return;
            float hidden = axis == 0 ? cSize.x - vSize.x : cSize.y - vSize.y;
            float delta = (axis == 0 ? vMin.x - cMin.x : vMin.y - cMin.y) - value * hidden;
            if (Math.Abs(delta) < 0.01f) return;
            m_Content.position += ViewRect.TransformVector(axis == 0 ? new Vector3(delta, 0f, 0f) : new Vector3(0f, delta, 0f));
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { if (IsActive()) m_Dragging = true; }
        /// <summary>Moves the content by the pointer's delta along the enabled axes.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || !IsActive() || m_Content == null || eventData == null) return;
            Vector2 d = eventData.delta;
            m_Content.anchoredPosition += new Vector2(m_Horizontal ? d.x : 0f, m_Vertical ? d.y : 0f);
        }
        public virtual void OnEndDrag(PointerEventData eventData) { m_Dragging = false; }

        protected override void OnEnable()
        {
            if (m_Content != null) { m_PrevPosition = m_Content.anchoredPosition; m_PrevContentSize = m_Content.sizeDelta; }
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            Vector2 pos = m_Content.anchoredPosition, size = m_Content.sizeDelta;
            if (pos == m_PrevPosition && size == m_PrevContentSize) return;
            m_PrevPosition = pos; m_PrevContentSize = size;
            m_OnValueChanged.Invoke(new Vector2(GetNormalized(0), GetNormalized(1)));
        }
    }
}
