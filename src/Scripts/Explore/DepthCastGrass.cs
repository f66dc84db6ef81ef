/*
 * Counts the trigger colliders on masked layers that overlap this object. Once per frame it
 * switches the collector's depth-normal capture onto this renderer's material when the count rises
 * from zero, and off when the count drops to zero. The enter and exit callbacks only adjust the
 * count, and Update compares it with last frame's value.
 */
using UnityEngine;

public class DepthCastGrass : MonoBehaviour
{
    public LayerMask mask;
    public DepthNormalToRT collector;

    private Material m_mat;

    private int casterCount = 0;
    private int lastFrameCasterCount = 0;

    // Use this for initialization
    void Start ()
    {
        m_mat = GetComponent<MeshRenderer>().material;
    }

    // Update is called once per frame
    void Update ()
    {
        if (casterCount != lastFrameCasterCount)
        {
            if (casterCount <= 0)
            {
                // The clamp keeps extra exits from driving the count negative.
                casterCount = 0;
                collector.CastOff(m_mat);
            }
            else
            {
                // Capture switches on only on the transition from zero, not for each additional
                // caster.
                if (lastFrameCasterCount <= 0)
                {
                    collector.CastOn(m_mat);
                }
            }
        }
        lastFrameCasterCount = casterCount;
    }

    // Only the other trigger can enter
    void OnTriggerEnter(Collider col)
    {
        if (!col.isTrigger)
        {
            return;
        }

        // Checks whether the collider's layer bit is set in the mask; for example, layer 8 tests
        // bit value 256.
        if (0 == (mask & 1 << col.gameObject.layer))
        {
            return;
        }

        casterCount++;
    }

    void OnTriggerExit(Collider col)
    {
        if (!col.isTrigger)
        {
            return;
        }

        if (0 == (mask & 1 << col.gameObject.layer))
        {
            return;
        }

        casterCount--;
    }
}
