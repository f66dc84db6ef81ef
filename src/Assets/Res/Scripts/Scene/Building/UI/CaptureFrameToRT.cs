/*
 * Captures one blurred frame from its camera into a target texture, then disables itself and the
 * camera so the frozen image stands in for the scene. SetTargetRT arms it, OnRenderImage writes
 * the blurred copy while passing the frame through unchanged, and OnPostRender ends the capture.
 */
using UnityEngine;

public class CaptureFrameToRT : MonoBehaviour
{
    private RenderTexture rt = null;
    private bool captured = false;
	private UnityStandardAssets.ImageEffects.BlurOptimized blur;

	private void Awake()
	{
		blur = gameObject.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
		if (blur == null)
		{
			blur = gameObject.AddComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
		}

		blur.blurShader = Shader.Find("Hidden/FastBlur");
		// Kept disabled so the live image is not blurred; its OnRenderImage is called directly
		// below.
		blur.enabled = false;
		blur.downsample = 2;
	}

	//需要存在ImageEffectBlurOptimized组件才会显示绘制下来的图
	void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
		blur.OnRenderImage(source, rt);

		Graphics.Blit(source, destination);

		captured = true;
	}

	void OnPostRender()
    {
        if (captured)
        {
            this.enabled = false;
            gameObject.GetComponent<Camera>().enabled = false;
			Singleton<BGKeeper>.Instance.SetUICamAsMain();
		}
    }

    public void SetTargetRT(RenderTexture _rt)
    {
        rt = _rt;
        captured = false;
        this.enabled = true;
    }
}
