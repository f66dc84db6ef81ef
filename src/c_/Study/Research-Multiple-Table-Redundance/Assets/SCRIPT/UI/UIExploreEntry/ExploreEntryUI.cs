/*
 * Entry screen for exploration that takes the chosen Chart from its OnEnter arguments. When a
 * world and island are also given, it sets them on ExploreMgr and queues PreBattleUI to open once
 * Loaded is called. The world-select object is hidden while another UI pauses this one.
 */
using Farmland;
using Farmland.Data;
using UnityEngine;


public class ExploreEntryParam
{
    public int m_world;
    public int m_island;
}

public class ExploreEntryUI : BaseUI
{
    Chart m_chart = Chart.None;
    System.Action OpenPreBattle = null;

    public GameObject m_selectWorld;

    public Chart GetChart()
    {
        return m_chart;
    }

    public void SetChart(Chart chart)
    {
        m_chart = chart;
    }

    /// <summary>
    /// Runs the queued action at most once and then clears it.
    /// </summary>
    public void Loaded()
    {
        if (OpenPreBattle != null)
        {
            OpenPreBattle();
            OpenPreBattle = null;
        }
    }

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        OpenPreBattle = null;

        ExploreEntryParam param = null;

        // With two arguments, the first is a chart name or number text parsed by Enum.Parse and
        // the second an ExploreEntryParam. With one argument, the chart must be an integer string.
        if (objs.Length == 2)
        {
            m_chart = (Chart)(System.Enum.Parse(typeof(Chart), objs[0].ToString()));
            param = objs[1] as ExploreEntryParam;
        }

        if (param != null)
        {
            ExploreMgr.Instance.CurrentWorld = param.m_world;
            ExploreMgr.Instance.CurrentIsland = param.m_island;

            // The lambda reads m_chart when it runs, so a SetChart call before Loaded changes the
            // chart PreBattleUI receives.
            OpenPreBattle += () => {
              Singleton<UIMgr>.Instance.OpenUI(UIResource.PreBattleUI, m_chart);
            };
        }

        if (objs.Length == 1)
        {
            m_chart = (Chart)(int.Parse(objs[0].ToString()));
        }
    }

    public override void OnPause()
    {
        base.OnPause();
        m_selectWorld.SetActive(false);
    }

    public override void OnResume()
    {
        base.OnResume();
        m_selectWorld.SetActive(true);
    }
}
