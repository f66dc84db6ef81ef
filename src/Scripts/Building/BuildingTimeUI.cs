/*
 * Places a countdown over a building. OpenUI creates it from the "UI/TimeUI" resource under the
 * building UI root. After each base countdown step, it moves itself to the building's screen
 * position, raised by the building's height.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Farmland;
using Farmland.Data;
public class BuildingTimeUI : BaseTimeUI
{
    public RectTransform m_rtTrans;
    private Build m_build;
    private Transform m_buildTrans;
    public static BuildingTimeUI OpenUI(DateTime startTime, DateTime endTime, Action callback, Build build)
    {
        GameObject go = Utility.CreateGameObject("UI/TimeUI", SingletonMonoBehaviour<Core>.Instance.m_buildingUIRoot);
        BuildingTimeUI bt = go.GetComponent<BuildingTimeUI>();
        // This uses the four-argument overload so the building is stored; the three-argument base
        // version would leave m_build null and UpdateTime would fail.
        bt.InitUI(startTime, endTime, callback, build);
        return bt;
    }

    public void InitUI(DateTime startTime, DateTime endTime, Action callback, Build build)
    {
        base.InitUI(startTime, endTime, callback);
        m_build = build;
        // The transform is cached once here and read on every frame.
        m_buildTrans = m_build.transform;
    }

    protected override void UpdateTime()
    {
        base.UpdateTime();
        m_rtTrans.anchoredPosition = Utility.WorldToUIPoint(m_buildTrans.position + Vector3.up * m_build.m_height);
    }
}
