/*
 * A guarded crop field whose single produce task drives a spawned Crop object. PlantCrop registers
 * a task ending after baseHarvestTime, and InitProduceTasks then spawns the crop. Tapping a
 * planted field opens HarvestCropUI, and HarvestCrop collects a ripe crop. When storage has room,
 * CollectProduction sends the harvest to the server and applies resources and experience locally.
 * It then shows effects, removes the task and replants 0.8 s later. HarestCallback grants the
 * server's loot and broadcasts quest progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Farmland;
using Farmland.Data;
using UnityEngine;
using Data = Farmland.Data;

public class Field : GuardBuilding
{
    /// <summary>
    /// The spawned crop. It is null when the crop prefab is missing, and after a harvest until
    /// replanting.
    /// </summary>
    public Crop m_crop;

    Transform m_cropRoot;

    ResourceConfigData m_rscCfg;

    /// <summary>
    /// Entering Edit reparents the crop under cropRoot before the base setter runs.
    /// </summary>
    public override BuildState buildState
    {
        get
        {
            return base.buildState;
        }
        set
        {
            if(value == BuildState.Edit )
            {
                if(m_crop != null)
                {
                    m_crop.transform.SetParent(cropRoot);
                }
            }
            base.buildState = value;
        }
    }
    
    /// <summary>
    /// Lazily caches the transform of the first Animator under modelRoot, so the model must contain
    /// an Animator.
    /// </summary>
    public Transform cropRoot
    {
        get
        {
            if(m_cropRoot == null)
            {
                 m_cropRoot = modelRoot.GetComponentInChildren<Animator>().transform;
            }
            return m_cropRoot;
        }
    }

    /// <summary>
    /// Lazily caches the first resource config for this building. If none exists it stays null and
    /// the lookup is retried on the next access.
    /// </summary>
    public ResourceConfigData ResourceCfg
    {
        get
        {
            if(m_rscCfg == null)
            {
                var cfgs = Singleton<ResourceMgr>.Instance.GetBuildingResourceCfgData(m_buildData.m_cfgData.id);
                if(cfgs != null && cfgs.Count > 0)
                {
                    m_rscCfg = cfgs[0];
                }
            }
            return m_rscCfg;
        }
    }

    /// <summary>
    /// A crop is spawned whenever tasks are present. CreateCrop destroys any existing crop first,
    /// so repeated calls leave only one.
    /// </summary>
    public override void InitProduceTasks()
    {
        base.InitProduceTasks();

        if(m_listTasks != null && m_listTasks.Count > 0)
        {
            CreateCrop();
        }
    }

    /// <summary>
    /// Unlike the other buildings, the editor-mode check comes after the upgrade-stage checks, so
    /// level-up UI still responds in editor mode.
    /// </summary>
    public override void On_SimpleTap()
    {
        SoundMgr.instace.PlaySound(SoundType.OpenUI);
        if (buildState == BuildState.Edit)
        {
            return;
        }

        if (Utility.IsPointerOverUIObject())
        {
            return;
        }

        if (!Singleton<Data.BuildingDataMgr>.Instance.CanClick)
        {
            return;
        }

        if (!m_isTapAnimPlay)
        {
            m_isTapAnimPlay = true;
        }

        if (buildData.m_rtData.m_upgradeStage == Data.BuildingUpgradeStage.Start)
        {
            m_levelUpProgressUI.OnBtnStart();
            return;
        }
        else if (buildData.m_rtData.m_upgradeStage == Data.BuildingUpgradeStage.Upgrading)
        {
            m_levelUpProgressUI.ShowFinishLevelUpUI();
            return;
        }
        else if (buildData.m_rtData.m_upgradeStage == Data.BuildingUpgradeStage.Finish)
        {
            m_levelUpProgressUI.OnBtnFinish();
            return;
        }
        else if (buildData.m_rtData.m_upgradeStage == Data.BuildingUpgradeStage.End)
        {

        }
        else if (SingletonMonoBehaviour<Core>.Instance.m_editorMode)
        {
            return;
        }
        else if (m_crop != null)
        {
            // The harvest UI opens only while a crop exists.
            UIMgr.Instance.OpenUI(UIResource.HarvestCropUI, this);
        }
    }

    /// <summary>
    /// Cache income is set to the rounded total harvest count, and the guarding dinosaur's
    /// talent-stone time is reset before the base runs. Afterwards, a null task list plants a new
    /// crop. Otherwise the first task is restarted for baseHarvestTime and a crop is spawned if
    /// missing.
    /// </summary>
    protected override void EndLevelUpTime()
    {
        buildData.m_rtData.m_cacheIncome = Mathf.RoundToInt(m_buildData.harvestTotalCnt);
        if(buildData.GuardingDinoData != null)
        {
            var data = buildData.GuardingDinoData;
            Singleton<DinosaurDataMgr>.Instance.ResetTalentStoneTime(data);
        }
        base.EndLevelUpTime();

        if(m_listTasks == null)
        {
            PlantCrop();
        }
        else
        {
            
            ProduceTaskData produce = m_listTasks[0];
            produce.m_startTime = DateTime.Now;
            produce.m_finalTime = DateTime.Now.AddSeconds(m_buildData.baseHarvestTime);
            produce.m_produceStatus = ProduceStatus.Producing;
            if (m_crop == null)
            {
                CreateCrop();
            }
        }
    }

    /// <summary>
    /// Destroys any existing crop, then spawns the crop prefab at this building's origin and
    /// attaches a Crop component that plants itself. If the prefab is null, m_crop stays null.
    /// </summary>
    private void CreateCrop()
    {
        if (m_crop != null)
        {
            Destroy(m_crop.gameObject);
            m_crop = null;
        }
        var cropObj = PreHoldEffectMgr.instance.m_objCrop;

        if (cropObj != null)
        {
            var obj = GameObject.Instantiate(cropObj);
            obj.transform.SetParent(this.transform);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localEulerAngles = Vector3.zero;
            obj.SetActive(true);
            m_crop = obj.AddComponent<Crop>();
            m_crop.PlantCrop(this);
        }
    }


    #region 种植
    //种植农作物
    public void PlantCrop()
    {
        // Creates a slot-0 task that finishes baseHarvestTime seconds from now; for example, 60
        // makes the crop due in 60 s. It needs ResourceCfg to be non-null.
        ProduceTaskData produce = new ProduceTaskData();

        produce.m_buildingID = buildData.m_rtData.m_id;
        produce.m_slotIndex = 0;
        produce.m_startTime = DateTime.Now;

        produce.m_finalTime = DateTime.Now.AddSeconds(m_buildData.baseHarvestTime);

        produce.m_resourceId = ResourceCfg.id;
        produce.m_rscData = ResourceCfg;
        produce.m_produceStatus = ProduceStatus.Producing;

        // The task is registered before InitProduceTasks so that the reload finds it and spawns
        // the crop.
        BuildingProduceTaskMgr.Instance.AddBuildingProduceTasks(produce);

        InitProduceTasks();
    }

    //收割农作物
    public void HarvestCrop()
    {
        // Only a ripe crop can be harvested.
        if (m_crop != null && m_crop.growStage == Crop.CropGrowStage.Ripen)
        {
            AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.planting_harvest, AnalyticsMgr.GetParam("id", m_listTasks[0].m_resourceId));
            // Storage fullness is read before collecting. On a full storage CollectProduction only
            // shows a message, so the crop and the harvest UI are kept.
            bool storageFull = Singleton<StorageMgr>.Instance.IsFull;
            CollectProduction(m_listTasks[0]);
            if (storageFull)
            {
                return;
            }
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.HideHarvestCropUI);

            m_crop.HarvestCrop();
            GameObject.Destroy(m_crop.gameObject);
            m_crop = null;
            SoundMgr.instace.PlaySound(SoundType.HarvestCrop);
        }
    }

    #endregion

    public override void CollectProduction(ProduceTaskData produce)
    {
        if (Singleton<StorageMgr>.Instance.IsFull)
        {
            // Both dialog buttons call MoveCameraToStorage.
            UIMgr.Instance.OpenUI(UIResource.MessageBoxUI, (Action)MoveCameraToStorage, (Action)MoveCameraToStorage, LocalizationMgr.Instance.GetString("UI_Text_0024"), LocalizationMgr.Instance.GetString("UI_Text_0025"), false);
        }
        else
        {
            // The server request and the local resource grant both use harvestTotalCnt. The local
            // grant happens immediately, without waiting for the callback.
            Singleton<NetworkingInterface>.Instance.SendHarvestAutoGrowResource(buildData.m_rtData.m_id, produce.m_rscData.id, (int)m_buildData.harvestTotalCnt, HarestCallback);
            //本地数据修改
            Data.PlayerMgr.Instance.AddResources(produce.m_rscData.id, (int)m_buildData.harvestTotalCnt);

            // Experience and its effect are applied only when the resource's harvestExp is
            // positive.
            if (produce.m_rscData.harvestExp > 0)
            {
                Data.PlayerMgr.Instance.AddExp(produce.m_rscData.harvestExp);
                var itemData = Singleton<StorageMgr>.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.Exp, 0);
                UIMgr.Instance.OpenUI(UIResource.HarvestEffectUI, new object[] { this.gameObject, itemData.id, produce.m_rscData.harvestExp });
            }

            var itemRscData = Singleton<StorageMgr>.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.Resource, produce.m_resourceId);
            // The effect shows harvestBaseCount, while the resources added use harvestTotalCnt.
            // The talent count is shown separately, and only when a dinosaur is guarding.
            UIMgr.Instance.OpenUI(UIResource.HarvestEffectUI, new object[] { this.gameObject, itemRscData.id, (int)m_buildData.harvestBaseCount });
            if (m_buildData.harvestTalentCount > 0 && m_buildData.m_rtData.guardingDinoData != null)
            {
                int talentCount = (int)m_buildData.harvestTalentCount;
                // The coroutine is started by name string, so renaming CollectTalentProductiion
                // would break this call without a compile error.
                StartCoroutine("CollectTalentProductiion", talentCount);
            }

            // The task is freed and removed, and cache income is cleared, so the field is empty
            // until replanting.
            produce.m_produceStatus = ProduceStatus.Free;
            BuildingProduceTaskMgr.Instance.RemoveBuildingProduceTasks(produce.m_buildingID);
            buildData.m_rtData.m_cacheIncome = 0;


            
            if (buildData.GuardingDinoData != null)
            {
                var data = buildData.GuardingDinoData;
                Singleton<DinosaurDataMgr>.Instance.ResetTalentStoneTime(data);
            }

            // Replanting is invoked by name after 0.8 s, so PlantCrop must keep its name.
            Invoke("PlantCrop", 0.8f);
        }
    }

    /// <summary>
    /// Waits 0.5 s so the talent effect follows the base effect. The guarding dinosaur's data is
    /// passed as the fourth effect parameter.
    /// </summary>
    System.Collections.IEnumerator CollectTalentProductiion(int count)
    {
        yield return new WaitForSeconds(0.5f);
        ProduceTaskData produce = m_listTasks[0];

        var itemCfg = Singleton<StorageMgr>.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.Resource, produce.m_resourceId);

        UIMgr.Instance.OpenUI(UIResource.HarvestEffectUI, new object[] { this.gameObject, itemCfg.id, count, m_buildData.GuardingDinoData});
    }
    /// <summary>
    /// Each property under "loots" is read as an item type id name with an amount value. int.Parse
    /// throws if either is not numeric. The quest broadcast runs even when the response doesn't
    /// parse. Its key joins the config id and the harvest count with an underscore, e.g. 12 and 5
    /// give "12_5".
    /// </summary>
    void HarestCallback(string strResp)
    {
        Newtonsoft.Json.Linq.JObject resp = Newtonsoft.Json.JsonConvert.DeserializeObject(strResp) as Newtonsoft.Json.Linq.JObject;
        if (resp != null)
        {
            var loot = resp.SelectToken("loots");
            if (loot != null)
            {
                foreach (Newtonsoft.Json.Linq.JProperty item in loot)
                {
                    int type_id = int.Parse(item.Name);
                    int amount = int.Parse(((System.Object)(item.Value)).ToString());
                    Data.PlayerMgr.Instance.GainItemReward(type_id, amount);
                    UIMgr.Instance.OpenUI(UIResource.HarvestEffectUI, new object[] { this.gameObject, type_id, amount });
                }
            }
        }
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, new object[] { QuestCatigory.Harvest_Field, m_buildData.m_cfgData.id + "_" + m_buildData.harvestTotalCnt });
    }
}
