// Stand-in for UnityEngine.Camera, CameraClearFlags and DepthTextureMode (Unity engine API): written from the game's calls.
// Nothing is drawn; the projection is real math on the fixed screen (Screen.width x Screen.height, or the
// target texture's size): perspective from fieldOfView, or orthographic from orthographicSize.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Nothing = 4 }

    [Flags]
    public enum DepthTextureMode { None = 0, DepthNormals = 2 }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> s_all = new List<Camera>();

        public Camera() { s_all.Add(this); }

        /// <summary>The first enabled camera, on an active object, tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                s_all.RemoveAll(c => c.m_destroyed || c.gameObject == null || c.gameObject.m_destroyed);
                foreach (Camera c in s_all)
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // Settings a scene manifest may give; the projection reads them.
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;

        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public DepthTextureMode depthTextureMode { get; set; }
        public RenderTexture targetTexture { get; set; }

        float Width { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        float Height { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        float Aspect { get { return Width / Height; } }
        float HalfHeight(float depth) { return orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        // ---- viewport <-> world (viewport: 0..1 across the screen, z = distance in front of the camera) ----
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float hh = HalfHeight(local.z);
            if (hh == 0f) hh = 1e-6f;
            return new Vector3(0.5f + local.x / (hh * Aspect) * 0.5f, 0.5f + local.y / hh * 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeight(position.z);
            var local = new Vector3((position.x - 0.5f) * 2f * hh * Aspect, (position.y - 0.5f) * 2f * hh, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>The ray from the near plane through the viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.forward : origin - transform.position;
            return new Ray(origin, dir);
        }

        // ---- screen (pixels) ----
        public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Width, position.y / Height, position.z); }
        Vector3 ViewportToScreen(Vector3 v) { return new Vector3(v.x * Width, v.y * Height, v.z); }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreen(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }
}
