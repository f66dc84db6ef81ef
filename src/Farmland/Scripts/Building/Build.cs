/*
 * Runs one placeable island building from tap and drag input through placement and its upgrade
 * lifecycle. While editing, m_curPosX/Z hold the previewed centre cell and buildData.m_rtData
 * holds the committed one. The footprint helpers (GetStartX/Z, GetChunkX/Z, GetCellX/Z) turn these
 * cells into chunk cells for the validity checks and for marking cells free or occupied. Upgrades
 * move m_upgradeStage from Free or Start to Upgrading, Finish, optionally End, then back to Free.
 * CreateModel rebuilds the model under modelRoot to match the stage. Update drives the edit lerp,
 * the tap bounce, the level-up timeout check and the long-press arrow UI every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Farmland.Data;
using Farmland;
using ch.sycoforge.Decal;
using UnityEngine.EventSystems;
using Newtonsoft.Json.Linq;

namespace Farmland
{
    public class Build : GestureItemBase
    {
        /// <summary>
        /// The building's two modes: Show is placed on the grid, and Edit is lifted so it can be
        /// dragged to a new cell.
        /// </summary>
        public enum BuildState
        {
            Show,
            Edit
        }

        /// <summary>
        /// Backing field for buildState. It changes only at the end of the setter, so code the
        /// setter calls still sees the old state.
        /// </summary>
        private BuildState m_bldState;
        protected bool m_isTapAnimPlay;
        /// <summary>
        /// Index into m_scaleArry of the scale keyframe the tap bounce is heading toward.
        /// </summary>
        private int m_scaleIdx;
        /// <summary>
        /// Scale keyframes for the tap bounce. Init fills them, so the bounce needs Init to have
        /// run first.
        /// </summary>
        private List<Vector3> m_scaleArry = new List<Vector3>();
        /// <summary>
        /// Shadow decal found by _CreateShadow after a short delay. It is shown only in Edit state
        /// and may stay null.
        /// </summary>
        protected EasyDecal m_easyDecal;
        /// <summary>
        /// Centre cell being previewed during a drag or edit. It may differ from
        /// buildData.m_rtData.m_posX until On_DragEnd commits it.
        /// </summary>
        private int m_curPosX;
        private int m_curPosZ;
        /// <summary>
        /// Position that Update eases toward the previewed cell when the building is in Edit state
        /// and not being dragged.
        /// </summary>
        private Vector3 m_curLerpPos;
        public LevelUpProgressUI m_levelUpProgressUI;
        protected BuildingArrowUI m_arrowUI;
        protected BuildingData m_buildData;
        /// <summary>
        /// Lerp speed for the tap bounce. Each frame it moves about 6 * deltaTime of the remaining
        /// gap, which is roughly 0.1 at 60 fps.
        /// </summary>
        private float m_scaleDamp = 6f;
        /// <summary>
        /// Horizontal plane at the building's ground height. On_Drag raycasts the pointer onto it.
        /// </summary>
        private Plane m_curPlane;
        private bool m_isDraging;

        /// <summary>
        /// Unlike the other list fields, this one is not read or written anywhere in this class.
        /// </summary>
        protected List<RaycastResult> m_rayCastResults = new List<RaycastResult>();
        /// <summary>
        /// Seconds a press must be held on this building before ShowArrowUI opens the arrow UI.
        /// </summary>
        protected float m_showArrowTime = 0.25f;

        //uplift effect
        public int m_height = 7;
        public Vector2 m_offset = new Vector2(0f, 0f);
        public float m_maxPinch = 150.0f;

        /// <summary>
        /// Cell and rotation recorded on entering Edit, so BackToStartDragPos can restore them.
        /// They stay -1 until the building first enters Edit.
        /// </summary>
        private int m_startEditPosX = -1;
        private int m_startEditPosZ = -1;
        private int m_startEditRotate = -1;
        protected List<ProduceTaskData> m_listTasks;
        private Transform m_modelRoot;
        protected Transform m_dinoRoot;
        private Transform m_animRoot;
        protected bool m_canShowArrow;
        private CameraTemp m_curCam;

        /// <summary>
        /// Searches the model hierarchy on every access instead of caching, so it follows model
        /// swaps made by CreateModel.
        /// </summary>
        public Animator BuildAnimator
        {
            get
            {
                return modelRoot.GetComponentInChildren<Animator>();
            }
        }

        /// <summary>
        /// Switching state runs all side effects in the setter, and setting the current state again
        /// does nothing. Entering Edit frees the footprint cells and records the start cell and
        /// rotation. It also raises the model, shows the shadow and moves it to the MovingBuild
        /// layer. Entering Show occupies the committed cells, snaps to the grid and restores
        /// layers, UI and camera.
        /// </summary>
        public virtual BuildState buildState
        {
            get
            {
                return m_bldState;
            }

            set
            {
                if (value == m_bldState)
                {
                    return;
                }

                // Place -> Edit
                if (value == BuildState.Edit)
                {
                    // Only a building already on the grid owns cells, so one just dragged out of
                    // the shop has nothing to release.
                    if (!buildData.m_rtData.m_dragFromShop)
                    {
                        SetBuildCellType(buildData.m_rtData.m_posX, buildData.m_rtData.m_posZ, CellType.free);
                    }
                    m_curPosX = buildData.m_rtData.m_posX;
                    m_curPosZ = buildData.m_rtData.m_posZ;
                    m_startEditPosX = m_curPosX;
                    m_startEditPosZ = m_curPosZ;
                    // The rotation is truncated to whole degrees, because BackToStartDragPos
                    // restores it from an int.
                    m_startEditRotate = (int)modelRoot.eulerAngles.y;
                    // Starts the edit lerp from where the building stands, so it does not jump on
                    // the first frame of Update.
                    m_curLerpPos = transform.position;

                    if (BuildAnimator != null)
                    {
                        BuildAnimator.SetTrigger("buildingUp");
                    }
                    m_height += 5;
                    if (m_easyDecal != null)
                    {
                        m_easyDecal.enabled = true;
                    }
                    // change layer
                    Utility.ChangeChildrenLayers(gameObject, LayerMask.NameToLayer("MovingBuild"));
                    Core.Instance.CurrentIsland.EnableMovingBuildCamera();

                    if (buildData.m_rtData.m_level > 0)
                    {
                        PreHoldEffectMgr.instance.ShowBuildingUpEffect(transform, Vector3.zero);
                    }

                    //clear ui
                    Singleton<UIMgr>.Instance.Exit(UIResource.MainUI);
                    Singleton<UIMgr>.Instance.Exit(UIResource.HugeHabitatUI);

                    if (Core.Instance.m_editorMode)
                    {
                        WorldEditor.Instance.OperateEnable = false;
                    }
                }
                // Edit -> Place
                else if (value == BuildState.Show)
                {
                    // Marks the committed cells from m_rtData, not the previewed m_curPosX/Z. A
                    // drop that On_DragEnd rejected therefore re-occupies the old footprint.
                    SetBuildCellType(buildData.m_rtData.m_posX, buildData.m_rtData.m_posZ, CellType.occupied);

                    buildData.m_rtData.m_dragFromShop = false;
                    buildData.m_rtData.m_dragFromBag = false;
                    // Each placement ties the building to whichever island is current at that
                    // moment.
                    buildData.m_rtData.m_islandID = Singleton<IslandDataMgr>.Instance.CurrentIsland.id;
                    Vector3 newPos = transform.position;
                    newPos.x = WorldToRealPosX(buildData.m_rtData.m_posX);
                    newPos.z = WorldToRealPosZ(buildData.m_rtData.m_posZ);
                    // Height comes from GetBuildCellHeight, which uses m_curPosX/Z. On_DragEnd
                    // keeps those equal to the committed cell.
                    newPos.y = GetHeight();
                    transform.position = newPos;

                    if (BuildAnimator != null)
                    {
                        BuildAnimator.SetTrigger("buildingDown");
                    }
                    m_height -= 5;
                    if (m_easyDecal != null)
                    {
                        m_easyDecal.enabled = false;
                    }
                    modelRoot.eulerAngles = Vector3.up * buildData.m_rtData.m_rotate;
                    // change layer
                    Utility.ChangeChildrenLayers(gameObject, LayerMask.NameToLayer("Build"));
                    // The first model child may hold a DinoRoot, which needs its own layer after
                    // the whole tree was just set to Build.
                    Transform trans = modelRoot.GetChild(0);
                    if (trans != null)
                    {
                        Transform dinoRoot = trans.Find("DinoRoot");
                        if (dinoRoot != null)
                        {
                            Utility.ChangeChildrenLayers(dinoRoot.gameObject, LayerMask.NameToLayer("Dino_Home"));
                        }
                    }
                    Core.Instance.CurrentIsland.DisableMovingBuildCamera();
                    //刷新容量
                    Singleton<MsgMgr>.Instance.BroadCast(MsgType.UpdateMainUI);

                    //storage ui
                    if (BuildingMoveUI.Instance != null)
                    {
                        BuildingMoveUI.SetShow(false);
                    }

                    PreHoldEffectMgr.instance.ShowBuildingDownEffect(transform, Vector3.zero);

                    // The island id is compared to a fixed value to decide which of the two main
                    // UIs to reopen after placement.
                    if (Singleton<IslandDataMgr>.Instance.CurrentIsland.id == 101)
                    {
                        Singleton<UIMgr>.Instance.OpenUI(UIResource.HugeHabitatUI);
                    }
                    else
                    {
                        Singleton<UIMgr>.Instance.OpenUI(UIResource.MainUI);
                    }

                    if (Core.Instance.m_editorMode)
                    {
                        WorldEditor.Instance.OperateEnable = true;
                    }
                }

                // Assigned last, so On_LongTap can set the previous selection back to Show before
                // this building enters Edit.
                m_bldState = value;
            }
        }

        /// <summary>
        /// 高度一致是否可以放置
        /// </summary>
        public bool isHeightValid
        {
            // True when every footprint cell in a loaded chunk has the same height. Cells whose
            // chunk is missing are skipped, and the first found height is the reference. With no
            // loaded chunk under the footprint at all, the result is true.
            get
            {
                int startX = GetStartX();
                int startZ = GetStartZ();

                int height = -1;

                for (int x = 0; x < buildData.m_cfgData.gridSizeX; x++)
                {
                    for (int z = 0; z < buildData.m_cfgData.gridSizeZ; z++)
                    {
                        int xx = startX + x;
                        int zz = startZ + z;

                        int chunkX = GetChunkX(xx);
                        int chunkZ = GetChunkZ(zz);
                        Chunk c = ChunkMgr.Instance.GetChunk(chunkX, chunkZ);

                        if (c != null)
                        {
                            int cellX = GetCellX(xx);
                            int cellZ = GetCellZ(zz);
                            int h = c.GetCellHeight(cellX, cellZ);

                            if (height == -1)
                            {
                                height = h;
                            }

                            if (height != h)
                            {
                                return false;
                            }
                        }
                    }
                }

                return true;
            }
        }


        /// <summary>
        /// 是否可以放置
        /// </summary>
        public bool isLocationValid
        {
            // Same loop as isHeightValid, but it also fails on any cell that is not free. So a
            // drop needs a free, flat footprint, and cells in unloaded chunks are ignored.
            get
            {
                int startX = GetStartX();
                int startZ = GetStartZ();

                int height = -1;

                for (int x = 0; x < buildData.m_cfgData.gridSizeX; x++)
                {
                    for (int z = 0; z < buildData.m_cfgData.gridSizeZ; z++)
                    {
                        int xx = startX + x;
                        int zz = startZ + z;

                        int chunkX = GetChunkX(xx);
                        int chunkZ = GetChunkZ(zz);
                        Chunk c = ChunkMgr.Instance.GetChunk(chunkX, chunkZ);

                        if (c != null)
                        {
                            int cellX = GetCellX(xx);
                            int cellZ = GetCellZ(zz);

                            if (!c.IsCellFree(cellX, cellZ))
                            {
                                return false;
                            }

                            int h = c.GetCellHeight(cellX, cellZ);

                            if (height == -1)
                            {
                                height = h;
                            }

                            if (height != h)
                            {
                                return false;
                            }
                        }
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Same loop again, failing on any locked cell or uneven height. It does not test whether
        /// cells are free, so pair it with isLocationValid when placing.
        /// </summary>
        public bool IsLocationUnlock
        {
            get
            {
                int startX = GetStartX();
                int startZ = GetStartZ();

                int height = -1;

                for (int x = 0; x < buildData.m_cfgData.gridSizeX; x++)
                {
                    for (int z = 0; z < buildData.m_cfgData.gridSizeZ; z++)
                    {
                        int xx = startX + x;
                        int zz = startZ + z;

                        int chunkX = GetChunkX(xx);
                        int chunkZ = GetChunkZ(zz);
                        Chunk c = ChunkMgr.Instance.GetChunk(chunkX, chunkZ);

                        if (c != null)
                        {
                            int cellX = GetCellX(xx);
                            int cellZ = GetCellZ(zz);

                            // 加锁
                            if (c.IsCellLock(cellX, cellZ))
                            {
                                return false;
                            }

                            int h = c.GetCellHeight(cellX, cellZ);

                            if (height == -1)
                            {
                                height = h;
                            }

                            if (height != h)
                            {
                                return false;
                            }
                        }
                    }
                }

                return true;
            }
        }

        public BuildingData buildData
        {
            get
            {
                return m_buildData;
            }

            // Replacing the data also resets the previewed cell to the stored cell, so later
            // footprint checks use the new position.
            set
            {
                m_buildData = value;
                m_curPosX = buildData.m_rtData.m_posX;
                m_curPosZ = buildData.m_rtData.m_posZ;
            }
        }

        public bool isDraging
        {
            get
            {
                return m_isDraging;
            }
        }

        public List<ProduceTaskData> listTasks
        {
            get
            {
                return m_listTasks;
            }
        }

        /// <summary>
        /// Found by name once and cached. Returns null if the prefab has no child named "model",
        /// and then most model code fails.
        /// </summary>
        public Transform modelRoot
        {
            get
            {
                if (m_modelRoot == null)
                {
                    m_modelRoot = transform.Find("model");
                }

                return m_modelRoot;
            }
        }

        /// <summary>
        /// Looked up lazily inside the first model child and cached. It can go stale after
        /// CreateModel destroys and replaces that child.
        /// </summary>
        public Transform DinoRoot
        {
            get
            {
                if (m_dinoRoot == null)
                {
                    Transform trans = modelRoot.GetChild(0);
                    if (trans != null)
                    {
                        m_dinoRoot = Utility.FindChildByName(trans, "DinoRoot");
                    }
                }
                return m_dinoRoot;
            }
        }

        /// <summary>
        /// Created on first access as a zero-offset, unit-scale child on the Build layer, then
        /// reused.
        /// </summary>
        public Transform animRoot
        {
            get
            {
                if (m_animRoot == null)
                {
                    GameObject animObj = new GameObject("animRoot");
                    animObj.transform.SetParent(transform);
                    animObj.transform.localPosition = Vector3.zero;
                    animObj.transform.localScale = Vector3.one;
                    animObj.transform.localEulerAngles = Vector3.zero;
                    animObj.layer = LayerMask.NameToLayer("Build");
                    m_animRoot = animObj.transform;
                }

                return m_animRoot;
            }
        }

        void Start()
        {
            Init();
        }

        /// <summary>
        /// Fills the bounce keyframes (stretch, squash, smaller stretch, slight squash, rest) and
        /// loads the produce task list. Start calls it.
        /// </summary>
        public virtual void Init()
        {
            #region scale
            m_scaleArry.Add(new Vector3(0.9f, 1.25f, 0.9f));
            m_scaleArry.Add(new Vector3(1f, 0.75f, 1f));
            m_scaleArry.Add(new Vector3(0.95f, 1.15f, 0.95f));
            m_scaleArry.Add(new Vector3(1f, 0.95f, 1f));
            m_scaleArry.Add(new Vector3(1f, 1f, 1f));
            #endregion

            InitProduceTasks();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_isTapAnimPlay = false;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            m_isTapAnimPlay = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Destroys the separately opened progress and arrow UIs, which are not children of
            // this object and would otherwise remain.
            DestroySelf();
        }

        protected virtual void DestroySelf()
        {
            if (m_levelUpProgressUI != null)
            {
                Destroy(m_levelUpProgressUI.gameObject);
                m_levelUpProgressUI = null;
            }

            if (m_arrowUI != null)
            {
                Destroy(m_arrowUI.gameObject);
                m_arrowUI = null;
            }
        }

        /// <summary>
        /// Tap handling goes in order: the bounce starts, then upgrade stages take priority. Next,
        /// an unbuilt init building either offers its start button, shows its description, or shows
        /// a tip. Only then does the building's function open its UI or scene. The sound plays
        /// before every guard, including in Edit state.
        /// </summary>
        public override void On_SimpleTap()
        {
            SoundMgr.instace.PlaySound(SoundType.OpenUI);
            if (buildState == BuildState.Edit)
            {
                return;
            }
            //针对UI上的按钮点击
            if (Utility.IsPointerOverUIObject())
            {
                return;
            }

            if (!Singleton<BuildingDataMgr>.Instance.CanClick)
            {
                return;
            }

            // Restarts the bounce only when one is not already playing, so repeated taps do not
            // reset it midway.
            if (!m_isTapAnimPlay)
            {
                m_isTapAnimPlay = true;
                m_scaleIdx = 0;
            }

            // 升级状态中点击进度条
            if ((m_buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Start) ||
                (m_buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Upgrading))
            {
                if (m_buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Upgrading)
                {
                    m_levelUpProgressUI.ShowFinishLevelUpUI();
                }
                else
                {
                    m_levelUpProgressUI.OnBtnStart();
                }
                return;
            }

            // 升级完成
            if (buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Finish)
            {
                m_levelUpProgressUI.OnBtnFinish();
                return;
            }

            // 动画暂停不能操作
            if (buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.End)
            {
                return;
            }

            // An init building at level 0 has not been built yet. If it is unlocked it goes
            // straight to the start button. If its ground is not locked it shows the description
            // UI, and otherwise a localized tip.
            if (buildData.m_cfgData.init && buildData.m_rtData.m_level == 0)
            {
                if (buildData.IsUnlock && m_levelUpProgressUI != null)
                {
                    m_levelUpProgressUI.OnBtnStart();
                }
                else if (IsLocationUnlock)
                {
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.BuildingDescUI, this);
                }
                else
                {
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0158"));
                }

                return;
            }

            if (Core.Instance.m_editorMode)
            {
                return;
            }

            //弹出UI
            switch ((BuildingFunction)buildData.m_cfgData.function)
            {
                case BuildingFunction.STORAGE:
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.StorageUI, this);
                    break;
                case BuildingFunction.HugeHabitat:
                    Singleton<IslandDataMgr>.Instance.SetPreIsland();
                    Core.Instance.GoToHugeHabitat();
                    break;
                case BuildingFunction.Talent:
                    Core.Instance.GotoTalent();
                    break;
                case BuildingFunction.Eleme:
                    Core.Instance.GoToEleme();
                    break;
                case BuildingFunction.Clan:
                    Core.Instance.GoToTribe();
                    break;
            }
        }

        /// <summary>
        /// The guards run in order (fixed, not unlocked, locked ground, already editing, pointer
        /// over UI, level 0), and editor mode lifts all except editing and UI. Passing them selects
        /// this building and enters Edit.
        /// </summary>
        protected override void On_LongTap()
        {
            //监禁台和固定岛建筑不允许拖动
            if (buildData.m_cfgData.isFixed && !Core.Instance.m_editorMode)
            {
                return;
            }

            //未解锁
            if (!buildData.IsUnlock && !Core.Instance.m_editorMode)
            {
                return;
            }

            //地表解锁
            if (!IsLocationUnlock && !Core.Instance.m_editorMode)
            {
                return;
            }

            if (buildState == BuildState.Edit)
            {
                return;
            }

            if (Utility.IsPointerOverUIObject())
            {
                return;
            }

            //等级0且非编辑模式不能拖动
            if (buildData.m_rtData.m_level == 0 && !Core.Instance.m_editorMode)
            {
                return;
            }

            var oldDownBuilt = BuildingMgr.Instance.CurrentSelectBuilding;

            // Only one building can be lifted at a time. Returning the previous one to Show
            // re-occupies its committed cells first.
            if (oldDownBuilt != null)
            {
                oldDownBuilt.buildState = BuildState.Show;
            }

            BuildingMgr.Instance.CurrentSelectBuilding = this;

            buildState = BuildState.Edit;

            BuildingMgr.Instance.m_buildCell.GenerateMesh();

            BuildingMoveUI.Open(this);

            // The reported id packs type and index, so type 3 with index 7 is sent as 307.
            AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.building_lifting, AnalyticsMgr.GetParam("id", buildData.m_rtData.m_type * 100 + buildData.m_rtData.m_index));

            SoundMgr.instace.PlaySound(SoundType.LongPressBuilding);
        }

        /// <summary>
        /// Ignored in Show state, so only a building lifted by On_LongTap can be dragged. The drag
        /// plane is fixed at the current ground height and is not updated while dragging.
        /// </summary>
        public override void On_DragStart()
        {
            if (buildState == BuildState.Show)
            {
                return;
            }

            float height = GetHeight();

            m_curPlane.SetNormalAndPosition(Vector3.up, Vector3.up * height);

            m_isDraging = true;

            // The camera helper is cached so On_Drag can mark the camera busy and keep the
            // building in view.
            m_curCam = Core.Instance.CurrentIsland.CurrentCamera.GetComponent<CameraTemp>();

            BuildingMgr.Instance.m_buildCell.GenerateMesh();
        }

        /// <summary>
        /// Moves the building straight to the pointer's hit on the drag plane with no lerp. It also
        /// updates the previewed cell, so the grid mesh shows validity under the pointer.
        /// </summary>
        public override void On_Drag()
        {
            if (m_isDraging == false)
            {
                return;
            }

            if (buildState == BuildState.Show)
            {
                return;
            }

            if (m_curCam != null)
            {
                m_curCam.MovingForUI = true;
                m_curCam.SetRay(transform);
            }

            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            float enter = 0f;

            if (m_curPlane.Raycast(ray, out enter))
            {
                var hitPoint = ray.GetPoint(enter);

                // The cast truncates toward zero. With CellSize 1 and an odd footprint, a hit at x
                // = 10.9 previews cell 10.
                m_curPosX = (int)RealToWorldPosX(hitPoint.x);
                m_curPosZ = (int)RealToWorldPosZ(hitPoint.z);

                BuildingMgr.Instance.m_buildCell.GenerateMesh();

                hitPoint.y = GetHeight();
                transform.position = hitPoint;
            }
        }

        /// <summary>
        /// Commits the dropped cell to m_rtData only if the footprint is valid (in play mode it
        /// must also be unlocked). Otherwise m_curPosX/Z return to the stored cell. No cells are
        /// occupied here; that waits until the building goes back to Show.
        /// </summary>
        public override void On_DragEnd()
        {
            if (m_isDraging == false)
            {
                return;
            }

            //可以放置就那样真正放置，如果不能放置就之前保留的数据恢复建筑原来的样子

            var pos = transform.position;

            m_curPosX = (int)RealToWorldPosX(pos.x);
            m_curPosZ = (int)RealToWorldPosZ(pos.z);

            if (Core.Instance.m_editorMode)
            {
                if (isLocationValid)
                {
                    buildData.m_rtData.m_posX = m_curPosX;
                    buildData.m_rtData.m_posZ = m_curPosZ;
                }
                else
                {
                    m_curPosX = buildData.m_rtData.m_posX;
                    m_curPosZ = buildData.m_rtData.m_posZ;
                }
            }
            else
            {
                if (isLocationValid && IsLocationUnlock)
                {
                    buildData.m_rtData.m_posX = m_curPosX;
                    buildData.m_rtData.m_posZ = m_curPosZ;
                }
                else
                {
                    m_curPosX = buildData.m_rtData.m_posX;
                    m_curPosZ = buildData.m_rtData.m_posZ;
                }
            }

            // 矫正
            m_curLerpPos = transform.position;

            BuildingMgr.Instance.m_buildCell.GenerateMesh();

            m_isDraging = false;

            CameraTemp temp = Core.Instance.CurrentIsland.CurrentCamera.GetComponent<CameraTemp>();

            if (temp != null)
            {
                temp.MovingForUI = false;
            }
        }

        /// <summary>
        /// Undoes an edit by restoring the rotation and cell recorded on entering Edit. It does not
        /// move the transform; in Edit, Update eases it back to the restored cell.
        /// </summary>
        public void BackToStartDragPos()
        {
            buildData.m_rtData.m_rotate = m_startEditRotate;
            modelRoot.eulerAngles = Vector3.up * buildData.m_rtData.m_rotate;

            buildData.m_rtData.m_posX = m_startEditPosX;
            buildData.m_rtData.m_posZ = m_startEditPosZ;
            m_curPosX = buildData.m_rtData.m_posX;
            m_curPosZ = buildData.m_rtData.m_posZ;
        }

        //统一将世界坐标转为地块坐标
        public int GetChunkX(int posX)
        {
            // Chunk index by integer division. With ChunkWidth 16, position 37 is in chunk 2.
            int chunkX = (posX) / World.Instance.ChunkWidth;
            return chunkX;
        }

        public int GetChunkZ(int posZ)
        {
            int chunkZ = (posZ) / World.Instance.ChunkWidth;
            return chunkZ;
        }

        public int GetCellX(int posX)
        {
            // Cell within its chunk by remainder. With ChunkWidth 16, position 37 is cell 5, the
            // partner of chunk 2 above.
            int cellX = posX % World.Instance.ChunkWidth;
            return cellX;
        }

        public int GetCellZ(int posZ)
        {
            int cellZ = posZ % World.Instance.ChunkWidth;
            return cellZ;
        }

        public int GetStartX()
        {
            // First footprint column, so the centre cell sits at index (size-1)/2. Size 3 at posX
            // 10 covers 9..11, and size 4 at posX 10 also starts at 9 and covers 9..12.
            int startX = m_curPosX - ((buildData.m_cfgData.gridSizeX - 1) / 2);
            return startX;
        }

        public int GetStartZ()
        {
            int startZ = m_curPosZ - ((buildData.m_cfgData.gridSizeZ - 1) / 2);
            return startZ;
        }

        /// <summary>
        /// Same as the public GetStartX, but for a given centre cell rather than the previewed one.
        /// SetBuildCellType uses it with committed positions.
        /// </summary>
        private int GetStartX(int posX)
        {
            int startX = posX - ((buildData.m_cfgData.gridSizeX - 1) / 2);
            return startX;
        }

        private int GetStartZ(int posZ)
        {
            int startZ = posZ - ((buildData.m_cfgData.gridSizeZ - 1) / 2);
            return startZ;
        }

        /// <summary>
        /// Highest cell height under the footprint, skipping unloaded chunks. If no chunk is found
        /// it returns -1.
        /// </summary>
        public int GetBuildCellHeight()
        {
            int height = -1;

            int startX = GetStartX();
            int startZ = GetStartZ();

            for (int x = 0; x < buildData.m_cfgData.gridSizeX; x++)
            {
                for (int z = 0; z < buildData.m_cfgData.gridSizeZ; z++)
                {
                    int xx = startX + x;
                    int zz = startZ + z;

                    int chunkX = GetChunkX(xx);
                    int chunkZ = GetChunkZ(zz);
                    Chunk c = ChunkMgr.Instance.GetChunk(chunkX, chunkZ);

                    if (c != null)
                    {
                        int cellX = GetCellX(xx);
                        int cellZ = GetCellZ(zz);

                        int cellHeight = c.GetCellHeight(cellX, cellZ);

                        if (cellHeight > height)
                        {
                            height = cellHeight;
                        }
                    }
                }
            }

            return height;
        }

        public float GetHeight()
        {
            int height = GetBuildCellHeight();

            // Converts height steps to world units. A result of -1 from GetBuildCellHeight gives
            // -CellHeightStep.
            float result = height * World.Instance.CellHeightStep;

            return result;
        }

        /// <summary>
        /// Writes the cell type to every footprint cell in a loaded chunk around the given centre.
        /// On the island where isHugeHabitat is true, it also mirrors the type to
        /// HugeHabitatTopographicInfo, but only for interior cells.
        /// </summary>
        public void SetBuildCellType(int posX, int posZ, CellType ct)
        {
            int startX = GetStartX(posX);
            int startZ = GetStartZ(posZ);

            bool isHugeHabitat = Singleton<IslandDataMgr>.Instance.CurrentIsland.islandType == 2;

            for (int x = 0; x < buildData.m_cfgData.gridSizeX; x++)
            {
                for (int z = 0; z < buildData.m_cfgData.gridSizeZ; z++)
                {
                    int xx = startX + x;
                    int zz = startZ + z;

                    int chunkX = GetChunkX(xx);
                    int chunkZ = GetChunkX(zz);
                    Chunk c = ChunkMgr.Instance.GetChunk(chunkX, chunkZ);

                    int cellX = GetCellX(xx);
                    int cellZ = GetCellZ(zz);

                    if (c != null)
                    {
                        c.SetCellType(cellX, cellZ, ct);

                        // The border ring is left out of the mirror. A 4x4 footprint mirrors only
                        // its 4 centre cells, and a 2x2 or narrower one mirrors none.
                        if (isHugeHabitat
                            && x != 0
                            && z != 0
                            && x != buildData.m_cfgData.gridSizeX - 1
                            && z != buildData.m_cfgData.gridSizeZ - 1)
                        {
                            Singleton<HugeHabitatTopographicInfo>.Instance.SetCellType(c.name, cellX, cellZ, ct);
                        }
                    }
                }
            }
        }

        protected virtual void Update()
        {
            // While lifted and not being dragged, eases about 5 * deltaTime of the remaining gap
            // per frame toward the previewed cell and its ground height.
            if (buildState == BuildState.Edit && m_isDraging == false)
            {
                m_curLerpPos.x = Mathf.Lerp(m_curLerpPos.x, WorldToRealPosX(m_curPosX), Time.deltaTime * 5f);
                m_curLerpPos.z = Mathf.Lerp(m_curLerpPos.z, WorldToRealPosZ(m_curPosZ), Time.deltaTime * 5f);
                m_curLerpPos.y = Mathf.Lerp(m_curLerpPos.y, GetHeight(), Time.deltaTime * 5f);
                transform.position = m_curLerpPos;
            }

            if (m_isTapAnimPlay)
            {
                PlayTapBuildingAnimation();
            }

            // Runs every frame in both states. Subclasses hook produce display through
            // UpdateProduceUI.
            UpdateProduceUI();
            UpdateLevelUpProgress();
            ShowArrowUI();
        }

        /// <summary>
        /// Opens or refreshes the arrow UI while this building is pressed in Show state. The press
        /// must have lasted m_showArrowTime and the pointer must stay near its start point.
        /// Otherwise the arrow is hidden. Fixed buildings and level 0 buildings never show it.
        /// </summary>
        private void ShowArrowUI()
        {
            if (m_buildData.m_cfgData.isFixed)
            {
                return;
            }
            if (buildData.m_rtData.m_level == 0)
            {
                return;
            }
            if (GestureMgr.Instance.clickDown &&
                GestureMgr.Instance.currentSelect == gameObject)
            {
                if (GestureMgr.Instance.clickTime >= m_showArrowTime && buildState == BuildState.Show)
                {
                    // The allowed drift is a third of clickOffset scaled to a 1080-pixel-wide
                    // reference. With clickOffset 30 on a 2160-wide screen, the limit is 20
                    // pixels.
                    if (Vector3.Distance(Input.mousePosition, GestureMgr.Instance.startClickPos) < GestureMgr.Instance.clickOffset / 3f * Screen.width / 1080f)
                    {
                        if (m_arrowUI == null)
                        {
                            m_arrowUI = BuildingArrowUI.Open(this);
                        }
                        else
                        {
                            m_arrowUI.InitUI(this);
                        }
                    }
                    else
                    {
                        if (m_arrowUI != null)
                        {
                            m_arrowUI.SetShow(false);
                        }
                        m_canShowArrow = false;
                    }
                }
                else
                {
                    if (m_arrowUI != null)
                    {
                        m_arrowUI.SetShow(false);
                    }
                }
            }
            else
            {
                if (m_arrowUI != null)
                {
                    m_arrowUI.SetShow(false);
                }
            }
        }

        /// <summary>
        /// Lerps the scale toward the current keyframe and moves on once the y scale is within 0.1
        /// of it. After the fifth keyframe the index wraps to 0 and the bounce stops.
        /// </summary>
        private void PlayTapBuildingAnimation()
        {
            var scale = transform.localScale;

            scale = Vector3.Lerp(scale, m_scaleArry[m_scaleIdx], m_scaleDamp * Time.deltaTime);

            if (Mathf.Abs(scale.y - m_scaleArry[m_scaleIdx].y) <= 0.1f)
            {
                m_scaleIdx++;
                if (m_scaleIdx == m_scaleArry.Count)
                {
                    m_scaleIdx = 0;
                    m_isTapAnimPlay = false;
                }
            }

            transform.localScale = scale;
        }

        /// <summary>
        /// 初始化生产任务
        /// </summary>
        public virtual void InitProduceTasks()
        {
            // Replaces the list with whatever the task manager holds for this building id. Every
            // later change to tasks ends by calling this again.
            m_listTasks = Singleton<BuildingProduceTaskMgr>.Instance.GetBuildingProduceTasks(buildData.m_rtData.m_id);
        }

        protected virtual void UpdateProduceUI()
        {
        }

        /// <summary>
        /// When an upgrade's remaining time has run out, moves it to Finish once. After that the
        /// stage is no longer Upgrading, so this does not fire again.
        /// </summary>
        private void UpdateLevelUpProgress()
        {
            if (buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Upgrading)
            {
                if (buildData.m_rtData.m_leftTime <= 0)
                {
                    FinishLevelUpTime();
                    if (m_levelUpProgressUI != null)
                    {
                        m_levelUpProgressUI.InitUI(this);
                    }
                }
            }
        }

        /// <summary>
        /// With storage full, it shows a message box whose confirm and cancel both move the camera
        /// to storage, and nothing is collected. Otherwise it sends the harvest, adds resources and
        /// exp locally, and shows both gains. It then clears the task and reloads the list.
        /// </summary>
        public virtual void CollectProduction(ProduceTaskData produce)
        {
            if (Singleton<StorageMgr>.Instance.IsFull)
            {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, MoveCameraToStorage, MoveCameraToStorage, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0025"), false);
                return;
            }

            Singleton<NetworkingInterface>.Instance.SendBuildingHarvestResource(buildData.m_rtData.m_id);

            PlayerMgr.Instance.AddResources(produce.m_rscData.id, produce.m_rscData.harvestUnit);

            PlayerMgr.Instance.AddExp(produce.m_rscData.harvestExp);
            // The exp entry is looked up with item id 0 so the effect UI has a config id to show.
            var itemCfg = Singleton<StorageMgr>.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.Exp, 0);
            Singleton<UIMgr>.Instance.OpenUI(UIResource.HarvestEffectUI, gameObject, itemCfg.id, produce.m_rscData.harvestExp);

            var itemCfg2 = Singleton<StorageMgr>.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.Resource, produce.m_resourceId);
            Singleton<UIMgr>.Instance.OpenUI(UIResource.HarvestEffectUI, gameObject, itemCfg2.id, produce.m_rscData.harvestUnit);

            produce.m_produceStatus = ProduceStatus.Free;
            Singleton<BuildingProduceTaskMgr>.Instance.RemoveBuildingProduceTasks(produce.m_buildingID);
            InitProduceTasks();
        }

        protected void MoveCameraToStorage()
        {
            BuildingUtility.MoveCameraToBuilding(BuildingFunction.STORAGE);
        }

        /// <summary>
        /// If the building already holds dino data, opens the birth UI. Otherwise it moves a
        /// pending egg to the first HatchCave. The egg is placed only when that cave is built,
        /// idle, empty and has no hatch record, and any other case shows a tip instead.
        /// </summary>
        public virtual void CollectEgg()
        {
            DinoEggData eggData = Singleton<DinoEggMgr>.Instance.GetBuilidngEggData(buildData.m_rtData.m_id);

            if (buildData.DinoData != null)
            {
                BornNewAnimalUI.Open(buildData.DinoData, null);
            }
            else if (eggData != null)
            {
                List<Build> bList = BuildingMgr.Instance.GetBuildingsByFunction(BuildingFunction.HatchCave);

                if (bList != null && bList.Count > 0)
                {
                    // The camera moves to the cave before the checks, so it moves even when a tip
                    // then blocks the transfer.
                    Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(bList[0].gameObject);

                    if (bList[0].buildData.m_rtData.m_level == 0)
                    {
                        Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0159"));
                        return;
                    }

                    if (bList[0].buildData.m_rtData.m_upgradeStage != BuildingUpgradeStage.Free)
                    {
                        Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0160"));
                        return;
                    }

                    // Assumes the first building with the HatchCave function is a HatchCave
                    // component.
                    HatchCave hatchBld = bList[0] as HatchCave;

                    if (hatchBld.dinoData != null)
                    {
                        Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0161"));
                        return;
                    }

                    var hatchData = Singleton<HatchEggMgr>.Instance.GetHatchEggData(bList[0].buildData.m_rtData.m_id);

                    if (hatchData == null)
                    {
                        Singleton<HatchEggMgr>.Instance.PlaceEggToHatchCave(hatchBld.buildData.m_rtData.m_id, eggData.m_rtData.m_id);
                        Singleton<DinoEggMgr>.Instance.RemoveEgg(eggData.m_rtData.m_id);
                        InitProduceTasks();
                    }
                    else
                    {
                        Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0161"));
                    }
                }
            }
        }

        /// <summary>
        /// Makes the progress UI reflect the upgrade stage, opening it once and reusing it after.
        /// An unbuilt, unlocked init building at level 0 and Free is moved to Start here, which
        /// makes its build button appear. Any stage other than Free also shows the UI.
        /// </summary>
        public void UpdateLevelUpUI()
        {
            //如果是编辑模式的话，这里暂时不做任何刷新
            if (Core.Instance.m_editorMode)
            {
                return;
            }

            if (buildData.m_cfgData.init)
            {
                if (buildData.IsUnlock &&
                    buildData.m_rtData.m_level == 0 &&
                    buildData.m_rtData.m_upgradeStage == BuildingUpgradeStage.Free)
                {
                    buildData.m_rtData.m_upgradeStage = BuildingUpgradeStage.Start;

                    if (m_levelUpProgressUI == null)
                    {
                        m_levelUpProgressUI = LevelUpProgressUI.Open(this);
                    }
                    else
                    {
                        m_levelUpProgressUI.InitUI(this);
                    }
                }
                else
                {
                    if (buildData.m_rtData.m_upgradeStage != BuildingUpgradeStage.Free)
                    {
                        if (m_levelUpProgressUI == null)
                        {
                            m_levelUpProgressUI = LevelUpProgressUI.Open(this);
                        }
                        else
                        {
                            m_levelUpProgressUI.InitUI(this);
                        }
                    }
                }
            }
            else
            {
                if (buildData.m_rtData.m_upgradeStage != BuildingUpgradeStage.Free)
                {
                    if (m_levelUpProgressUI == null)
                    {
                        m_levelUpProgressUI = LevelUpProgressUI.Open(this);
                    }
                    else
                    {
                        m_levelUpProgressUI.InitUI(this);
                    }
                }
            }
        }

        public virtual void UpdateBuildingStatus()
        {
        }

        /// <summary>
        /// Starts the next level's timer from the local clock and switches to the Upgrading model
        /// and UI. It assumes upgrade data exists for level + 1.
        /// </summary>
        public virtual void StartLevelUp()
        {
            var nextLvlData = Singleton<BuildingDataMgr>.Instance.GetBuildingUpgradeData(buildData.m_rtData.m_type, buildData.m_rtData.m_index, buildData.m_rtData.m_level + 1);
            buildData.m_rtData.m_finalTime = System.DateTime.Now.AddSeconds(nextLvlData.upgradeDuration);
            buildData.m_rtData.m_upgradeStage = BuildingUpgradeStage.Upgrading;
            UpdateLevelUpUI();
            CreateModel();

            SoundMgr.instace.PlaySound(SoundType.BuildingLevelUp);
        }

        /// <summary>
        /// Marks the timer as done. The level does not rise until EndLevelUpTime.
        /// </summary>
        public virtual void FinishLevelUpTime()
        {
            // 升级时间完成到该阶段结束
            buildData.m_rtData.m_upgradeStage = BuildingUpgradeStage.Finish;
            CreateModel();
        }

        /// <summary>
        /// Completes an upgrade: grants the reward, raises the level, returns to Free and loads the
        /// new level's upgrade data. The stored capacity of a function-2 building is swapped from
        /// the old value to the new. Level 1 may play an unlock story first. Clicks are enabled
        /// again at the end.
        /// </summary>
        protected virtual void EndLevelUpTime()
        {
            // 当前升级结束
            // 奖励
            PlayerMgr.Instance.GainItemReward(buildData.m_upgradeData.upgradeReward.Key, buildData.m_upgradeData.upgradeReward.Value, 0);

            // 升级数据
            buildData.m_rtData.m_level++;
            buildData.m_rtData.m_upgradeStage = BuildingUpgradeStage.Free;
            // The old capacity must be read before m_upgradeData is reloaded. With old 100 and new
            // 150, MaxCapacity rises by 50.
            int old = 0;

            if (buildData.m_cfgData.function == 2)
            {
                old = buildData.m_upgradeData.mainParams[0];
            }

            buildData.m_upgradeData = Singleton<BuildingDataMgr>.Instance.GetBuildingUpgradeData(buildData.m_rtData.m_type, buildData.m_rtData.m_index, buildData.m_rtData.m_level);

            if (buildData.m_cfgData.function == 2)
            {
                Singleton<StorageMgr>.Instance.MaxCapacity -= old;
                Singleton<StorageMgr>.Instance.MaxCapacity += buildData.m_upgradeData.mainParams[0];
            }

            if (buildData.m_rtData.m_level == 1)
            {
                var upgradeData = buildData.m_upgradeData;
                if (upgradeData.unlockStory != null && upgradeData.unlockStory.Count > 0)
                {
                    ShowUnlockStory();
                }
                else
                {
                    UnlockStoryCallback();
                }

            }
            else
            {
                UnlockStoryCallback();
            }
            Singleton<BuildingDataMgr>.Instance.CanClick = true;
        }

        /// <summary>
        /// Builds one story entry per unlockStory line from parallel lists, so each of those lists
        /// needs at least as many entries. The story UI's callback continues into
        /// UnlockStoryCallback.
        /// </summary>
        public virtual void ShowUnlockStory()
        {
            var upgradeData = buildData.m_upgradeData;

            List<StoryData> storyList = new List<StoryData>();

            for (int i = 0; i < upgradeData.unlockStory.Count; i++)
            {
                storyList.Add(new StoryData(upgradeData.unlockStory[i],upgradeData.emotionIndex[i], upgradeData.roleName[i], upgradeData.fogNear[i], upgradeData.fogColor[i], upgradeData.picId[i]));
            }

            Singleton<UIMgr>.Instance.OpenUI(UIResource.StoryUI, WelcomeUICallBack, null, storyList);
        }

        public virtual void SendGainUpgradeReward()
        {
            // Sends the cached income with the reward claim. The callback then finishes the
            // level-up whatever the response holds.
            Singleton<NetworkingInterface>.Instance.SendBuildingGainUpgradeRewards(
                        m_buildData.m_rtData.m_id,
                        buildData.m_rtData.m_cacheIncome,
                        SendGainUpgradeRewardCallback);
        }

        private void SendGainUpgradeRewardCallback(string strResp)
        {
            // An empty response skips the parsing, but the level-up still finishes.
            if (!string.IsNullOrEmpty(strResp))
            {
                JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject(strResp) as JObject;
                JToken newDino = data["newDinosaur"];
                if (newDino != null)
                {
                    Singleton<DinosaurDataMgr>.Instance.ParseDinoData(newDino);
                }
            }

            FinishLevelUp();
        }

        /// <summary>
        /// If the current upgrade data has an end animation with a duration, the building enters
        /// End for that long with clicks blocked. EndLevelUpTime then runs by Invoke. Otherwise it
        /// ends at once.
        /// </summary>
        public virtual void FinishLevelUp()
        {
            // 检查是否有终结动画
            if (buildData.m_upgradeData.upgradeEndDuration > 0f && !string.IsNullOrEmpty(buildData.m_upgradeData.animation2))
            {
                buildData.m_rtData.m_upgradeStage = BuildingUpgradeStage.End;
                Singleton<BuildingDataMgr>.Instance.CanClick = false;
                // Invoke looks the method up by its name, so renaming EndLevelUpTime would break
                // this without a compile error.
                Invoke("EndLevelUpTime", buildData.m_upgradeData.upgradeEndDuration);
                var anim = Utility.FindChildByName(modelRoot, "anim");
                if (anim != null)
                {
                    var animator = anim.GetComponentInChildren<Animator>();
                    if (animator != null)
                    {
                        animator.SetTrigger("end");
                    }
                }
            }
            else
            {
                EndLevelUpTime();
            }
        }

        void WelcomeUICallBack()
        {
            Singleton<UIMgr>.Instance.Exit();
            UnlockStoryCallback();
        }

        /// <summary>
        /// Shows the reward effect, notifies quests and the main UI, and rebuilds the model for the
        /// new level, now at Free.
        /// </summary>
        protected virtual void UnlockStoryCallback()
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.HarvestEffectUI, gameObject, buildData.m_upgradeData.upgradeReward.Key, buildData.m_upgradeData.upgradeReward.Value);

            Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Own_building);
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.UpdateMainUI);

            CreateModel();

        }

        public void FinishProduceTask(ProduceTaskData taskData)
        {
            Singleton<BuildingProduceTaskMgr>.Instance.FinishTask(taskData);

            InitProduceTasks();
        }

        /// <summary>
        /// Rebuilds the model for the current stage. End has no case, so the end animation model
        /// stays. When a model is made, its collider moves to the root, a shadow is ensured, and
        /// its config overrides m_height, m_offset and m_maxPinch.
        /// </summary>
        public virtual void CreateModel()
        {
            GameObject model = null;

            switch (buildData.m_rtData.m_upgradeStage)
            {
                case BuildingUpgradeStage.Free:
                case BuildingUpgradeStage.Start:
                    model = CreateFreeModel();
                    break;
                case BuildingUpgradeStage.Upgrading:
                    model = CreateUpgradingModel();
                    break;
                case BuildingUpgradeStage.Finish:
                    model = CreateFinishModel();
                    break;
            }
            if (model != null)
            {
                AddModelCollider(model);
                // Started by name, so the coroutine must keep the name _CreateShadow.
                StartCoroutine("_CreateShadow", model);
                BuildingModelConfig config = model.GetComponent<BuildingModelConfig>();
                if (config != null)
                {
                    m_height = config.m_height;
                    m_offset = config.m_offset;
                    m_maxPinch = config.m_maxPinch;
                }
            }
        }

        /// <summary>
        /// Creates the shadow only once per building, found by the name "shadow". It waits 0.1 s
        /// before looking for the decal and keeps it hidden until Edit.
        /// </summary>
        protected IEnumerator _CreateShadow(GameObject obj)
        {
            Transform shadow = transform.Find("shadow");
            if (shadow == null)
            {
                GameObject objShadow = Utility.CreateGameObject(m_buildData.m_cfgData.shadow, transform);
                if (objShadow != null)
                {
                    objShadow.name = "shadow";

                    yield return new WaitForSeconds(0.1f);

                    m_easyDecal = objShadow.GetComponentInChildren<EasyDecal>();

                    if (m_easyDecal != null)
                    {
                        m_easyDecal.enabled = false;
                    }
                }
            }
        }

        protected virtual GameObject CreateFreeModel()
        {
            string modelName = string.Empty;

            // An unbuilt init building at level 0 uses the unbuilt prefab. Any other uses its
            // current level's prefab.
            if (buildData.m_rtData.m_level == 0 && buildData.m_cfgData.init)
            {
                modelName = buildData.m_cfgData.prefabUnbuilt;
            }
            else
            {
                modelName = buildData.m_upgradeData.prefab;
            }

            // Destroy is deferred to the end of the frame, so childCount and indices stay stable
            // while this loop runs.
            for (int i = 0; i < modelRoot.childCount; i++)
            {
                Destroy(modelRoot.GetChild(i).gameObject);
            }
            return Utility.CreateGameObject(modelName, modelRoot);
        }

        /// <summary>
        /// Shows the next level's build animation only when it has a duration and a prefab.
        /// Otherwise it returns null and keeps the old model.
        /// </summary>
        protected virtual GameObject CreateUpgradingModel()
        {
            var nextLvl = buildData.m_rtData.m_level + 1;
            var nextLvlData = Singleton<BuildingDataMgr>.Instance.GetBuildingUpgradeData(buildData.m_rtData.m_type, buildData.m_rtData.m_index, nextLvl);
            if (nextLvlData == null)
            {
                return null;
            }

            // 播放不是0时间的动画
            if (nextLvlData.upgradeDuration > 0f && !string.IsNullOrEmpty(nextLvlData.animation1))
            {
                for (int i = 0; i < modelRoot.childCount; i++)
                {
                    Destroy(modelRoot.GetChild(i).gameObject);
                }

                GameObject result = Utility.CreateGameObject(nextLvlData.animation1, modelRoot);
                var anim = result.transform.Find("anim");

                if (anim != null)
                {
                    var animator = anim.GetComponent<Animator>();

                    // 是否需要开始动画
                    bool loop = false;
                    // Looping starts once more than a second has passed. With a 60 s upgrade and
                    // 58 s left it loops, and with 59.5 s left the start animation plays.
                    if (buildData.m_rtData.m_leftTime < nextLvlData.upgradeDuration - 1f)
                    {
                        loop = true;
                    }

                    animator.SetBool("loop?", loop);
                }


                return result;
            }

            return null;
        }

        /// <summary>
        /// Shows the next level's end animation if it has one. Otherwise it shows the next level's
        /// final prefab directly.
        /// </summary>
        protected virtual GameObject CreateFinishModel()
        {
            var nextLvl = buildData.m_rtData.m_level + 1;
            var nextLvlData = Singleton<BuildingDataMgr>.Instance.GetBuildingUpgradeData(buildData.m_rtData.m_type, buildData.m_rtData.m_index, nextLvl);
            if (nextLvlData == null)
            {
                return null;
            }

            if (nextLvlData.upgradeEndDuration > 0f && !string.IsNullOrEmpty(nextLvlData.animation2))
            {
                for (int i = 0; i < modelRoot.childCount; i++)
                {
                    Destroy(modelRoot.GetChild(i).gameObject);
                }
                return Utility.CreateGameObject(nextLvlData.animation2, modelRoot);
            }
            else
            {
                for (int i = 0; i < modelRoot.childCount; i++)
                {
                    Destroy(modelRoot.GetChild(i).gameObject);
                }
                return Utility.CreateGameObject(nextLvlData.prefab, modelRoot);
            }
        }

        /// <summary>
        /// Copies a capsule or box collider from the model onto this root object, reusing any
        /// existing one of that type. It then destroys the model's collider, so hits land on the
        /// root where the gesture code runs. Other collider types are destroyed without being
        /// copied.
        /// </summary>
        protected void AddModelCollider(GameObject model)
        {
            Collider collider = model.GetComponent<Collider>();
            if (collider == null)
            {
                return;
            }

            CapsuleCollider capsuleCollider = collider as CapsuleCollider;
            if (capsuleCollider != null)
            {
                CapsuleCollider capsuleCollider2 = GetComponent<CapsuleCollider>();
                if (capsuleCollider2 == null)
                {
                    capsuleCollider2 = gameObject.AddComponent<CapsuleCollider>();
                }
                capsuleCollider2.center = capsuleCollider.center;
                capsuleCollider2.radius = capsuleCollider.radius;
                capsuleCollider2.height = capsuleCollider.height;
                capsuleCollider2.isTrigger = capsuleCollider.isTrigger;
            }
            else
            {
                BoxCollider boxCollider = collider as BoxCollider;
                if (boxCollider != null)
                {
                    BoxCollider boxCollider2 = GetComponent<BoxCollider>();
                    if (boxCollider2 == null)
                    {
                        boxCollider2 = gameObject.AddComponent<BoxCollider>();
                    }
                    boxCollider2.center = boxCollider.center;
                    boxCollider2.size = boxCollider.size;
                }
            }

            Destroy(collider);
        }

        /// <summary>
        /// Cell to world centre. An even footprint's centre falls on a cell edge, so half a cell is
        /// added. With CellSize 1, posX 10 gives 10.5 for a 4-wide footprint and 10 for a 3-wide
        /// one.
        /// </summary>
        public float WorldToRealPosX(int posX)
        {
            float tempOdd = 0f;
            if (buildData.m_cfgData.gridSizeX % 2 == 0)
            {
                tempOdd = 0.5f * World.Instance.CellSize;
            }

            return posX * World.Instance.CellSize + tempOdd;
        }

        public float WorldToRealPosZ(int posZ)
        {
            float tempOdd = 0f;
            if (buildData.m_cfgData.gridSizeZ % 2 == 0)
            {
                tempOdd = 0.5f * World.Instance.CellSize;
            }

            return posZ * World.Instance.CellSize + tempOdd;
        }

        /// <summary>
        /// World to cell as a float, adding half a cell for even footprints. Callers truncate it.
        /// With CellSize 1 and an odd footprint, 10.4 gives 10.4 and becomes cell 10.
        /// </summary>
        public float RealToWorldPosX(float posX)
        {
            float tempOdd = 0f;
            if (buildData.m_cfgData.gridSizeX % 2 == 0)
            {
                tempOdd = 0.5f * World.Instance.CellSize;
            }

            return (posX + tempOdd) / World.Instance.CellSize;
        }

        public float RealToWorldPosZ(float posZ)
        {
            float tempOdd = 0f;
            if (buildData.m_cfgData.gridSizeZ % 2 == 0)
            {
                tempOdd = 0.5f * World.Instance.CellSize;
            }

            return (posZ + tempOdd) / World.Instance.CellSize;
        }

        /// <summary>
        /// Buys an early unlock with diamonds. Short funds open the store. The currency is taken
        /// locally before the request, sent with the early flag true.
        /// </summary>
        public virtual void PreUnlockBuilding()
        {
            if (m_buildData.IsUnlock)
            {
                // 已解锁
                return;
            }

            if (!PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, m_buildData.m_upgradeData.upgradeAheadCost.Value))
            {
                Core.Instance.OpenStoreUI();
                return;
            }

            PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, m_buildData.m_upgradeData.upgradeAheadCost.Value);
            Singleton<NetworkingInterface>.Instance.SendBuildingUnlock(buildData.m_rtData.m_id, true, UnlockBuildingCallBack);
        }

        /// <summary>
        /// Requests a normal unlock with the early flag false and logs it using the type*100+index
        /// id.
        /// </summary>
        public virtual void UnlockBuilding()
        {
            AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.building_unlock, AnalyticsMgr.GetParam("id", buildData.m_rtData.m_type * 100 + buildData.m_rtData.m_index));

            Singleton<NetworkingInterface>.Instance.SendBuildingUnlock(buildData.m_rtData.m_id, false, UnlockBuildingCallBack);
        }

        /// <summary>
        /// Takes the server's building data through the setter, which also resets the previewed
        /// cell. It then forces level 0. A zero-length upgrade goes straight to Finish with the UI
        /// refreshed, and otherwise the timer starts.
        /// </summary>
        private void UnlockBuildingCallBack(string strResp)
        {
            JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject(strResp) as JObject;
            JToken bld = data["newBuilding"];
            if (bld != null)
            {
                buildData = Singleton<BuildingDataMgr>.Instance.ParseBuildingData(bld as JObject);
            }

            // 解锁过来的只有等级0状态是未瓦解
            buildData.m_rtData.m_level = 0;

            BuildingData orginData = buildData;

            if (orginData.m_upgradeData.upgradeDuration == 0)
            {
                FinishLevelUpTime();
                UpdateLevelUpUI();
            }
            else
            {
                StartLevelUp();
            }
        }
    }
}
