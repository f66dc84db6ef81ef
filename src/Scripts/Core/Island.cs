using UnityEngine;

namespace Farmland
{
    /// <summary>
    /// The island scene's own component (Core.CurrentIsland): registers itself with Core when the island scene loads
    /// and holds the island's roots and cameras.
    /// Exit hides the island while an inner scene (stable, hatch cave, breed house, talent) is shown over it; Enter shows it again.
    /// </summary>
    public class Island : MonoBehaviour
    {
        /// <summary>"SceneRoot": the island's scenery, chunks and buildings.</summary>
        public GameObject m_sceneRoot;

        /// <summary>Parent of the chunk objects ChunkMgr spawns.</summary>
        public Transform m_chunkRoot;

        /// <summary>Parent of the building objects.</summary>
        public Transform m_buildingRoot;

        /// <summary>The island camera's swipe/pinch/focus controller.</summary>
        public CameraCtrl m_playModeCamera;

        /// <summary>Renders the "MovingBuild" layer over the island while a building is lifted.</summary>
        public Camera m_movingBuildCamera;

        /// <summary>The camera the island is seen through.</summary>
        public Camera CurrentCamera
        {
            get { return m_playModeCamera.m_camera; }
        }

        private void Awake()
        {
            m_movingBuildCamera.enabled = false;
            Core.Instance.CurrentIsland = this;
        }

        public void Enter()
        {
            m_sceneRoot.SetActive(true);
            m_playModeCamera.enabled = true;
            Core.Instance.m_buildingUIRoot.gameObject.SetActive(true);
        }

        public void Exit()
        {
            m_sceneRoot.SetActive(false);
            m_playModeCamera.enabled = false;
            Core.Instance.m_buildingUIRoot.gameObject.SetActive(false);
        }

        public void BackToMainUI()
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.MainUI);
        }

        public void EnableMovingBuildCamera()
        {
            m_movingBuildCamera.enabled = true;
        }

        public void DisableMovingBuildCamera()
        {
            m_movingBuildCamera.enabled = false;
        }
    }
}
