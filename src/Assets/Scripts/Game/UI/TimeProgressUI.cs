/*
 * Progress popup for a build timer whose slider fills as time elapses while its label shows the
 * remaining seconds formatted as time.
 */
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class TimeProgressUI : ProgressUI {

    public static TimeProgressUI OpenUI(Build build)
    {
        GameObject go = Utility.CreateGameObject("UI/TimeProgressUI", SingletonMonoBehaviour<Core>.Instance.m_canvasRoot);
        TimeProgressUI ui = go.GetComponent<TimeProgressUI>();
        ui.Init(build);
        return ui;
    }

    protected override void ShowSliderValue(int current, int max)
    {
        m_slider.maxValue = max;
        // The slider shows elapsed time: with max 60 and current 20 it is set to 40.
        int value = max - current;
        m_slider.value = value;
    }

    protected override void ShowText(int current, int max)
    {
        m_txtTime.text = Utility.GetTimeBySeconds(current, true);
    }
}
