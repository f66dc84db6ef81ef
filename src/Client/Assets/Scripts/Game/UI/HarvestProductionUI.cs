/*
 * Keeps a small clickable icon over a production building for its finished task. Open instantiates
 * the "UI/HarvestProductionUI" prefab under the canvas root and calls InitUI, which shows the icon
 * only when the building has a finished task. Clicking the icon has the building collect that task
 * and hides the icon. LateUpdate moves the panel each frame to the UI point above the building at
 * its m_height.
 */
using UnityEngine;
using UnityEngine.UI;

public class HarvestProductionIcon : MonoBehaviour
{
    private HarvestProductionUI m_harvestUI;
    private ProduceTaskData m_taskData;
    public Image m_imgIcon;

    public void InitUI(HarvestProductionUI harvest, ProduceTaskData taskData)
    {
        m_harvestUI = harvest;
        m_taskData = taskData;

        // Only a task in Finish status is shown, with its resource icon.
        if(taskData.m_produceStatus == ProduceStatus.Finish)
        {
            m_imgIcon.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite (taskData.m_rscData.icon);
            gameObject.SetActive (true);
        }
        else
        {
            gameObject.SetActive (false);
        }
    }

    public void OnClick()
    {
        m_harvestUI.OnClickProduction (m_taskData);
        gameObject.SetActive (false);
    }
}

public class HarvestProductionUI : MonoBehaviour
{
    public HarvestProductionIcon m_icon;
    public RectTransform m_rtTrans;
    private ProduceBuilding m_building;
    private Transform m_bldTrans;

    public static HarvestProductionUI Open(ProduceBuilding bld)
    {
        // A building with null tasks gets no UI and the caller receives null.
        if( bld.listTasks == null )
        {
            return null;
        }

        GameObject go = Utility.CreateGameObject ("UI/HarvestProductionUI",
                        SingletonMonoBehaviour<Core>.Instance.m_canvasRoot);

        HarvestProductionUI ui = go.GetComponent<HarvestProductionUI> ();
        ui.InitUI (bld);
        return ui;
    }

    public void InitUI(ProduceBuilding bld)
    {
        m_building = bld;
        // The transform is stored before the empty-list return, so LateUpdate can still follow the
        // building.
        m_bldTrans = m_building.transform;
    
        var tasks = m_building.listTasks;
        if(tasks == null || tasks.Count == 0)
        {
            return ;
        }

        if (m_building.FinishTask != null)
        {
            m_icon.InitUI (this, m_building.FinishTask);
        }

        // Runs after the icon's own InitUI and overrides its active state with whether FinishTask
        // exists.
        m_icon.gameObject.SetActive (m_building.FinishTask != null);

        // The first sibling is drawn beneath later siblings on the canvas.
        transform.SetAsFirstSibling ();
        SetShow (true);


      
    }

    public void OnClickProduction(ProduceTaskData task)
    {
        m_building.CollectProduction (task);
    }

    public void SetShow(bool show)
    {
        // Skips SetActive when the state already matches.
        if (gameObject.activeSelf == show)
        {
            return;
        }
        gameObject.SetActive (show);
    }
    void LateUpdate()
    {
        // LateUpdate runs after every Update, so the building's position for the frame is settled
        // before it is converted to a UI point.
        m_rtTrans.anchoredPosition = (Vector2)Utility.WorldToUIPoint (m_bldTrans.position + Vector3.up * (m_building.m_height));
    }
}
