using UnityEngine;
using UnityEngine.EventSystems;

namespace Script.Tools
{
    /// <summary>
    /// Lets the player turn a model shown in a list (BrowseDinoUI's dinosaurs) around its up axis by dragging it
    /// sideways, while enableDrag is on.
    /// </summary>
    public class DragTransform : MonoBehaviour, IDragHandler
    {
        public bool enableDrag = true;
        public float m_rotateSpeed = 0.5f;     // degrees per dragged pixel

        public void OnDrag(PointerEventData eventData)
        {
            if (!enableDrag)
                return;
            transform.localEulerAngles += new Vector3(0, -eventData.delta.x * m_rotateSpeed, 0);
        }
    }
}
