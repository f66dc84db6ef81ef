/*
 * Drives a breakable foliage object during exploration. Before it breaks, a piece with
 * isDamagingFoliage set damages whatever its child DamagingZone targets each frame, and it shows a
 * green or red outline while the player stays in its trigger. OnDestructed runs once and does
 * several things in order. It shakes the camera, swaps the whole collider for the fractured parts'
 * colliders, disables the zone and outline, explodes the fracture, reports map coordinates parsed
 * from the name, and spawns loot. It then waits a few frames before restoring the time scale and
 * scheduling removal.
 */
using UnityEngine;
using System.Collections;


public class DestructibleFracture : MonoBehaviour {
    private enum ColorType
    {
        none,
        green, 
        red
    }
    public int type = 1;  //1:baseCollider 2.fracture 3.detectAttack
    bool isDestructed = false;
    public bool isDamagingFoliage = false;  // 这是脱老根用的，脱老根才为true
    public float damageMul = 1f;
    public Renderer outline;
    public Transform turnOffOnDestruct;
    ColorType ct = ColorType.none;
    private Color green = new Color32(81, 246, 48, 255);
    private Color red = new Color32(255, 39, 39, 255);
    DamagingZone dmgZone;
    /// <summary>
    /// When isDamagingFoliage is set, a DamagingZone child must exist, because Start, Update and
    /// OnDestructed use it without checks.
    /// </summary>
    void Start()
    {
        if (isDamagingFoliage)
        {
            dmgZone = transform.GetComponentInChildren<DamagingZone>();
            dmgZone.PlantSetTarget();
        }
        SetFracPartsColliderState(false);
    }

    /// <summary>
    /// Only direct children of a child named "parts" are switched; the part colliders stay off
    /// until OnDestructed enables them.
    /// </summary>
    void SetFracPartsColliderState(bool b)
    {
        Transform fractureParts = transform.Find("parts");
        if (fractureParts != null)
        {
            Collider c = null;
            for (int i = 0; i < fractureParts.childCount; i++)
            {
                c = fractureParts.GetChild(i).GetComponent<Collider>();
                if (c != null)
                {
                    c.enabled = b;
                }
            }
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (isDestructed)
            return;

        if (isDamagingFoliage && !ExploreMgr.Instance.DinoCtrller.IsPreventFoliageDamage())
        {
            //向树施加伤害
            if (dmgZone.HasTarget(false))
            {
                // Damage is truncated to an int, so foliageDamage 15 with damageMul 1.5 gives 22.
                dmgZone.ApplyDamage((int)(ExploreMgr.Instance.CurDifLevel.foliageDamage * damageMul), false);
            }
        }
	}

    public void OnDestructed()
    {
        if (isDestructed)
            return;

        if (turnOffOnDestruct != null)
        {
            turnOffOnDestruct.gameObject.SetActive(false);
        }
        //0 Camera shake
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.OnCameraShake);

        //1 turn off collider
        GetComponent<Collider>().enabled = false;
        isDestructed = true;

        //2 demolish
        SetFracPartsColliderState(true);

        //3 change someting 
        if (isDamagingFoliage)
        {
            dmgZone.enabled = false;
            outline.gameObject.SetActive(false);
            // Clearing the flag makes both trigger callbacks return at once.
            isDamagingFoliage = false;
        }

        //4 explode
        FracturedObject fo = GetComponentInChildren<FracturedObject>();
        if (fo!=null)
        {
            fo.Explode(transform.position, 500, 5, false, true, false, false);
            // A name like "tree_12_7" yields 12 and 7. A part that fails to parse becomes 0, and
            // names without exactly three parts report nothing.
            string[] names = gameObject.name.Split('_');
            if (names.Length == 3)
            {
                int gox;
                int.TryParse(names[1], out gox);
                int goz;
                int.TryParse(names[2], out goz);
                GOISys.Instance.OnFoliageDestroy(gox, goz);
            }
        }

        //5 coin drop
        GOISys.Instance.DynamicAddSpawner(transform.position, ExploreMgr.Instance.CurDifLevel.destructibleLootID);

        //3. freeze on explode
        FreezeOnExplode();
    }

    void FreezeOnExplode()
    {
        StartCoroutine(_FreezeOnExplodeCo());
    }

    IEnumerator _FreezeOnExplodeCo()
    {
        // Waits for twice the number of frames that fit in 0.1 s at the current frame time. At a
        // deltaTime of 0.02 that is 5 times 2, or 10 frames, before the time scale returns to 1
        // and AutoDestroy is added with a 2 second lifetime.
        int count = (int)(0.1 / Time.deltaTime) * 2;
        while(count > 0)
        {
            count--;
            yield return null;
        }
        Time.timeScale = 1;

        AutoDestroy script = gameObject.AddComponent<AutoDestroy>();
        script.m_lifeTime = 2.0f;
    }
    void SetOutlineColor()
    {
        if (ExploreMgr.Instance.DinoCtrller.IsPreventFoliageDamage())
        {
            // ct remembers the applied color, so the material is written only when the state
            // changes.
            if (ct != ColorType.green)
            {
                ct = ColorType.green;
                outline.material.color = green;
            }
        }
        else
        {
            if (ct != ColorType.red)
            {
                ct = ColorType.red;
                outline.material.color = red;
            }
        }
    }

    void OnTriggerStay(Collider col)
    {
        if (!isDamagingFoliage)
        {
            return;
        }
        if (!col.CompareTag("Player"))
        {
            return;
        }
        if (!outline.gameObject.activeSelf)
        {
            outline.gameObject.SetActive(true);
        }
        SetOutlineColor();
    }

    void OnTriggerExit(Collider col)
    {
        if (!isDamagingFoliage)
        {
            return;
        }
        if (!col.CompareTag("Player"))
        {
            return;
        }
        if (outline.gameObject.activeSelf)
        {
            // Resetting ct makes the next stay write the color again.
            ct = ColorType.none;
            outline.gameObject.SetActive(false);
        }
    }
}
