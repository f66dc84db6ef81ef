/*
 * Base lifecycle for UI panels: OnEnter shows the object and, for panels kept in memory, moves it
 * to the top of its siblings, while OnExit hides or destroys it. Panels with m_useBlur set up the
 * BGKeeper background at their sibling index on enter and resume, and release it on exit and
 * pause.
 */
using UnityEngine;

public abstract class BaseUI : MonoBehaviour
{
    public UIResource m_rscData;
    public UIShowType m_uiShowType;
    public bool m_inMemory;
    public bool m_useBlur;

    protected BaseUI()
    {
    }

    public virtual void OnEnter(params object[] objs)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        if (m_inMemory)
        {
            // Runs before the blur setup so that SetupBG receives the new, last sibling index.
            transform.SetAsLastSibling();
        }
        if (m_useBlur)
        {
            BGKeeper.Instance.SetupBG(transform.GetSiblingIndex());
        }
    }

    public virtual void OnExit()
    {
        if (m_inMemory)
        {
            gameObject.SetActive(false);
        }
        else
        {
            GameObject.Destroy(gameObject);
        }
        if (m_useBlur)
        {
            BGKeeper.Instance.Release();
        }
    }

    public virtual void OnPause()
    {
        if (m_useBlur)
        {
            BGKeeper.Instance.Release();
        }
    }

    public virtual void OnResume()
    {
        if (m_useBlur)
        {
            BGKeeper.Instance.SetupBG(transform.GetSiblingIndex());
        }
    }
}
