/*
 * Keeps one multicast OnEvent delegate per MsgType. Attach and Detach combine or remove handlers,
 * and BroadCast calls the combined delegate with the given arguments.
 */
using System.Collections.Generic;

public class MsgMgr : Singleton<MsgMgr>
{
    private Dictionary<MsgType, OnEvent> m_eventListeners = new Dictionary<MsgType, OnEvent>();

    public delegate void OnEvent(params object[] param);

    public void InitData()
    {
        m_eventListeners.Clear();
    }

    public void Attach(MsgType evtType, OnEvent evt)
    {
        if (!m_eventListeners.ContainsKey(evtType))
            m_eventListeners.Add(evtType, null);
        // Adding to a null entry yields just evt. Attaching the same handler twice makes it run
        // twice per broadcast.
        m_eventListeners[evtType] += evt;
    }

    public void Detach(MsgType evtType, OnEvent evt)
    {
        if (m_eventListeners.ContainsKey(evtType))
            m_eventListeners[evtType] -= evt;
    }

    public void BroadCast(MsgType evtType, params object[] param)
    {
        // Detaching every handler leaves a null entry in the map, which this check skips.
        if (m_eventListeners.ContainsKey(evtType) && m_eventListeners[evtType] != null)
            m_eventListeners[evtType](param);
    }
}
