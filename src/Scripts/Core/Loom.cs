using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Main-thread dispatcher: code running on other threads (WebSocket and RTM callbacks) queues actions here,
/// and Update runs them on the main thread once per frame, in the order they were queued.
/// </summary>
public class Loom : MonoBehaviour
{
    private static Loom _current;
    private static readonly List<Action> _queue = new List<Action>();

    /// <summary>
    /// Creates the persistent Loom object once (Core.Awake).
    /// </summary>
    public static void Initialize()
    {
        if (_current != null)
            return;

        GameObject go = new GameObject("Loom");
        DontDestroyOnLoad(go);
        _current = go.AddComponent<Loom>();
    }

    /// <summary>
    /// Queues an action to run on the main thread during the next Update. Safe to call from any thread.
    /// </summary>
    public static void QueueOnMainThread(Action action)
    {
        lock (_queue)
        {
            _queue.Add(action);
        }
    }

    private void Update()
    {
        Action[] actions;
        lock (_queue)
        {
            if (_queue.Count == 0)
                return;
            actions = _queue.ToArray();
            _queue.Clear();
        }

        for (int i = 0; i < actions.Length; i++)
        {
            actions[i]();
        }
    }
}
