// Stand-in for the Unity Standard Assets image effect BlurOptimized (UnityStandardAssets.ImageEffects): written
// from the game's calls (CaptureFrameToRT adds it, sets its shader and downsample, and calls OnRenderImage).
// Plain: nothing is rendered, so it blurs nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
        public Shader blurShader;
        public int downsample;

        public void OnRenderImage(RenderTexture source, RenderTexture destination) { }
    }
}
