// Stand-in for iTween (the iTween tweening plugin): written from the game's calls.
// MoveTo/ScaleTo/Hash, the `tweens` list read by an iTween component when it is added, and EaseType.
// A tween is an iTween component on the target: after its delay it interpolates over frames in Update
// (Time.deltaTime, or unscaled with "ignoretimescale"), sends "onupdate" (with the value, for value tweens) and
// "oncomplete" (with "oncompleteparams") by method name through SendMessage, then destroys itself.
// Hashtable keys the game passes: position, x, y, z, path, movetopath, scale, from, to, time, speed, delay,
// easetype, islocal, ignoretimescale, onupdate, onupdatetarget, oncomplete, oncompletetarget, oncompleteparams,
// target, type ("move", "scale", "value"); keys are read case-insensitively.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInQuad, easeInCubic, easeInExpo }

    /// <summary>Argument tables waiting for the iTween component that their "target" gets.</summary>
    public static List<Hashtable> tweens = new List<Hashtable>();

    static iTween() { Engine.ResetHooks += () => tweens.Clear(); }

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }

    static void Launch(GameObject target, Hashtable args, string type)
    {
        var h = new Hashtable(args.Count + 2);
        foreach (DictionaryEntry e in args) h[e.Key.ToString().ToLowerInvariant()] = e.Value;
        h["type"] = type;
        h["target"] = target;
        tweens.Insert(0, h);
        target.AddComponent<iTween>();
    }

    Hashtable m_args;
    string m_type;
    float m_delay, m_time, m_elapsed;
    bool m_running, m_local, m_unscaled;
    EaseType m_ease;
    Vector3[] m_points;       // move: the points passed through, start first
    Vector3 m_fromV, m_toV;   // scale
    float m_fromF, m_toF;     // value

    void Awake()
    {
        foreach (Hashtable h in tweens)
        {
            var t = h["target"] as GameObject;
            if (!ReferenceEquals(t, gameObject)) continue;
            tweens.Remove(h);
            m_args = new Hashtable(h.Count);
            foreach (DictionaryEntry e in h) m_args[e.Key.ToString().ToLowerInvariant()] = e.Value;
            break;
        }
        if (m_args == null) { Destroy(this); return; }
        m_type = (m_args["type"] as string ?? "").ToLowerInvariant();
        m_delay = Float("delay", 0f);
        m_local = Bool("islocal", false);
        m_unscaled = Bool("ignoretimescale", false);
        object ease = m_args["easetype"];
        m_ease = ease is EaseType et ? et : ease != null ? (EaseType)Enum.Parse(typeof(EaseType), ease.ToString(), true) : EaseType.linear;
    }

    void Update()
    {
        if (m_args == null) return;
        float dt = m_unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!m_running)
        {
            m_delay -= dt;
            if (m_delay > 0f) return;
            Begin();
            dt = 0f;
        }
        m_elapsed += dt;
        float t = m_time <= 0f ? 1f : Mathf.Clamp(m_elapsed / m_time, 0f, 1f);
        Apply(Ease(t));
        if (t >= 1f) Finish();
    }

    /// <summary>Takes the start values once the delay is over; a new move or scale replaces one running on the object.</summary>
    void Begin()
    {
        m_running = true;
        float length = 0f;
        switch (m_type)
        {
            case "move":
                Vector3 now = m_local ? transform.localPosition : transform.position;
                if (m_args["path"] is Vector3[] path && path.Length > 0)
                {
                    var pts = new List<Vector3>(path);
                    if (Bool("movetopath", true) && (pts[0] - now).sqrMagnitude > 1e-8f) pts.Insert(0, now);
                    m_points = pts.ToArray();
                }
                else
                {
                    Vector3 to = m_args["position"] is Vector3 p ? p : now;
                    if (m_args.ContainsKey("x")) to.x = Float("x", 0f);
                    if (m_args.ContainsKey("y")) to.y = Float("y", 0f);
                    if (m_args.ContainsKey("z")) to.z = Float("z", 0f);
                    m_points = new[] { now, to };
                }
                for (int i = 1; i < m_points.Length; i++) length += Vector3.Distance(m_points[i - 1], m_points[i]);
                break;
            case "scale":
                m_fromV = transform.localScale;
                m_toV = m_args["scale"] is Vector3 s ? s : m_fromV;
                length = Vector3.Distance(m_fromV, m_toV);
                break;
            case "value":
                m_fromF = Float("from", 0f);
                m_toF = Float("to", 0f);
                length = Math.Abs(m_toF - m_fromF);
                break;
        }
        m_time = m_args.ContainsKey("speed") ? length / Math.Max(Float("speed", 1f), 1e-6f) : Float("time", 1f);
        if (m_type == "move" || m_type == "scale")
            foreach (iTween other in GetComponents<iTween>())
                if (other != this && other.m_running && other.m_type == m_type) { other.m_args = null; Destroy(other); }
    }

    void Apply(float e)
    {
        switch (m_type)
        {
            case "move":
                Vector3 p = PathPoint(m_points, e);
                if (m_local) transform.localPosition = p; else transform.position = p;
                Send("onupdate", "onupdatetarget", null);
                break;
            case "scale":
                transform.localScale = m_fromV + (m_toV - m_fromV) * e;
                Send("onupdate", "onupdatetarget", null);
                break;
            case "value":
                Send("onupdate", "onupdatetarget", m_fromF + (m_toF - m_fromF) * e);
                break;
        }
    }

    void Finish()
    {
        Send("oncomplete", "oncompletetarget", m_args["oncompleteparams"]);
        m_args = null;
        Destroy(this);
    }

    void Send(string methodKey, string targetKey, object value)
    {
        if (m_args == null || !(m_args[methodKey] is string method) || method.Length == 0) return;
        GameObject target = m_args[targetKey] as GameObject ?? gameObject;
        if (target == null) return;
        target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
    }

    float Ease(float t)
    {
        switch (m_ease)
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeInExpo: return t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * (t - 1.0));
            default: return t;
        }
    }

    /// <summary>A point on the Catmull-Rom curve through the points (a straight line for two), u in 0..1.</summary>
    static Vector3 PathPoint(Vector3[] pts, float u)
    {
        if (pts.Length == 1) return pts[0];
        if (pts.Length == 2) return pts[0] + (pts[1] - pts[0]) * u;
        int sections = pts.Length - 1;
        int i = Math.Min((int)(u * sections), sections - 1);
        float s = u * sections - i;
        Vector3 a = pts[Math.Max(i - 1, 0)], b = pts[i], c = pts[i + 1], d = pts[Math.Min(i + 2, pts.Length - 1)];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (s * s * s) + (2f * a - 5f * b + 4f * c - d) * (s * s) + (-a + c) * s + 2f * b);
    }

    float Float(string key, float def) { object v = m_args[key]; return v == null ? def : Convert.ToSingle(v); }
    bool Bool(string key, bool def) { object v = m_args[key]; return v == null ? def : Convert.ToBoolean(v); }
}
