/*
 * Swaps objects on the Destructible layer that lie between this object and the main camera to the
 * shader found at NextIsland/Lit_Bayer, and puts their own shader back once they are out of the
 * way. Update first finds the camera, then runs a sphere cast only on every fourth frame.
 * tempShader remembers each swapped object's original shader. goCatch keeps a countdown per object
 * that delays restoring a freshly swapped object and blocks re-swapping a freshly restored one
 * until it reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class OcclusionTrigger : MonoBehaviour
{

    ///半径小；要检测的物体需要在Destructible层

    private RaycastHit[] hitInfo_in;
    /// <summary>
    /// Radius of the swept sphere, in world units.
    /// </summary>
    private float radius_in = 0.4f;
    private GameObject cam;

    /// <summary>
    /// Holds a bit mask, not a layer index: Start shifts 1 by the Destructible layer number so the
    /// value can go straight to SphereCastAll.
    /// </summary>
    private int layer;

    /// <summary>
    /// Camera-to-object distance, measured once when the camera is first found and not updated
    /// afterwards; the cast reaches twice this far.
    /// </summary>
    private float dis;
    private Shader shaderPre;

    /// <summary>
    /// Frames to skip before the next cast: starting from 3, Update returns on three frames and
    /// casts on the fourth, then resets to 3.
    /// </summary>
    private int checkFreq = 3;

    /// <summary>
    /// Original shader of each object now showing shaderPre; an entry is dropped only after that
    /// shader is put back or the object is destroyed.
    /// </summary>
    Dictionary<GameObject, Shader> tempShader = new Dictionary<GameObject, Shader>();
    /// <summary>
    /// Countdown in casting passes, set to 10 on swap and again on restore, lowered by one each
    /// pass and dropped at zero; with a cast every fourth frame, 10 passes is about 40 frames.
    /// </summary>
    Dictionary<GameObject, int> goCatch = new Dictionary<GameObject, int>();

    // Use this for initialization
    void Start()
    {
        layer = 1 << LayerMask.NameToLayer("Destructible");
        shaderPre = Shader.Find("NextIsland/Lit_Bayer");
    }

    // Update is called once per frame
    void Update()
    {
        if (cam == null)
        {
            cam = Camera.main.gameObject;
            dis = Vector3.Distance(cam.transform.position, this.transform.position);
            // The frame that finds the camera only records the distance; casting starts on a later
            // frame.
            return;
        }

        if (checkFreq > 0)
        {
            checkFreq--;
            return;
        }
        checkFreq = 3;

        Vector3 direction = cam.transform.position - this.transform.position;

        //小球盒主角，判定故事中的角色是否在镜头与主角之间
        hitInfo_in = Physics.SphereCastAll(this.transform.position + Vector3.up, radius_in, direction, 2 * dis, layer);

        //遍历筛选啊
        List<GameObject> hittedObj = new List<GameObject>();
        if (hitInfo_in != null && hitInfo_in.Length > 0)
        {
            for (int i = 0; i < hitInfo_in.Length; i++)
            {
                // Every hit is listed, even the ones skipped below, so that objects still in the
                // way are not restored in this pass.
                var selectedObj = hitInfo_in[i].collider.gameObject;
                hittedObj.Add(selectedObj);

                //注意是否已经记录进去了
                if (tempShader.ContainsKey(selectedObj))
                {
                    continue;
                }
                if (goCatch.ContainsKey(selectedObj))
                {
                    continue;
                }
                // GetComponentsInChildren includes the object itself; only the first enabled
                // renderer found gets its shader swapped, and objects with none are left
                // untouched.
                Renderer[] rendereres = selectedObj.GetComponentsInChildren<Renderer>();
                Renderer ren = null;
                for (int j = 0; j < rendereres.Length; j++)
                {
                    if (rendereres[j].enabled)
                    {
                        ren = rendereres[j];
                        break;
                    }
                }
                if (ren == null)
                {
                    continue;
                }
                // ren.material gives this renderer its own material instance, so changing its
                // shader does not change other objects that share the material asset.
                tempShader.Add(selectedObj, ren.material.shader);
                goCatch.Add(selectedObj, 10);
                ren.material.shader = shaderPre;
            }
        }

        List<GameObject> removeRenderList = new List<GameObject>();
        if (goCatch.Count > 0)
        {
            // The keys are copied first because the loop changes dictionary values, which would
            // break a direct enumeration of goCatch.
            List<GameObject> backCatch = new List<GameObject>(goCatch.Keys);
            for (int i = 0; i < backCatch.Count; i++)
            {
                goCatch[backCatch[i]]--;
                if (goCatch[backCatch[i]] == 0)
                {
                    removeRenderList.Add(backCatch[i]);
                }
            }
        }

        for (int i = 0; i < removeRenderList.Count; i++)
        {
            goCatch.Remove(removeRenderList[i]);
        }

        removeRenderList = new List<GameObject>();

        //遍历回复材质
        if (tempShader.Count > 0)
        {
            foreach (KeyValuePair<GameObject, Shader> pair in tempShader)
            {
                // Restores only objects that were not hit in this pass and whose countdown has
                // already run out.
                if (!hittedObj.Contains(pair.Key) && !goCatch.ContainsKey(pair.Key))
                {
                    if (pair.Key == null)//切换场景的时候金币被消除了
                    {
                        removeRenderList.Add(pair.Key);
                        continue;
                    }

                    Renderer[] rendereres = pair.Key.GetComponentsInChildren<Renderer>();
                    Renderer ren = null;
                    for (int j = 0; j < rendereres.Length; j++)
                    {
                        if (rendereres[j].enabled)
                        {
                            ren = rendereres[j];
                            break;
                        }
                    }
                    if (ren != null)
                    {
                        ren.material.shader = pair.Value;
                    }

                    // Restarts the countdown so the hit loop skips this object for the next 10
                    // passes, even if it is back in the way.
                    goCatch.Add(pair.Key, 10);
                    // Removal waits for the loop below because tempShader is being enumerated
                    // here.
                    removeRenderList.Add(pair.Key);
                }
            }
        }

        for (int i = removeRenderList.Count - 1; i >= 0; i--)
        {
            tempShader.Remove(removeRenderList[i]);
        }
    }
}
