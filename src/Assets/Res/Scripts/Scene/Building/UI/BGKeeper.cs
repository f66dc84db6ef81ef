/*
 * Shows a full-screen blurred snapshot of the main camera behind the UI. SetupBG creates or reuses
 * a RawImage under the canvas root at the given sibling index and points a CaptureFrameToRT on the
 * camera at a quarter-size render texture. After the capture, that component switches the camera
 * off and makes the UI camera clear to a solid colour. Release turns both back and frees the
 * object and the texture.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class BGKeeper : Singleton<BGKeeper>
{
	private GameObject curBg = null;
	private RenderTexture bgTex = null;
	/// <summary>
	/// Right-shift applied to each screen side; 2 divides by 4, e.g. 1920x1080 becomes 480x270.
	/// </summary>
	private int downsample = 2;
	/// <summary>
	/// Last non-null Camera.main, kept because Camera.main stops returning the camera once capture
	/// disables it, and Release must still re-enable it.
	/// </summary>
	private Camera backup;

	public void SetupBG(int siblingIndex)
	{
		if (curBg == null)
		{
			curBg = new GameObject("_CommonBG_", typeof(RectTransform));
			curBg.transform.SetParent(SingletonMonoBehaviour<Core>.Instance.m_canvasRoot);
			curBg.transform.localScale = Vector3.one;
			RectTransform rect = curBg.GetComponent<RectTransform>();
			rect.anchorMin = Vector2.zero;
			rect.anchorMax = new Vector2(1, 1);
			rect.sizeDelta = Vector2.zero;
			curBg.layer = LayerMask.NameToLayer("UI");
		}

		curBg.transform.SetSiblingIndex(siblingIndex);
		int width = Screen.width >> downsample;
		int height = Screen.height >> downsample;
		if (bgTex == null)
		{
			bgTex = RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.RGB565);
		}
		bgTex.DiscardContents();

		Camera mainCam = Camera.main;
		if (mainCam != null)
		{
			backup = mainCam;
		}
		// The capture component is added on first use; its Awake then sets up the blur.
		CaptureFrameToRT ctrl = backup.GetComponent<CaptureFrameToRT>();
		if (ctrl == null)
		{
			ctrl = backup.gameObject.AddComponent<CaptureFrameToRT>();
		}

		ctrl.enabled = true;
		ctrl.SetTargetRT(bgTex);

		RawImage bgTexLayer = curBg.GetComponent<RawImage>();
		if (bgTexLayer == null)
		{
			bgTexLayer = curBg.AddComponent<RawImage>();
		}

		bgTexLayer.texture = bgTex;
	}

	public void Release()
	{
		if (backup != null)
		{
			backup.enabled = true;
			CaptureFrameToRT ctrl = backup.GetComponent<CaptureFrameToRT>();
			ctrl.enabled = false;
		}

		ResetUICam();

		if (curBg != null)
		{
			GameObject.Destroy(curBg);
			curBg = null;
		}

		if (bgTex != null)
		{
			RenderTexture.ReleaseTemporary(bgTex);
			bgTex = null;
		}
	}

	public void SetUICamAsMain()
	{
		SingletonMonoBehaviour<Core>.Instance.UICam.clearFlags = CameraClearFlags.SolidColor;
	}

	public void ResetUICam()
	{
		SingletonMonoBehaviour<Core>.Instance.UICam.clearFlags = CameraClearFlags.Nothing;
	}
}
