/*
 * Unity component that drives three repeating timers from its per-frame Update: half-second
 * production task updates, one-second updates of several managers' timed state, and five-second
 * bored-dinosaur updates. Awake publishes the instance for static access. Init must run before any
 * timer fires, Reset drops all three, and Pause/Resume gate them together.
 */
using UnityEngine;

public class TimerMgr : MonoBehaviour
{
	private static TimerMgr m_instance;

	private TimerData m_timerMin;
	private TimerData m_timer1;
	private TimerData m_timer5;

    private bool m_isWorking = true;

	public static TimerMgr Instance
	{
		get { return m_instance; }
	}

	void Awake()
	{
		// Each Awake overwrites the static reference, so Instance points to the most recently
		// awoken component.
		m_instance= this;
	}

	public void Init()
	{
		m_timerMin = new TimerData(0.5f, TimeEventMin, true);

		//1秒
		m_timer1 = new TimerData(1,  TimerEvent1, true);

        //5秒
        m_timer5 = new TimerData(5, TimerEvent5, true);
    }

    /// <summary>
    /// Update skips null timers, so after Reset nothing fires until Init creates fresh ones.
    /// </summary>
    public void Reset()
    {
        m_timerMin = null;
        m_timer1 = null;
        m_timer5 = null;
    }

    public void Pause()
    {
        // Pausing leaves the timers' start times untouched, so on Resume any timer whose interval
        // has already elapsed fires on the next frame.
        m_isWorking = false;
    }

    public void Resume()
    {
        m_isWorking = true;
    }

	void Update()
	{
        if (!m_isWorking)
        {
            return;
        }

        if (m_timerMin != null)
            m_timerMin.OnTimer();

        if (m_timer1 != null)
            m_timer1.OnTimer();

        if (m_timer5 != null)
            m_timer5.OnTimer();
	}

	private void TimeEventMin()
	{
		    BuildingProduceTaskMgr.Instance.UpdateProduceTask();
	}

	private void TimerEvent1()
	{
        DockEnergyMgr.Instance.UpdateDockEnergy();
        Farmland.Data.OrderDataMgr.Instance.UpdateOrderState();
        Farmland.Data.ActivityDataMgr.Instance.UpdateActivityState();
        TribeTeamExploreMgr.Instance.UpdateTeamTime();
        Farmland.Data.ElemeMgr.Instance.UpdateConvoyTime();
        ExploreMgr.Instance.UpdateSurvivalTime();

        DinosaurDataMgr.Instance.UpdateStamina();
    }

    private void TimerEvent5()
    {
        DinosaurDataMgr.Instance.UpdateBoringDinos();
    }
}
