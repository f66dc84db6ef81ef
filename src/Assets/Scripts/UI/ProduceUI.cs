/*
 * A Unity UI panel for one production building, driven by drag gestures. OnEnter calls InitUI,
 * which builds the free produce slot, one ProductionItem per resource recipe on an arc selector,
 * and MaterialItem widgets for the selected recipe. It also focuses the island camera and turns
 * EasyTouch off until OnExit. Dragging either the selected product or its materials sets
 * m_dragTarget, which Update follows each frame; on release, drop height, flick speed and a
 * storage check decide whether the images fly into the free slot (StartProduce then runs on a
 * delayed Invoke) or spring back. Shortfalls open a gem conversion dialog whose confirm callback
 * buys the missing items, and slot items call back to rush or collect tasks, with m_totalGems
 * carrying the price from request to network callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Farmland;
using Farmland.Data;
using HedgehogTeam.EasyTouch;

public class ProduceUI : BaseUI {

    /// <summary>
    /// Shortfall items priced in BuyMaterials and added to storage in BuyItemCallback; kept as a
    /// field so the network callback sees the same list.
    /// </summary>
    private List<ItemData> m_buyItems = new List<ItemData>();
    /// <summary>
    /// Threshold on the release event's vertical pointer delta; a release moving upward faster than
    /// this produces regardless of drop height, and it also halves the fly time.
    /// </summary>
    public float m_fastDragVal = 10;
    public Transform m_slotRoot;
    public ProduceSlotItem m_slotItem;
    public ArcLayOutGroup m_productionRoot;
    public ProductionItem m_productionItem;
    public Transform m_matRoot;
    public MaterialItem m_matItem;
    /// <summary>
    /// Parent of whatever is being dragged; Update moves its anchored position toward m_dragTarget.
    /// </summary>
    public RectTransform m_dragRoot;
    public Text m_txtResourceName;
    public Text m_txtTime;
    public Text m_txtCurrentCnt;
    public Button m_btnUpgrade;
    public Image m_imgRedDot;
    public Text m_txtUnlockLv;
    public DinoGuardBuilidngUI m_guardDino;
    /// <summary>
    /// Per-second lerp rate used in Update; each later material subtracts 5, so a damping of 20
    /// gives rates 20, 15, 10 and the tail trails further behind.
    /// </summary>
    public float m_followDamping;
    /// <summary>
    /// Seconds for the fly-in animation; StartProduce is scheduled 0.1 s after one fly time, and
    /// the spring-back uses half of it.
    /// </summary>
    public float m_flyTime;

    /// <summary>
    /// Gem price set by FinishProduceTask or BuyMaterials and read back by the matching network
    /// callback, so only one such request should be pending at a time.
    /// </summary>
    private int m_totalGems;
    /// <summary>
    /// Task being rushed with gems, kept until CompleteProduceCallback hands it to the building.
    /// </summary>
    private ProduceTaskData m_task;
    private Farmland.Build m_building;
    private bool m_isMatDraging = false;
    private bool m_isProDraing = false;
    /// <summary>
    /// UI-space point under the pointer that the dragged images chase in Update.
    /// </summary>
    private Vector2 m_dragTarget;
    /// <summary>
    /// Half-transparent copy of the product image left at its original spot during a drag; created
    /// once, then only toggled active.
    /// </summary>
    private Image m_imgSelectProBg = null;
    /// <summary>
    /// Set on release when the drag counted as a flick; read by PlayDragEndAnimCanProduce to halve
    /// the fly time.
    /// </summary>
    private bool m_isFastDrag = false;

    private List<ProduceSlotItem> m_listSlots = new List<ProduceSlotItem>();
    private List<ProductionItem> m_listProdutions = new List<ProductionItem>();
    private List<MaterialItem> m_listMaterials = new List<MaterialItem>();

    /// <summary>
    /// First slot whose task status is Free, or null when every slot is busy; the list is scanned
    /// on every access, so the result changes as soon as a task is added.
    /// </summary>
    public ProduceSlotItem freeSlot {
        get {
            for (int i = 0; i < m_listSlots.Count; i++) {
                if (m_listSlots[i].produceData.m_produceStatus == ProduceStatus.Free) {
                    return m_listSlots[i];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Recipe item at the arc selector's current index; needs at least one production item in the
    /// list, otherwise the indexer throws.
    /// </summary>
    public ProductionItem selectProduction {
        get {
            int index = m_productionRoot.SelectIndex;
            return m_listProdutions[index];
        }
    }

    private bool m_canProduce = false;
    /// <summary>
    /// Only a real change does anything; the free slot's animation is switched on while a release
    /// at the current position would produce, as feedback during the drag.
    /// </summary>
    public bool CanProduce {
        get { return this.m_canProduce; }
        set {
            if (m_canProduce == value) { return; }
            m_canProduce = value;
            if (freeSlot != null) {
                freeSlot.SetAnimEnable(m_canProduce);
            }
        }
    }

    private bool m_isMaterialAnimPlaying = false;
    private bool m_isProductionAnimPlaying = false;
    /// <summary>
    /// True while either the material or the product end animation runs; both drag-begin handlers
    /// refuse to start while it is set.
    /// </summary>
    public bool isDragEndAnimPlay {
        get { return this.m_isMaterialAnimPlaying || this.m_isProductionAnimPlaying; }
    }

    /// <summary>
    /// objs[0] must be the Farmland.Build this panel shows; InitUI runs before the camera focuses
    /// on it.
    /// </summary>
    public override void OnEnter(params object[] objs) {
        base.OnEnter(objs);
        Farmland.Build building = objs[0] as Farmland.Build;
        this.InitUI(building);

        //显示建筑生产信息界面后，进入calmera
        CameraCtrl le_camera = SingletonMonoBehaviour<Core>.Instance.CurrentIsland.m_playModeCamera;
        le_camera.FocusOn(building.gameObject, building.m_maxPinch, building.m_offset);
    }

    public override void OnPause() {
        base.OnPause();
    }

    public override void OnResume() {
        base.OnResume();
    }

    /// <summary>
    /// Undoes InitUI's side effects: releases the camera focus and re-enables EasyTouch.
    /// </summary>
    public override void OnExit() { 
        base.OnExit();

        CameraCtrl le_camera = SingletonMonoBehaviour<Core>.Instance.CurrentIsland.m_playModeCamera;
        le_camera.OutFocus(true);

        EasyTouch.instance.enable = true;
    }

    /// <summary>
    /// Order matters: InitProductions sets the arc selection, and InitMaterials reads
    /// selectProduction from that selection.
    /// </summary>
    public void InitUI(Farmland.Build build) {
        this.m_building = build;
        this.InitProduceSlot();
        this.InitProductions();
        this.InitMaterials();
        m_imgRedDot.gameObject.SetActive(Singleton<RedDotMgr>.Instance.IsDot_Building(m_building.buildData.m_rtData.m_id));
        this.m_btnUpgrade.interactable = this.m_building.buildData.canUpgrade;
        // Touch gestures stay disabled for as long as the panel is open; OnExit turns them back
        // on.
        EasyTouch.instance.enable = false;
        // Reopen is handed to the guard widget so it can reopen this panel for a building through
        // UIMgr.
        m_guardDino.Init(build, Reopen);
    }

    void Reopen(Farmland.Build build) {
        Singleton<UIMgr>.Instance.OpenUI(UIResource.ProduceUI, build);
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the children stay in place and counting up
    /// by index removes each one.
    /// </summary>
    void InitProduceSlot() {
        for (int i = 0; i < m_slotRoot.childCount; i++) {
            Destroy(m_slotRoot.GetChild(i).gameObject);
        }
        m_listSlots.Clear();

        // Creates a single slot, initially Free; at most one slot exists after this block.
        if (m_slotItem != null)
        {
            var item = Instantiate(m_slotItem);
            item.transform.SetParent(m_slotRoot);
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            item.transform.localEulerAngles = Vector3.zero;
            var data = new ProduceTaskData();
            data.m_produceStatus = ProduceStatus.Free;
            item.InitUI(data, this);
            m_listSlots.Add(item);
        }

        // Stored tasks for this building overwrite the slot data by position, so a running task
        // replaces the Free placeholder.
        List<ProduceTaskData> datas = BuildingProduceTaskMgr.Instance.GetBuildingProduceTasks(m_building.buildData.m_rtData.m_id);
        if (datas != null) {
            for (int i = 0; i < datas.Count; i++) {
                m_listSlots[i].InitUI(datas[i], this);
            }
        }
    }

    /// <summary>
    /// Rebuilds one ProductionItem per resource of the building and selects the first unlocked one.
    /// </summary>
    void InitProductions() {
        for (int i = 0; i < m_productionRoot.transform.childCount; i++) {
            Destroy(m_productionRoot.transform.GetChild(i).gameObject);
        }
        m_listProdutions.Clear();

        int first_step_available_index = -1;
        if (m_productionItem != null) {
            for (int i = 0; i < m_building.buildData.listResources.Count; i++) {
                var item = Instantiate(m_productionItem);
                item.transform.SetParent(m_productionRoot.transform);
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                item.transform.localEulerAngles = Vector3.zero;
                // Unlocked needs both building level and player level; for recipes needing
                // building levels 1, 2, 3 at building level 2 (player level high enough), items 0
                // and 1 unlock and index 0 is selected.
                bool isUnlock = false;
                if (m_building.buildData.m_rtData.m_level >= m_building.buildData.listResources[i].buildingLevel
                    && PlayerMgr.Instance.playerInfo.m_level >= m_building.buildData.listResources[i].unlockLevel)
                {
                    isUnlock = true;
                    if (first_step_available_index == -1)
                    {
                        first_step_available_index = i;
                    }
                }
                item.InitUI(m_building.buildData.listResources[i], isUnlock, this);
                m_listProdutions.Add(item);
            }
        }
        m_productionRoot.InitUI();
        // The arc selector reports later selection changes here; the explicit call below makes
        // labels and materials match the initial selection.
        m_productionRoot.m_arcValueChange = OnProductionChanged;
        // Falls back to index 0 when nothing is unlocked, so a locked recipe can still be shown.
        m_productionRoot.SelectIndex = first_step_available_index > -1 ? first_step_available_index : 0;
        OnProductionChanged(m_productionRoot.SelectIndex);
    }

    /// <summary>
    /// Rebuilds material widgets for the selected recipe from current storage; when the building
    /// level is too low it only shows the requirement text and leaves the list empty.
    /// </summary>
    void InitMaterials() {
        for (int i = 0; i < m_matRoot.childCount; i++) {
            Destroy(m_matRoot.GetChild(i).gameObject);
        }
        m_listMaterials.Clear();

        ResourceConfigData rscData = selectProduction.resourceData;
        // For a recipe needing building level 3 this shows "Need Lv.3" followed by the building's
        // configured name; only building level is checked here, not player level.
        if (m_building.buildData.m_rtData.m_level < rscData.buildingLevel)
        {
            m_txtUnlockLv.text = "Need Lv." + rscData.buildingLevel + " " + m_building.buildData.m_cfgData.name;
            return;
        }
        m_txtUnlockLv.text = string.Empty;

        if (m_matItem != null) {
            for (int i = 0; i < rscData.m_listMaterials.Count; i++) {
                var item = Instantiate(m_matItem);
                item.transform.SetParent(m_matRoot);
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                item.transform.localEulerAngles = Vector3.zero;
                item.InitUI(rscData.m_listMaterials[i]);
                m_listMaterials.Add(item);
                // Every material gets the same three handlers, and dragging any one of them moves
                // the whole set.
                item.m_onDragBeginCallback = OnDragMaterialBegin;
                item.m_onDragCallback = OnDragMaterial;
                item.m_onDragEndCallback = OnDragMaterialEnd;
            }
        }
    }

    /// <summary>
    /// Only the centred recipe keeps drag callbacks, so side items on the arc cannot be dragged;
    /// then materials, stock count, name and duration are refreshed.
    /// </summary>
    void OnProductionChanged(int index) {
        for (int i = 0; i < m_listProdutions.Count; i++) {
            if (i == index) {
                this.m_listProdutions[i].m_onDragBeginCallback = OnDragProductionBegin;
                this.m_listProdutions[i].m_onDragCallback = OnDragProduction;
                this.m_listProdutions[i].m_onDragEndCallback = OnDragProductionEnd;
            } else {
                this.m_listProdutions[i].m_onDragBeginCallback = null;
                this.m_listProdutions[i].m_onDragCallback = null;
                this.m_listProdutions[i].m_onDragEndCallback = null;
            }
        }
        this.InitMaterials();
		this.m_txtCurrentCnt.text = "X" + StorageMgr.Instance.GetItemCountByTypeAndItemId(ItemType.Resource, this.selectProduction.resourceData.id);
        this.m_txtResourceName.text = selectProduction.resourceData.name;
        // Duration reads N/A while the building level is below the recipe's requirement.
        if (m_building.buildData.m_rtData.m_level < selectProduction.resourceData.buildingLevel) {
            m_txtTime.text = "N/A";
        } else {
            m_txtTime.text = Utility.GetShortTimeString(selectProduction.resourceData.harvestDuration);
        }
    }

    /// <summary>
    /// Guards run in order and any failure ignores the drag: no end animation playing, player level
    /// reached, a free slot, the centred item, a vertical drag, then enough materials.
    /// </summary>
    private void OnDragProductionBegin(UnityEngine.EventSystems.PointerEventData eventData, ProductionItem item) {
        if (this.isDragEndAnimPlay) { return; }
        if (item.resourceData.unlockLevel > PlayerMgr.Instance.playerInfo.m_level) { return; }
        if (this.freeSlot == null) { return; }
        int index = m_listProdutions.IndexOf(item);
        if (index != this.m_productionRoot.SelectIndex) { return; }
        if (item.dragType != ProductionItem.DragType.Vertical) { return; }
        // Kept last because CheckMaterialsEnough opens the gem conversion dialog when short, so
        // the dialog only appears when every other condition already holds.
        if (!CheckMaterialsEnough()) {return;}

        // The drag root jumps to the touch point; both the root and its target start there so
        // Update begins with no jump.
        this.m_dragRoot.anchoredPosition = Utility.ScreenToUIPoint(eventData.position);
        this.m_dragTarget = this.m_dragRoot.anchoredPosition;

        // SetParent keeps the world position by default, so the image stays put and Update then
        // pulls it toward the drag root.
        this.selectProduction.m_imgProduction.transform.SetParent(this.m_dragRoot);
        this.ShowProdectionBg();

        this.m_isProDraing = true;
    }

    /// <summary>
    /// Shows the translucent placeholder at the product's home position while the real image is
    /// dragged or flying.
    /// </summary>
    void ShowProdectionBg() {
        if (this.m_imgSelectProBg == null) {
            this.m_imgSelectProBg = Instantiate(this.selectProduction.m_imgProduction);
            this.m_imgSelectProBg.transform.SetParent(this.transform);
            this.m_imgSelectProBg.transform.localScale = Vector3.one;
            this.m_imgSelectProBg.transform.localEulerAngles = Vector3.zero;
            this.m_imgSelectProBg.transform.position = this.selectProduction.m_imgProduction.transform.position;
            this.m_imgSelectProBg.color = new Color(1, 1, 1, 0.5f);
            // Placed just before the drag root in sibling order so the placeholder draws beneath
            // the dragged images.
            this.m_imgSelectProBg.transform.SetSiblingIndex(this.m_dragRoot.GetSiblingIndex() - 1);
        } else {
            this.m_imgSelectProBg.gameObject.SetActive(true);
        }
        // Sprite is reassigned on every call because the selected recipe may have changed since
        // the copy was made.
        this.m_imgSelectProBg.sprite = this.selectProduction.m_imgProduction.sprite;
    }

    /// <summary>
    /// Repeats the begin handler's item checks and only retargets when a product drag actually
    /// started.
    /// </summary>
    void OnDragProduction(UnityEngine.EventSystems.PointerEventData eventData, ProductionItem item) {
        int index = m_listProdutions.IndexOf(item);
        if (index != this.m_productionRoot.SelectIndex) { return; }
        if (item.dragType != ProductionItem.DragType.Vertical) { return; }
        if (!m_isProDraing) { return; }
        this.m_dragTarget = Utility.ScreenToUIPoint(eventData.position);
        this.CheckDragMaterialValid(eventData);
    }

    /// <summary>
    /// Decides on release whether the product drag starts production, then plays the matching
    /// animation and clears the drag state.
    /// </summary>
    void OnDragProductionEnd(UnityEngine.EventSystems.PointerEventData eventData, ProductionItem item) {
        int index = m_listProdutions.IndexOf(item);
        if (index != this.m_productionRoot.SelectIndex) { return; }
        if (item.dragType != ProductionItem.DragType.Vertical) { return; }
        if (!m_isProDraing) { return; }
        // Without a free slot nothing is produced; otherwise an upward release delta above
        // m_fastDragVal counts as a flick, for example a delta of 25 with threshold 10, and
        // anything slower falls back to the drop-height test.
        if (this.freeSlot == null) {
            this.CanProduce = false;
        } else {
            if (eventData.delta.y > m_fastDragVal) {
                this.CanProduce = true;
                this.m_isFastDrag = true;
            } else {
                this.CheckDragMaterialValid(eventData);
                this.m_isFastDrag = false;
            }
        }
        //计算加工间是否能生产
        for (int i = 0; i < this.selectProduction.resourceData.m_listMaterials.Count; i++) {
            if (StorageMgr.Instance.GetItemCount(this.selectProduction.resourceData.m_listMaterials[i].m_cfgData.id) < this.selectProduction.resourceData.m_listMaterials[i].m_rtData.m_cnt) {
                this.CanProduce = false;
                break;
            }
        }
        // m_isProDraing is still true while the animation is set up, which delays the material
        // tweens by one fly time so the product flies first.
        if (this.CanProduce) {
            this.PlayDragEndAnimCanProduce();
            // The task is created only after the images have landed; selectProduction and freeSlot
            // are read again when it runs.
            Invoke("StartProduce", this.m_flyTime + 0.1f);
        } else {
            this.PlayDragEndAnimCanNotProduce();
        }
        // Cleared after the animation call on purpose, and CanProduce is reset so the slot hint
        // animation stops.
        this.m_isProDraing = false;
        this.CanProduce = false;
    }

    /// <summary>
    /// Tween completion handler: returns the product image to its item, refreshes the item and
    /// hides the placeholder.
    /// </summary>
    void ProductionMoveEnd() {
        this.selectProduction.m_imgProduction.transform.SetParent(this.selectProduction.transform);
        this.selectProduction.RefreshUI();
        this.HideProductionBg();
        this.m_isProductionAnimPlaying = false;
    }

    /// <summary>
    /// Same guards as the product drag except the level and selection checks; the materials move
    /// under the drag root as a group.
    /// </summary>
    void OnDragMaterialBegin(UnityEngine.EventSystems.PointerEventData eventData) {
        if (this.freeSlot == null) { return; }
        if (this.isDragEndAnimPlay) { return; }
        if (!CheckMaterialsEnough()) { return; }

        this.m_dragRoot.anchoredPosition = Vector2.zero;
        this.m_isMatDraging = true;
        for (int i = 0; i < m_listMaterials.Count; i++) {
            // Zeroed anchors give every material the same origin, so the anchored positions Update
            // sets are all measured from one corner.
            var rszRect = m_listMaterials[i].m_imgMat.GetComponent<RectTransform>();
            rszRect.anchorMin = Vector2.zero;
            rszRect.anchorMax = Vector2.zero;
            this.m_listMaterials[i].m_imgMat.transform.SetParent(this.m_dragRoot);
        }
    }

    void OnDragMaterial(UnityEngine.EventSystems.PointerEventData eventData) {
        if (!m_isMatDraging) { return; }
        this.m_dragTarget = Utility.ScreenToUIPoint(eventData.position);
        this.CheckDragMaterialValid(eventData);
    }

    /// <summary>
    /// Same decision as the product release but without the free slot test, which the begin handler
    /// already required.
    /// </summary>
    void OnDragMaterialEnd(UnityEngine.EventSystems.PointerEventData eventData) {
        if (!m_isMatDraging) { return; }
        if (eventData.delta.y > m_fastDragVal) {
            this.CanProduce = true;
            this.m_isFastDrag = true;
        } else {
            this.CheckDragMaterialValid(eventData);
            this.m_isFastDrag = false;
        }
        //计算原料是否足够
        for (int i = 0; i < this.selectProduction.resourceData.m_listMaterials.Count; i++) {
            if (StorageMgr.Instance.GetItemCount(this.selectProduction.resourceData.m_listMaterials[i].m_cfgData.id) < this.selectProduction.resourceData.m_listMaterials[i].m_rtData.m_cnt) {
                this.CanProduce = false;
                break;
            }
        }
        // The placeholder is shown here because the product image leaves its item only now, flying
        // to the slot after the materials.
        if (this.CanProduce) {
            this.ShowProdectionBg();
            this.PlayDragEndAnimCanProduce();
            Invoke("StartProduce", this.m_flyTime + 0.1f);
        } else {
            this.PlayDragEndAnimCanNotProduce();
        }
        m_isMatDraging = false;
        this.CanProduce = false;
    }

    /// <summary>
    /// Completion handler for one material tween; the index comes from oncompleteparams. Once every
    /// material image is back under its own item, the widgets are rebuilt 0.2 s later.
    /// </summary>
    void MatMoveEnd(int index) {
        var matT = this.m_listMaterials[index].m_imgMat.transform;
        matT.SetParent(this.m_listMaterials[index].transform);
        bool isFinish = true;
        for (int i = 0; i < m_listMaterials.Count; i++) {
            if (this.m_listMaterials[i].m_imgMat.transform.parent != this.m_listMaterials[i].transform) {
                isFinish = false;
                break;
            }
        }
        this.m_isMaterialAnimPlaying = false;
        if (isFinish) {
            Invoke("RefreshMaterials", 0.2f);
        }
    }

    /// <summary>
    /// Rebuilding restores the shrunken material images with fresh counts, and anything still
    /// parked under the drag root is destroyed.
    /// </summary>
    void RefreshMaterials() {
        this.InitMaterials();
        for (int i = 0; i < m_dragRoot.childCount; i++) {
            Destroy(m_dragRoot.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Pointer positions are screen pixels from the bottom, so this accepts the upper half: with a
    /// 1920-pixel-high screen, y from 960 to 1920 produces.
    /// </summary>
    void CheckDragMaterialValid(UnityEngine.EventSystems.PointerEventData eventData) {
        if (eventData.position.y >= Screen.height * 0.5f && eventData.position.y <= Screen.height) {
            this.CanProduce = true;
        } else {
            this.CanProduce = false;
        }
    }

    /// <summary>
    /// Records the new task locally, sends the start request, consumes materials and rebuilds the
    /// slots without waiting for a server response.
    /// </summary>
    void StartProduce() {
        ProduceTaskData task = new ProduceTaskData();
        task.m_buildingID = m_building.buildData.m_rtData.m_id;
        task.m_resourceId = this.selectProduction.resourceData.id;
        task.m_startTime = DateTime.Now;
        // Finish time is now plus harvestDuration plus produceTimeDown, added as is; 300 s with
        // produceTimeDown 0 finishes five minutes after start.
        task.m_finalTime = DateTime.Now.AddSeconds(this.selectProduction.resourceData.harvestDuration + this.m_building.buildData.produceTimeDown);
        // Read before the task is added and InitProduceSlot replaces the slots, while freeSlot
        // still points at the slot being filled.
        task.m_slotIndex = m_listSlots.IndexOf(this.freeSlot);
        task.m_produceStatus = ProduceStatus.Producing;
        task.m_rscData = ResourceMgr.Instance.GetResourceConfigData(task.m_resourceId);
        if (m_building.buildData.m_rtData.guardingDinoData != null) {
            DinosaurDataMgr.Instance.ResetTalentStoneTime(m_building.buildData.m_rtData.guardingDinoData);
        }
        NetworkingInterface.Instance.SendBuildingGrowResource(m_building.buildData.m_rtData.m_id, this.selectProduction.resourceData.id);
        BuildingProduceTaskMgr.Instance.AddBuildingProduceTasks(task);
        this.InitProduceSlot();
        this.m_building.InitProduceTasks();
        for (int i = 0; i < this.selectProduction.resourceData.m_listMaterials.Count; i++) {
            StorageMgr.Instance.ConsumeItem(this.selectProduction.resourceData.m_listMaterials[i].m_cfgData.id, this.selectProduction.resourceData.m_listMaterials[i].m_rtData.m_cnt);
        }
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.feedmill_produce, AnalyticsMgr.GetParam("id", task.m_resourceId, null, null, null, null));
    }

    /// <summary>
    /// Plays the success animation: materials fly and shrink, and the product follows a curved path
    /// into the free slot.
    /// </summary>
    void PlayDragEndAnimCanProduce() {           
        SoundMgr.instace.PlaySound(SoundType.FoodFly, false);
        this.m_isMaterialAnimPlaying = true;
        this.m_isProductionAnimPlaying = true;
        float flyTime = m_flyTime;
        // A flick halves the fly time, so with m_flyTime 1 everything flies in 0.5 s.
        if (m_isFastDrag) { flyTime = m_flyTime * 0.5f; }

        // Materials head 120 units above the panel's position, staggered 0.1 s apart; after a
        // product drag each waits one extra fly time, so with fly time 1 they start at 1.0, 1.1,
        // 1.2 s.
        for (int i = 0; i < m_listMaterials.Count; i++) {
            Hashtable ht = new Hashtable();
            ht.Add("easeType", iTween.EaseType.easeInCubic);
            ht.Add("time", flyTime);
            ht.Add("position", this.transform.position + Vector3.up * 120);
            ht.Add("oncomplete", "MatMoveEnd");
            ht.Add("oncompletetarget", this.gameObject);
            ht.Add("oncompleteparams", i);
            if (m_isProDraing) {
                ht.Add("delay", flyTime + i * 0.1f);
            } else {
                ht.Add("delay", i * 0.1f);
            }
            iTween.MoveTo(m_listMaterials[i].m_imgMat.gameObject, ht);

            Hashtable ht1 = new Hashtable();
            ht1.Add("time", flyTime);
            ht1.Add("scale", Vector3.one * 0.1f);
            ht1.Add("easetype", iTween.EaseType.easeInCubic);
            if (m_isProDraing) {
                ht1.Add("delay", flyTime + i * 0.1f);
            } else {
                ht1.Add("delay", i * 0.1f);
            }
            iTween.ScaleTo(m_listMaterials[i].m_imgMat.gameObject, ht1);
        }

        //计算贝塞尔曲线
        var path = new Vector3[3];
        // The three points run from the product to the free slot, which must exist here; both
        // release paths only reach this after confirming a slot.
        path[0] = this.selectProduction.m_imgProduction.transform.position;
        path[2] = this.freeSlot.transform.position;
        float dis = Vector3.Distance(path[0], path[2]);
        // The middle point lies 40 to 60 percent of the way along the line, shifted sideways by a
        // random amount from -100 to 99 units.
        Vector3 targetDir = (path[2] - path[0]).normalized * dis * UnityEngine.Random.Range(0.4f, 0.6f);
        targetDir += Vector3.right * (float)UnityEngine.Random.Range(-100, 100);
        path[1] = path[0] + targetDir;

        Hashtable ht3 = new Hashtable();
        ht3.Add("easeType", iTween.EaseType.easeInCubic);
        ht3.Add("time", flyTime);
        ht3.Add("path", path);            
        ht3.Add("oncomplete", "ProductionMoveEnd");
        ht3.Add("oncompletetarget", this.gameObject);
        // After a material drag the product waits one fly time, so the materials arrive first.
        if (this.m_isMatDraging) {
            ht3.Add("delay", flyTime);
        }
        iTween.MoveTo(this.selectProduction.m_imgProduction.gameObject, ht3);

        Hashtable ht4 = new Hashtable();
        ht4.Add("time", flyTime);
        ht4.Add("scale", Vector3.one * 0.1f);
        ht4.Add("easetype", iTween.EaseType.easeInCubic);
        ht4.Add("oncomplete", "ProductionMoveEnd");
        ht4.Add("oncompletetarget", this.gameObject);
        if (this.m_isMatDraging) {
            ht4.Add("delay", flyTime);
        }
        iTween.ScaleTo(this.selectProduction.m_imgProduction.gameObject, ht4);
    }

    /// <summary>
    /// A product drag is recognised by the product image still sitting under the drag root;
    /// otherwise the materials are sent back.
    /// </summary>
    void PlayDragEndAnimCanNotProduce() {
        if (this.selectProduction.m_imgProduction.transform.parent == this.m_dragRoot) {
            // Reparenting first keeps the world position, so the tweens start from the drop point
            // and return to the item in half the fly time.
            this.selectProduction.m_imgProduction.transform.SetParent(this.selectProduction.transform);
            var targetPos = this.selectProduction.transform.position;
            Hashtable ht = new Hashtable();
            ht.Add("easeType", iTween.EaseType.easeInCubic);
            ht.Add("time", this.m_flyTime * 0.5f);
            ht.Add("position", targetPos);
            iTween.MoveTo(this.selectProduction.m_imgProduction.gameObject, ht);

            Hashtable ht1 = new Hashtable();
            ht1.Add("time", this.m_flyTime * 0.5f);
            ht1.Add("scale", Vector3.one);
            ht1.Add("easetype", iTween.EaseType.easeInCubic);
            iTween.ScaleTo(this.selectProduction.m_imgProduction.gameObject, ht1);
            // The flag stays set for a full fly time, until HideProductionBg clears it, blocking
            // new drags meanwhile.
            this.m_isProductionAnimPlaying = true;
            Invoke("HideProductionBg", this.m_flyTime);
        } else {
            for (int i = 0; i < this.m_listMaterials.Count; i++) {
                var materialT = this.m_listMaterials[i].m_imgMat.transform;
                materialT.SetParent(this.m_listMaterials[i].transform);
                // First sibling is drawn first, so the returning image renders beneath the item's
                // other children.
                materialT.SetAsFirstSibling();
                var targetPos = this.m_listMaterials[i].transform.position;
                Hashtable ht = new Hashtable();
                ht.Add("easeType", iTween.EaseType.easeInCubic);
                ht.Add("time", this.m_flyTime * 0.5f);
                ht.Add("position", targetPos);
                iTween.MoveTo(this.m_listMaterials[i].m_imgMat.gameObject, ht);

                Hashtable ht1 = new Hashtable();
                ht1.Add("time", this.m_flyTime * 0.5f);
                ht1.Add("scale", Vector3.one);
                ht1.Add("easetype", iTween.EaseType.easeInCubic);
                iTween.ScaleTo(this.m_listMaterials[i].m_imgMat.gameObject, ht1);
            }
        }
    }

    /// <summary>
    /// Also runs as the delayed end of the spring-back, which is when new drags are allowed again.
    /// </summary>
    void HideProductionBg() {
        if (this.m_imgSelectProBg != null) {
            this.m_imgSelectProBg.gameObject.SetActive(false);
        }
        this.m_isProductionAnimPlaying = false;
    }

    /// <summary>
    /// Material drag: the first image chases the pointer and each next one chases a point 50 units
    /// below its predecessor. Product drag: the drag root chases the pointer and the image chases
    /// the root, giving two-stage smoothing.
    /// </summary>
    void Update() {
        if (this.m_isMatDraging) {
            for (int i = 0; i < m_listMaterials.Count; i++) {
                Vector2 target = this.m_dragTarget;
                if (i > 0) {
                    var lastRect = this.m_listMaterials[i - 1].m_imgMat.GetComponent<RectTransform>();
                    target = lastRect.anchoredPosition - Vector2.up * 50;
                }
                // Vector2.Lerp clamps t to 0..1, so at 60 fps with damping 20 the first material
                // covers about a third of the gap per frame, and a factor at or below zero leaves
                // that material still.
                float followFactor = this.m_followDamping - i * 5;
                var rect = this.m_listMaterials[i].m_imgMat.GetComponent<RectTransform>();
                rect.anchoredPosition = Vector2.Lerp(rect.anchoredPosition, target, Time.deltaTime * followFactor);
            }
        } else if (this.m_isProDraing) {
            var proT = this.selectProduction.m_imgProduction.transform;
            proT.position = Vector2.Lerp(proT.position, this.m_dragRoot.position, Time.deltaTime * this.m_followDamping);
            this.m_dragRoot.anchoredPosition = Vector2.Lerp(this.m_dragRoot.anchoredPosition, this.m_dragTarget, Time.deltaTime * this.m_followDamping);
        }
    }

    public void OnBtnClose() {
        //退出UI界面
        Singleton<UIMgr>.Instance.Exit();
    }

    /// <summary>
    /// A full storage only shows a message box; otherwise the harvest is collected, and the panel
    /// closes when the harvest experience reaches the current level's threshold.
    /// </summary>
    public void CollectProduction(ProduceTaskData taskData) {
        if (StorageMgr.Instance.IsFull) {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0025"), false);
            return;
        }
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.feedmill_harvest, AnalyticsMgr.GetParam("id", taskData.m_resourceId, null, null, null, null));
        PlayerLevelupData data = PlayerLevelupMgr.Instance.GetPlayerLevelupData(PlayerMgr.Instance.playerInfo.m_level);
        // With 90 exp, 15 harvest exp and a threshold of 100, the sum 105 reaches it and the panel
        // closes after collecting; below it only the slots are rebuilt.
        if (PlayerMgr.Instance.playerInfo.m_exp + taskData.m_rscData.harvestExp >= data.m_exp) {
            this.m_building.CollectProduction(taskData);
            this.OnBtnClose();
        } else {
            this.m_building.CollectProduction(taskData);
            this.InitProduceSlot();
        }
    }

    /// <summary>
    /// The level-up screen gets OnBtnClose as its callback, and the red dot is hidden once the
    /// player opens it.
    /// </summary>
    public void OnBtnUpgrade() {
        BuildingMgr.Instance.OpenBuildingLevelUpUI(OnBtnClose, m_building);
        m_imgRedDot.gameObject.SetActive(false);
    }

    /// <summary>
    /// Turns the task's remaining time into a gem price and sends a complete-now request; too few
    /// gems opens the store instead.
    /// </summary>
    public void FinishProduceTask(ProduceSlotItem item) {
        m_task = item.produceData;
        if (item.produceData.m_leftTime >= 0) {
            var timeToGems = Singleton<UtilityDataMgr>.Instance.TimeToGems(item.produceData.m_leftTime);
            this.m_totalGems = (int)timeToGems;
        }
        if (!PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, m_totalGems)) {
            SingletonMonoBehaviour<Core>.Instance.OpenStoreUI();
            return;
        }
        NetworkingInterface.Instance.SendCompleteNow(CompleteNowType.CompleteGrowResource, m_building.buildData.m_rtData.m_id, item.produceData.m_leftTime, m_totalGems, CompleteProduceCallback);
    }

    /// <summary>
    /// Runs after the server answers, without reading the response; only then are gems deducted and
    /// the task finished locally.
    /// </summary>
    void CompleteProduceCallback(string strResp) {
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.diamond_buytime, AnalyticsMgr.GetParam("feedmill", m_task.m_rscData.id, "diamond", m_totalGems));
        PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, m_totalGems);
        m_building.FinishProduceTask(m_task);
        this.InitProduceSlot();
        this.InitMaterials();
    }

    /// <summary>
    /// Builds the shortfall per material, for example need 5 with 2 stored gives 3, and opens the
    /// gem conversion dialog with BuyMaterials as its confirm action.
    /// </summary>
    bool CheckMaterialsEnough() {
        bool isEnough = true;
        List<ItemData> list = new List<ItemData>();
        for (int i = 0; i < selectProduction.resourceData.m_listMaterials.Count; i++) {
            int itemCount = StorageMgr.Instance.GetItemCount(selectProduction.resourceData.m_listMaterials[i].m_cfgData.id);
            if (itemCount < selectProduction.resourceData.m_listMaterials[i].m_rtData.m_cnt) {
                isEnough = false;
                var itemData = new ItemData();
                itemData.m_cfgData = selectProduction.resourceData.m_listMaterials[i].m_cfgData;
                itemData.m_rtData = new ItemRuntimeData();
                itemData.m_rtData.m_cnt = selectProduction.resourceData.m_listMaterials[i].m_rtData.m_cnt - itemCount;
                list.Add(itemData);
            }
        }
        if (!isEnough) {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.GemConvertUI, BuyMaterials, null, list);
        }
        return isEnough;
    }

    /// <summary>
    /// Closes the dialog, then recomputes the shortfall from current storage rather than reusing
    /// the dialog's list.
    /// </summary>
    void BuyMaterials() {
        Singleton<UIMgr>.Instance.Exit();
        this.m_buyItems.Clear();
        this.m_totalGems = 0;
        for (int i = 0; i < this.selectProduction.resourceData.m_listMaterials.Count; i++) {
            var itemCount = StorageMgr.Instance.GetItemCount(this.selectProduction.resourceData.m_listMaterials[i].m_cfgData.id);
            if (itemCount < this.selectProduction.resourceData.m_listMaterials[i].m_rtData.m_cnt) {
                var itemData = new ItemData(this.selectProduction.resourceData.m_listMaterials[i].m_cfgData.id, (this.selectProduction.resourceData.m_listMaterials[i].m_rtData.m_cnt - itemCount));
                this.m_buyItems.Add(itemData);
                // Price is buyPrice times missing count; shortfalls of 3 at 2 gems and 1 at 5 gems
                // cost 11, with a floor of one gem.
                int totalPrice = itemData.m_cfgData.buyPrice.Value * itemData.m_rtData.m_cnt;
                this.m_totalGems += totalPrice;
            }
        }
        if (this.m_totalGems < 1) {
            this.m_totalGems = 1;
        }
        if (!PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, m_totalGems)) {
            SingletonMonoBehaviour<Core>.Instance.OpenStoreUI();
            return;
        }
        NetworkingInterface.Instance.SendItemBuy(Utility.ConvertItemListToNetItems(this.m_buyItems), BuyItemCallback);
    }

    /// <summary>
    /// After the server confirms, gems are deducted, bought items go into storage and the material
    /// widgets are rebuilt to show the new counts; the analytics string joins item ids, each
    /// followed by an underscore.
    /// </summary>
    void BuyItemCallback(string strResp) {
        PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, m_totalGems);
        string itemstr = string.Empty;
        for (int i = 0; i < m_buyItems.Count; i++) {
            Singleton<StorageMgr>.Instance.AddItem(m_buyItems[i].m_cfgData.id, m_buyItems[i].m_rtData.m_cnt);
            itemstr += m_buyItems[i].m_cfgData.id.ToString() + "_";
        }
        this.InitMaterials();
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.diamond_buyitem_mill, AnalyticsMgr.GetParam("id", itemstr, "diamond", m_totalGems));
    }
}
