/*
 * Each frame, mirrors HugeHabitatDinosaurMgr's ShowDinosaur flag into the _OpenScreenDoor property
 * of this object's screen-door material. SetShaderOpen returns early when the state is unchanged,
 * so the materials are touched only on a change.
 */
using UnityEngine;

public class DinosaurCheckOpenScreenDoor : MonoBehaviour
{
    bool shaderOpen;

    void Update()
    {
        if (Singleton<HugeHabitatDinosaurMgr>.Instance.ShowDinosaur)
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
        if (shaderOpen == open)
        {
            return;
        }
        shaderOpen = open;
        // Reading materials gives this renderer its own material instances, so the change affects
        // this object only.
        var mats = GetComponent<SkinnedMeshRenderer>().materials;
        for (int i = 0; i < mats.Length; ++i)
        {
            string shaderName =mats[i].shader.name;
            // Compares the shader name after its first '/'; a name with no '/' is compared whole.
            // Only the first matching material is set.
            if (shaderName.Substring(shaderName.IndexOf('/') + 1) == "dinosaur_common_screendoor")
            {
                mats[i].SetInt("_OpenScreenDoor", open ? 1 : 0);
                break;
            }
        }
    }
}
