/*
 * Plays the stable-change sequence in an additive scene, then returns either to the stable's
 * interior UI or to the island. SwitchHabitat stores the building data and the return choice in
 * fields, which the scene-load callbacks and PlaySwitchStableAnimator read later, so a second call
 * before the sequence ends changes what the running one uses. The island and its main UIs are
 * exited before the StableChange scene loads, and are reopened or replaced after it unloads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Farmland.Data;
using Farmland;

public class HabitatSwitchMgr : SingletonMonoBehaviour<HabitatSwitchMgr> {


    BuildingData m_buildData;
    bool m_backToInternal;


	public void SwitchHabitat(BuildingData buildData, bool backToInternal)
    {
        m_buildData = buildData;
        m_backToInternal = backToInternal;

        GameLoader.Instance.BlackLoading();

        Core.Instance.LoadSceneAddtive("StableChange", BeforLoadSwitchHabitatScene, AfterLoadSwitchHabitatScene);
    }

    void BeforLoadSwitchHabitatScene()
    {

        //先退出当前场景和UI
        Core.Instance.CurrentIsland.Exit();
        Singleton<UIMgr>.Instance.Exit(UIResource.PlayerInfoTopUI);
        Singleton<UIMgr>.Instance.Exit(UIResource.MainUI);
    }

    void AfterLoadSwitchHabitatScene()
    {
        StartCoroutine("PlaySwitchStableAnimator");
    }

    IEnumerator PlaySwitchStableAnimator()
    {
        // Waits one frame so objects in the newly loaded scene, such as MeshRoot, can be found.
        yield return 0;

        //播放动画
        Transform meshRoot = GameObject.Find("MeshRoot").transform;

        // If a blueprint item is configured on the building, that blueprint's animation prefab is
        // used; otherwise the building's upgrade-data prefab is used.
        string prefabPath = string.Empty;
        ItemConfigData bluePrintItem = Singleton<StorageMgr>.Instance.GetItemConfigData(m_buildData.m_rtData.m_bluePrintId);
        if (bluePrintItem != null)
        {
            BluePrintConfigData cfg = InternalDecoDataMgr.Instance.GetBluePrintConfigData(bluePrintItem.itemID);
            prefabPath = cfg.animation;
        }
        else
        {
            prefabPath = m_buildData.m_upgradeData.prefab;
        }

        GameObject bluePrint = Utility.CreateGameObject(prefabPath, meshRoot);

        while (bluePrint == null)
        {
            yield return 0;
        }

        Animator anim = bluePrint.GetComponentInChildren<Animator>();

        if (anim != null)
        {
            anim.enabled = true;
        }

        // The blueprint animation gets four seconds, and the building's dinosaur, if there is one,
        // gets another four seconds after its stableChange trigger.
        yield return new WaitForSeconds(4 );

        DinosaurData dino = Singleton<DinosaurDataMgr>.Instance.GetDinoByBuildingID(m_buildData.m_rtData.m_id);
        if (dino != null)
        {
            GameObject dinoGm = DinoUtility.CreateDinosaur_Home(Singleton<DinosaurDataMgr>.Instance.GetDinoAvatar(dino.m_upgradeData.avatar));
            AnimCtrl ctrl = dinoGm.GetComponent<AnimCtrl>();
            if (ctrl == null)
            {
                ctrl = dinoGm.AddComponent<AnimCtrl>();
            }

            dinoGm.transform.parent = GameObject.Find("DinoRootInScene").transform;
            dinoGm.transform.localPosition = Vector3.zero;
            dinoGm.transform.localRotation = Quaternion.identity;
            dinoGm.transform.localScale = Vector3.one;
            ctrl.SetAnimatorTrigger("stableChange");
            yield return new WaitForSeconds(4f);
        }

        // Covers the screen again before the change scene is unloaded.
        GameLoader.Instance.BlackLoading();

        // Returning inside opens the stable UI right after the unload call, while returning home
        // waits for the unload callback; both paths require the building with this id to be a
        // registered Stable.
        if(m_backToInternal)
        {
            //回到內部
            Core.Instance.UnloadScene("StableChange", null, null);
            Farmland.Build bld = Farmland.BuildingMgr.Instance.GetBuildingByID(m_buildData.m_rtData.m_id);
            Stable stable = bld as Stable;
            stable.OpenStableUI();
            Singleton<UIMgr>.Instance.OpenUI(UIResource.PlayerInfoTopUI);
        }
        else
        {
            //回到家园
            Core.Instance.UnloadScene("StableChange", null, AfterBackToHomeland);  
        }

    }

    /// <summary>
    /// Re-enters the island, reopens the main UIs and focuses the play camera on the stable before
    /// calling FirstHabitatSwitch on it.
    /// </summary>
    void AfterBackToHomeland()
    {
        Core.Instance.CurrentIsland.Enter();
        Singleton<UIMgr>.Instance.OpenUI(UIResource.MainUI);
        Singleton<UIMgr>.Instance.OpenUI(UIResource.PlayerInfoTopUI);

        Farmland.Build bld = Farmland.BuildingMgr.Instance.GetBuildingByID(m_buildData.m_rtData.m_id);
        Stable stable = bld as Stable;
        Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(stable.gameObject);
        stable.FirstHabitatSwitch();
    }




}
