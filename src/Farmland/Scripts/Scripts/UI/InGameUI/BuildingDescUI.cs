/*
 * A popup describing a building, opened through UIMgr with the Build as its first argument. It
 * shows the name, upgrade description and texture, plus an unlock-level line when the building is
 * locked. The unlock button and price appear only when the building is locked and its early-unlock
 * cost is positive; pressing it closes the popup and calls PreUnlockBuilding on that building.
 */
using Farmland;
using UnityEngine;
using UnityEngine.UI;

public class BuildingDescUI : BaseUI
{
    public Text m_txtName;
    public Text m_txeDesc;
    public Text m_txtUnlock;
    public RawImage m_image;
    public GameObject m_btnUnlock;
    public Text m_txtPrice;

    private Build m_building;

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        // objs[0] must be a Build. The `as` cast gives null for anything else, and InitUI would
        // then throw.
        InitUI(objs[0] as Build);
    }

    private void InitUI(Build bld)
    {
        m_building = bld;

        m_txtName.text = m_building.buildData.m_cfgData.name;
        m_txeDesc.text = m_building.buildData.m_upgradeData.upgradeDesc;
        m_image.texture = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.Load(m_building.buildData.m_cfgData.texture) as Texture;

        // m_txtUnlock is written only for locked buildings, so for an unlocked building it keeps
        // whatever text it already had.
        if (!bld.buildData.IsUnlock)
        {
            m_txtUnlock.text = "Unlock at level " + m_building.buildData.m_upgradeData.unlockLevel;
        }

        // The button is hidden first so a reused popup does not keep it from an earlier building.
        m_btnUnlock.SetActive(false);
        if (bld.buildData.m_upgradeData.upgradeAheadCost.Value > 0 && !bld.buildData.IsUnlock)
        {
            m_btnUnlock.SetActive(true);
            m_txtPrice.text = bld.buildData.m_upgradeData.upgradeAheadCost.Value.ToString();
        }
    }

    public void OnBtnOK()
    {
        Singleton<UIMgr>.Instance.Exit();
    }

    public void OnBtnUnlock()
    {
        // Closes the popup before starting the unlock.
        Singleton<UIMgr>.Instance.Exit();
        m_building.PreUnlockBuilding();
    }
}
