/*
 * Spawns the items in the exploration gathering record as objects that arc outward into a ring
 * around this object, then spins the ring. BeginPopOutGathering must run first: items become
 * children only when their pop-out tween ends, and RecollectAllGathering tweens exactly those
 * children back. Each recollected item is credited back to the gathering record and destroyed, and
 * once all are back the whole object is destroyed. m_count is shared by both phases as the number
 * of tweens still to finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoseGathering : MonoBehaviour {
    int m_count = 0;
    /// <summary>
    /// Set when every pop-out tween has finished; Update spins the ring only while it is true.
    /// </summary>
    bool m_isPopOutFinish = false;
    public float m_popDelay = 0.1f;
    public float m_popDistance = 2f;
    public float m_popHeight = 2f;
    public float m_tweenSpeed = 15f;
    public iTween.EaseType m_easeType = iTween.EaseType.linear;

    public float m_rotateSpeed = 90f;
    public void BeginPopOutGathering()
    {
        StartCoroutine(_PopOutGathering());
    }

    public void RecollectAllGathering()
    {
        m_isPopOutFinish = false;
        // Recollect restarts the counter from the current child count and stops the spin.
        m_count = transform.childCount;
        if (m_count < 1)
        {
            RecollectFinish();
            return;
        }
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            _RecollectCurve(transform.GetChild(i).gameObject);
        }
    }

    public bool IsPopOutFinish()
    {
        return m_isPopOutFinish;
    }

    IEnumerator _PopOutGathering()
    {
        Dictionary<int, int> dict = ExploreMgr.Instance.GetGatheringRecord();
        List<int> dropList = new List<int>();
        m_count = 0;
        foreach (var kvp in dict)
        {
            // A record of {item id: count} is expanded into one list entry per unit, e.g. {7: 2,
            // 9: 1} gives [7, 7, 9].
            m_count += kvp.Value;
            for (int i = 0; i < kvp.Value; i++)
            {
                dropList.Add(kvp.Key);
            }
        }

        if(m_count < 1)
        {
            PopOutFinish();
            yield break;
        }

        // Equal angular step in radians around the ring; with 4 items it is π/2.
        float angle = Mathf.PI * 2 / m_count;

        var item = default(ItemConfigData);
        var r = default(ResourceConfigData);

        while (dropList.Count > 0)
        {
            item = StorageMgr.Instance.GetItemConfigData(dropList[0]);
            dropList.RemoveAt(0);
            if (item != null)
            {
                GameObject go = ResourceCacheMgr.Instance.Load(item.itemPrefab) as GameObject;
                go = GameObject.Instantiate(go);
                go.name = item.id.ToString();
                Collider cd = go.GetComponent<Collider>();
                if(cd != null)
                {
                    cd.enabled = false;
                }
                // The angle uses the count left after removal, so the first item gets the largest
                // multiple and the last gets 0, e.g. 3π/2, π, π/2, 0 for four items.
                _PopOutCurve(go, dropList.Count * angle);
                // Each spawned item removes one unit from the gathering record; recollection adds
                // it back.
                ExploreMgr.Instance.ConsumeGathering(item.id, 1);
            }
            // Real-time wait, unaffected by Time.timeScale, followed by one more frame.
            yield return new WaitForSecondsRealtime(m_popDelay);
            yield return null;
        }
    }

    void _PopOutCurve(GameObject obj, float rot)
    {
        obj.transform.position = transform.position;
        Vector3[] paths = new Vector3[3];
        paths[0] = transform.position;
        // Midpoint is halfway out along the angle on the XZ plane, raised by m_popHeight; the end
        // point lies at full m_popDistance at the starting height.
        paths[1] = transform.position + new Vector3(m_popDistance * 0.5f * Mathf.Cos(rot), m_popHeight, m_popDistance * 0.5f * Mathf.Sin(rot));
        paths[2] = transform.position + new Vector3(m_popDistance * Mathf.Cos(rot), 0f, m_popDistance * Mathf.Sin(rot));
        Hashtable ht = new Hashtable();
        ht.Add("easeType", m_easeType);
        ht.Add("speed", m_tweenSpeed);
        ht.Add("oncomplete", "OnPopOutEnd");
        ht.Add("oncompletetarget", this.gameObject);
        ht.Add("oncompleteparams", obj);
        ht.Add("path", paths);
        iTween.MoveTo(obj, ht);
    }

    void OnPopOutEnd(GameObject obj)
    {
        m_count--;
        // Keeping the world position while reparenting lets the ring spin with this object and
        // marks the item for recollection.
        obj.transform.SetParent(this.transform, true);

        if(m_count <= 0)
        {
            PopOutFinish();
        }
    }

    void PopOutFinish()
    {
        m_isPopOutFinish = true;
    }

    void _RecollectCurve(GameObject obj)
    {
        Vector3[] paths = new Vector3[3];
        paths[0] = obj.transform.localPosition;
        // The path is in local space, so the arc peaks at m_popHeight above the parent and ends at
        // its origin.
        paths[1] = new Vector3(obj.transform.localPosition.x * 0.5f, m_popHeight, obj.transform.localPosition.z * 0.5f);
        paths[2] = Vector3.zero;
        Hashtable ht = new Hashtable();
        ht.Add("easeType", m_easeType);
        ht.Add("speed", m_tweenSpeed);
        ht.Add("islocal", true);
        ht.Add("oncomplete", "OnRecollectEnd");
        ht.Add("oncompletetarget", this.gameObject);
        ht.Add("oncompleteparams", obj);
        ht.Add("path", paths);
        ht.Add("movetopath", false);
        iTween.MoveTo(obj, ht);
    }

    void OnRecollectEnd(GameObject obj)
    {
        m_count--;
        int id = 0;
        // The object's name holds the item id set at spawn; a name that does not parse credits id
        // 0.
        int.TryParse(obj.name, out id);
        ExploreMgr.Instance.GatherResource(id, 1);
        Destroy(obj);

        if (m_count <= 0)
        {
            RecollectFinish();
        }
    }

    void RecollectFinish()
    {
        // Destroys the whole gathering object together with any children still attached.
        Destroy(this.gameObject);
    }

    void Update()
    {
        if (!m_isPopOutFinish)
        {
            return;
        }
        Vector3 euler = transform.localEulerAngles;
        // X and Z are reset to 0 each frame while Y advances by m_rotateSpeed degrees per second.
        transform.localEulerAngles = new Vector3(0f, euler.y + Time.deltaTime * m_rotateSpeed, 0f);
    }
}
