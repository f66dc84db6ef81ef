/*
 * Each frame, turns the material's _OpenScreenDoor flag on while dinosaurs are shown and the
 * habitat camera overlaps this transform, and turns it off otherwise.
 */
using UnityEngine;

/// <summary>
/// 检测镜头与设施的位置是否重叠,如果重叠,开启设施的透视着色效果
/// </summary>
public class CheckFacilityDistance : MonoBehaviour {

    bool shaderOpen;
    void Update()
    {
        if (Singleton<HugeHabitatDinosaurMgr>.Instance.ShowDinosaur
            && HugeHabitatCameraCtrl.Instance.CheckOverlap(this.transform))
        {
            SetShaderOpen(true);
        }
        else
        {
            SetShaderOpen(false);
        }
    }

    void SetShaderOpen(bool open)
    {
        // The cached state limits material writes to real changes; reading Renderer.material gives
        // this renderer its own copy of the material.
        if (shaderOpen == open)
            return;
        shaderOpen = open;
        GetComponent<MeshRenderer>().material.SetInt("_OpenScreenDoor", (open ? 1 : 0));
    }
}
