/*
 * Cleans a dirt layer off a character's skinned meshes using a camera and a mask material.
 * StartGroom bakes the given dirt texture into a mask render texture with pass 1 and binds that
 * mask as _MaskTex on each renderer's second material. It also records a command buffer that
 * redraws the meshes with pass 0, reading the mask. While grooming, OnPostRender runs that buffer,
 * copies the camera target back into the mask, and reduces the mask into a small progress texture
 * with pass 2 for CheckProgress to read. Init must run before progress checks, and FinishGroom
 * releases the textures after StartGroom.
 */
using UnityEngine;

public class Groom : MonoBehaviour 
{
    public float m_camSize = 0.2f;
    [Range(0, 1)]
    public float m_radius = 1;
    [Range(0, 1)]
    public float m_expand = 0.7f;

    public int m_texSize = 512;
    public int m_progressSample = 16;
    public Material m_matMask;
    public Transform m_target;

    private RenderTexture m_rtMask;
    private RenderTexture m_rtCamTarget;
    private RenderTexture m_rtProgress;
    private UnityEngine.Rendering.CommandBuffer m_renderBuffer;
    private bool m_isGrooming;

    private Texture2D m_texForRead;
    private bool m_markComplete = false;
    private bool m_initCompletionChecked = false;

    // 分步计算，为了避免同帧绘制时间过长
    // 做法： 2步，先绘制，第2帧再算，若最后1帧算出100%覆盖率，那么视为擦完
    //       若中间某一帧遇到0覆盖率，则之后的计算都跳过
    private int m_completionCalcFrameCount = 2;

    /// <summary>
    /// 初始化相关对象
    /// </summary>
	public void Init()
    {
        SetProperty();
        m_texForRead = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        m_texForRead.Apply();
    }

    void OnValidate()
    {
        SetProperty();
    }

    /// <summary>
    /// _UVPerPixel is one texel in UV units, 1/512 for a 512 texture. OnValidate reapplies these
    /// values whenever fields change in the editor.
    /// </summary>
    void SetProperty()
    {
        GetComponent<Camera>().orthographicSize = m_camSize;

        m_matMask.SetFloat("_UVPerPixel",1/(float)m_texSize);
        m_matMask.SetFloat("_Radius",m_radius);
        m_matMask.SetFloat("_Expand",m_expand);
    }

    /// <summary>
    /// 开始清理
    /// </summary>
	public float StartGroom(Texture2D dirtTex)
	{
        // Both return paths give -1. When the target has no active skinned mesh, nothing is
        // allocated or started.
        float result = -1;

        //1 角色进度
        Renderer[] rendererlist = m_target.GetComponentsInChildren<SkinnedMeshRenderer>(false);
        if (rendererlist.Length < 1)
            return result;

        //2 确定renderer列表
        m_rtMask = RenderTexture.GetTemporary(m_texSize, m_texSize, 0, RenderTextureFormat.ARGB32);
        RenderTexture.active = m_rtMask;
        GL.Clear(true, true, Color.clear);
        RenderTexture.active = null;

        // RenderTexture target = Camera target
        m_rtCamTarget = RenderTexture.GetTemporary(m_texSize, m_texSize, 0, RenderTextureFormat.ARGB32);
        m_rtCamTarget.DiscardContents();

        //计算污渍面积
        m_rtProgress = RenderTexture.GetTemporary(4, 4, 0, RenderTextureFormat.ARGB32);
        RenderTexture.active = m_rtProgress;
        GL.Clear(true, true, Color.clear);
        RenderTexture.active = null;

        //3 用第一次的渲染覆盖替换第二次的贴图
        for (int i = 0; i < rendererlist.Length; ++i)
        {
            // Only renderers with at least two materials receive the mask, and only on their
            // second slot.
            if (rendererlist[i].materials.Length > 1)
            {
                rendererlist[i].materials[1].SetTexture("_MaskTex", m_rtMask);
            }
        }
        
        GetComponent<Camera>().targetTexture = m_rtCamTarget; // use camRT 支持camera offset ,1st comp to RT
        if (m_renderBuffer == null)
        {
            m_renderBuffer = new UnityEngine.Rendering.CommandBuffer();
        }

        m_renderBuffer.Clear();

        UnityEngine.Rendering.RenderTargetIdentifier rtId = new UnityEngine.Rendering.RenderTargetIdentifier(m_rtCamTarget);
        m_renderBuffer.SetRenderTarget(rtId); // Cam -> RT

        // This first pass runs only once, drawing submesh 0 with pass 1 so that the dirt texture
        // becomes the starting mask.
        m_matMask.SetTexture("_MainTex", dirtTex); // 2nd comp
        for (int i = 0; i < rendererlist.Length; ++i)
        {
            m_renderBuffer.DrawRenderer(rendererlist[i], m_matMask, 0, 1);
        }

        Graphics.ExecuteCommandBuffer(m_renderBuffer);
        m_renderBuffer.Clear(); //再次执行RT->RT的清除

        //4 RT(result) -> m_rtMask
        Graphics.Blit(m_rtCamTarget, m_rtMask);

        // The recorded buffer now reads the mask that it writes back into through the camera
        // target, so each frame builds on the last. It is executed in OnPostRender, not here.
        m_matMask.SetTexture("_MainTex", m_rtMask);
        m_renderBuffer.SetRenderTarget(rtId);

        for (int i = 0; i < rendererlist.Length; ++i)
        {
            m_renderBuffer.DrawRenderer(rendererlist[i], m_matMask, 0, 0);
        }

        m_isGrooming = true;
        m_initCompletionChecked = false;
        m_markComplete = false;

        return result;
    }

    /// <summary>
    /// 不在OnRenderImage里每帧绘制和RT->RT的copy,不仅强制第一阶段显示为原图,而且重复copy消耗太大
    /// </summary>
    public void FinishGroom()
    {
        // m_texForRead is dropped, so Init must run again before the next progress check;
        // m_renderBuffer exists only after StartGroom.
        m_isGrooming = false;
        GetComponent<Camera>().targetTexture = null;

        RenderTexture.ReleaseTemporary(m_rtMask);
        m_rtMask = null;
        RenderTexture.ReleaseTemporary(m_rtProgress);
        m_rtProgress = null;
        if (m_rtCamTarget != null)
        {
            RenderTexture.ReleaseTemporary(m_rtCamTarget);
            m_rtCamTarget = null;
        }

        m_renderBuffer.Clear();
        m_texForRead = null;
    }

    public float CheckProgress()
    {
        // Progress comes from the shader-reduced texture rather than from sampling the mask.
        return _CheckProgress_byshader();
    }

    /// <summary>
    /// 获取当前进度
    /// </summary>
	public float _CheckProgress()
    {
        float result = -1;
        if (m_rtMask != null)
        {
            RenderTexture.active = m_rtMask;
            Rect rect = new Rect(0, 0, 1, 1);
            float combinedProgress = 0.0f;
            // With 512 texels and 16 samples, the step is 32 and the offset 8. Pixels 8, 40, … 488
            // are read on each axis, and the sum of alpha times blue is divided by 256.
            float totalWeight = m_progressSample * m_progressSample * 1.0f;
            int pixelStep = m_texSize / m_progressSample;
            int offset = m_progressSample / 2;
            for (int j = 0; j < m_progressSample; ++j)
            {
                for (int i = 0; i < m_progressSample; ++i)
                {
                    rect.x = pixelStep*i + offset;
                    rect.y = pixelStep*j + offset;
                    m_texForRead.ReadPixels(rect, 0, 0);
                    Color tempColor = m_texForRead.GetPixel(0, 0);
                    combinedProgress += tempColor.a * tempColor.b;
                }
            }
            RenderTexture.active = null;
            result = combinedProgress / totalWeight;
        }

        // 优化性能，在无需清理阶段减少独占时间
        // 做法为： 前两帧分析覆盖率，若1帧遇到0覆盖率时，则之后都视为覆盖率0
        // 若最后1帧为100%覆盖时，则判定为全部擦完
        if (!m_initCompletionChecked)
        {
            // On the first call only, a zero reading marks the groom complete and returns 1; every
            // later call then returns 0. Otherwise the measured value is returned.
            m_initCompletionChecked = true;
            if (result == 0)
            {
                m_markComplete = true;
                return 1f;
            }
        }
        else
        {
            if (m_markComplete)
                return 0f;
        }

        return result;
    }
    public float _CheckProgress_byshader()
    {
        float result = -1;
        if (m_rtMask != null)
        {
            RenderTexture.active = m_rtProgress;
            // The reading is the red channel of the progress texture's first texel. ReadPixels
            // copies from the active render texture into the CPU-side 1x1 texture that GetPixel
            // reads.
            m_texForRead.ReadPixels(new Rect(0, 0, 1, 1), 0, 0);
            RenderTexture.active = null;
            result = m_texForRead.GetPixel(0, 0).r;
        }
        return result;
    }

    void OnPostRender()
    {
        if (!m_isGrooming)
            return;

        // Order matters here: the buffer draws into the camera target, which is copied into the
        // mask before pass 2 measures it.
        Graphics.ExecuteCommandBuffer(m_renderBuffer);
        Graphics.Blit(m_rtCamTarget, m_rtMask);
        Graphics.Blit(m_rtMask, m_rtProgress, m_matMask, 2);
    }

    void _OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (!m_isGrooming)
        {
            Graphics.Blit(source, destination);
            return;
        }
        Graphics.ExecuteCommandBuffer(m_renderBuffer);

        RenderTexture rt = RenderTexture.GetTemporary(m_texSize, m_texSize, 0, RenderTextureFormat.ARGB32);
        Graphics.Blit(m_rtMask, rt, m_matMask, 3);
        Graphics.Blit(rt, destination);
        RenderTexture.ReleaseTemporary(rt);

        Graphics.Blit(m_rtMask, m_rtProgress, m_matMask, 2);
    }
}
