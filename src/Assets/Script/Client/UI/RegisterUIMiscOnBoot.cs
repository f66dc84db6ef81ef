/*
 * On Awake, finds three children by path and stores them in Core as the building UI root, the
 * overlay canvas root and the UI camera.
 */
using UnityEngine;

public class RegisterUIMiscOnBoot : MonoBehaviour
{
    void Awake()
    {
        SingletonMonoBehaviour<Core>.Instance.m_buildingUIRoot = FindObj("Canvas_BuildingUIRoot");
        SingletonMonoBehaviour<Core>.Instance.m_canvasRoot = FindObj("Canvas_Overlay");
        SingletonMonoBehaviour<Core>.Instance.UICam = FindObj("_Camera").GetComponent<Camera>();
    }

    Transform FindObj(string path)
    {
        var obj = transform.Find(path);
        // A missing path is only logged, and null is still returned.
        if (obj == null)
        {
            Utility.LogAssertionFormat("cant find obj : {0}" , path);
        }

        return obj;
    }
}
