/*
 * A decoration the player can tap to open a destroy dialog, which then removes the decoration from
 * the map. On_SimpleTap plays the open sound and then stops on the first failed check: edit state,
 * pointer over UI, clicks disabled, editor mode, or a locked location. Otherwise it opens the
 * cached DestroyDecorationUI, or re-initialises it if it already exists. DestroyDecoration spawns
 * an effect, frees the grid cell, unregisters the building from BuildingMgr and destroys the
 * object. DestroySelf also destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class DestroyAbleDecoration : Farmland.Build
{
    DestroyDecorationUI m_destroyUI;

    public override void On_SimpleTap()
    {
        SoundMgr.instace.PlaySound(SoundType.OpenUI);
        if(buildState == BuildState.Edit)
        {
            return;
        }

        if(Utility.IsPointerOverUIObject())
        {
            return;
        }

        if(!Singleton<Farmland.Data.BuildingDataMgr>.Instance.CanClick)
        {
            return;
        }

        // The tap animation flag is set before the editor-mode and lock checks, so the animation
        // plays even when no dialog opens.
        if (!m_isTapAnimPlay)
        {
            m_isTapAnimPlay = true;
        }

        if(SingletonMonoBehaviour<Core>.Instance.m_editorMode)
        {
            return;
        }

        if(!IsLocationUnlock)
        {
            return;
        }

        // The dialog is created once and reused; later taps only re-initialise it for this
        // decoration.
        if(m_destroyUI == null)
        {
            m_destroyUI = DestroyDecorationUI.OpenUI(this);
        }
        else
        {
            m_destroyUI.InitUI(this);
        }
    }

    /// <summary>
    /// Long taps reach the base behaviour only in editor mode, so players cannot long-press
    /// decorations outside it.
    /// </summary>
    protected override void On_LongTap()
    {
        if (SingletonMonoBehaviour<Core>.Instance.m_editorMode)
        {
            base.On_LongTap();
        }
    }

    public void DestroyDecoration()
    {
        GameObject DestroyEff = GameObject.Instantiate(PreHoldEffectMgr.instance.m_effDestroyDecoration);
        DestroyEff.transform.SetParent(PreHoldEffectMgr.instance.transform);
        DestroyEff.transform.position = transform.position;
        DestroyEff.transform.localScale = Vector3.one;
        DestroyEff.transform.localEulerAngles = Vector3.zero;

        // The cell is marked free before the building is removed, so the spot can be built on
        // again.
        SetBuildCellType(buildData.m_rtData.m_posX, buildData.m_rtData.m_posZ, Farmland.CellType.free);

        Farmland.BuildingMgr.Instance.RemoveBuilding(m_buildData.m_rtData.m_id);
        Destroy(this.gameObject);
    }

    protected override void DestroySelf()
    {
        base.DestroySelf();
        if(m_destroyUI != null)
        {
            Destroy(m_destroyUI.gameObject);
        }
    }
}
