/*
 * Forwards a click on this item to the ArcLayOutGroup on its parent transform, found in Start,
 * which then selects it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class ArcLayOutItem : MonoBehaviour, IPointerClickHandler {

    private ArcLayOutGroup m_layOutGroup;

    private void Start()
    {
        m_layOutGroup = this.transform.parent.GetComponent<ArcLayOutGroup>();
    }
    public void OnPointerClick( PointerEventData eventData )
    {
        m_layOutGroup.OnClickItem( this.gameObject );
    }
}
