/*
 * Drives a camera that renders depth-normals through mat into a temporary square texture and hands
 * that texture to materials as _NormalTex. Awake leaves everything disabled. CastOn acquires the
 * texture and enables the camera and this component, and CastOff releases the texture and disables
 * both.
 */
using UnityEngine;

public class DepthNormalToRT : MonoBehaviour
{
    public Material mat;
    public int texSize;

    private Camera cam;

    public RenderTexture rt;

    void Awake()
    {
        cam = GetComponent<Camera>();
        cam.depthTextureMode = DepthTextureMode.DepthNormals;
        cam.targetTexture = null;
        cam.enabled = false;
        this.enabled = false;
    }

    public void UpdateCamSetting(LayerMask mask, float orthSize)
    {
        GetComponent<Camera>().cullingMask = mask;
        GetComponent<Camera>().orthographicSize = orthSize;
    }

    public void CastOn(Material m)
    {
        if (null == rt)
        {
            // The texture is allocated only while none is held, at texSize by texSize with a
            // 16-bit depth buffer.
            rt = RenderTexture.GetTemporary(texSize, texSize, 16);
        }

        if(!cam.enabled)
        {
            cam.enabled = true;
        }

        cam.targetTexture = rt;

        m.SetTexture("_NormalTex", rt);

        this.enabled = true;
    }

    public void CastOff(Material m)
    {
        if(cam.enabled)
        {
            cam.enabled = false;
        }

        if(null != rt)
        {
            // The texture returns to the temporary pool, so rt is cleared right after.
            RenderTexture.ReleaseTemporary(rt);
        }
        rt = null;

        cam.targetTexture = null;

        m.SetTexture("_NormalTex", null);

        this.enabled = false;
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // This callback runs only while the component is enabled, that is, between CastOn and
        // CastOff.
        Graphics.Blit(source, destination, mat);
    }
}
