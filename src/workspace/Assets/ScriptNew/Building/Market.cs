/*
 * Market building that shows a dinosaur model and a nest UI. A tap runs the base tap first; then,
 * only in the Free upgrade stage, it opens the birth UI for a dinosaur tied to the building, moves
 * an egg to the breeding house, or opens the market UI. A random dinosaur model is created under
 * DinoRoot when the model is built at level 1 or higher in the Free stage, and again after a
 * level-up. That model is replaced whenever the BreedingHouseExit message arrives. Init attaches
 * that message handler, and DestroySelf detaches it and removes the nest UI.
 */
namespace Farmland
{
    public class Market : Build
    {
        private AnimCtrl _animCtrl;
        private UnityEngine.Transform _dinoRoot;
        private MarketNestUI _nestUI;

        /// <summary>
        /// Lazily finds the DinoRoot transform under the first child of modelRoot and caches it.
        /// While it is not found the value stays null, and the search repeats on each read.
        /// </summary>
        public UnityEngine.Transform DinoRoot
        {
            get
            {
                if ((UnityEngine.Object)_dinoRoot != (UnityEngine.Object)null)
                    return _dinoRoot;
                UnityEngine.Transform child = modelRoot.GetChild(0);
                if ((UnityEngine.Object)child != (UnityEngine.Object)null)
                    _dinoRoot = child.Find("DinoRoot");
                return _dinoRoot;
            }
        }

        public override void On_SimpleTap()
        {
            base.On_SimpleTap();
            // Every market action needs the Free stage; in any other stage only the base tap
            // handling runs.
            if (buildData.m_rtData.m_upgradeStage != Farmland.Data.BuildingUpgradeStage.Free)
                return;
            DinosaurData dinoByBuildingId = Singleton<DinosaurDataMgr>.Instance.GetDinoByBuildingID(buildData.m_rtData.m_id);
            // A dinosaur tied to this building takes priority over an egg. The market UI opens
            // only when neither exists.
            if (dinoByBuildingId != null)
            {
                BornNewAnimalUI.Open(dinoByBuildingId, (System.Action) null, true);
            }
            else
            {
                DinoEggData buildilngEggData = Singleton<DinoEggMgr>.Instance.GetBuilidngEggData(buildData.m_rtData.m_id);
                if (buildilngEggData != null)
                    Singleton<MarketData>.Instance.AddEggToBreedHouse();
                else
                    Singleton<UIMgr>.Instance.OpenUI(UIResource.MarketUI, new object[0]);
            }
        }

        public override void CreateModel()
        {
            base.CreateModel();
            // No animal is created for a level-0 building or one in an upgrade stage. In that case
            // FinishLevelUp creates it once the upgrade completes.
            if (buildData.m_rtData.m_level < 1 || buildData.m_rtData.m_upgradeStage != Farmland.Data.BuildingUpgradeStage.Free)
                return;
            CreateAnimalModel();
        }

        public override void Init()
        {
            base.Init();
            Singleton<MsgMgr>.Instance.Attach(MsgType.BreedingHouseExit, new MsgMgr.OnEvent(OnBreedingHouseExit_Handler));
        }

        public override void FinishLevelUp()
        {
            base.FinishLevelUp();
            CreateAnimalModel();
        }

        private void CreateAnimalModel()
        {
            // A zero id means there is no dinosaur to show, and nothing is created.
            int randomDinoId = Singleton<MarketData>.Instance.GetRandomDinoId();
            if (randomDinoId == 0)
                return;
            // Upgrade data for level 1 supplies the avatar used for the display model.
            DinosaurUpgradeData dinoUpgradeData = Singleton<DinosaurDataMgr>.Instance.GetDinoUpgradeData(randomDinoId, 1);
            if (dinoUpgradeData == null)
                return;
            UnityEngine.GameObject dinoNoWeapon = DinoUtility.CreateDinosaur_Home(Singleton<DinosaurDataMgr>.Instance.GetDinoAvatar(dinoUpgradeData.avatar));
            dinoNoWeapon.transform.parent = DinoRoot;
            dinoNoWeapon.transform.localPosition = UnityEngine.Vector3.zero;
            dinoNoWeapon.transform.localRotation = UnityEngine.Quaternion.identity;
            dinoNoWeapon.transform.localScale = UnityEngine.Vector3.one;
            // An existing AnimCtrl on the model is reused, or a new one is added. Either way,
            // _animCtrl refers to the model so the model can be replaced later.
            _animCtrl = dinoNoWeapon.GetComponent<AnimCtrl>() ?? dinoNoWeapon.AddComponent<AnimCtrl>();
        }

        protected override void DestroySelf()
        {
            base.DestroySelf();
            if ((UnityEngine.Object)_nestUI != (UnityEngine.Object)null)
                UnityEngine.Object.Destroy((UnityEngine.Object)_nestUI.gameObject);
            // Detaching with a new delegate to the same method removes the handler attached in
            // Init, because delegates compare equal by target and method.
            Singleton<MsgMgr>.Instance.Detach(MsgType.BreedingHouseExit, new MsgMgr.OnEvent(OnBreedingHouseExit_Handler));
        }

        protected override void UpdateProduceUI()
        {
            base.UpdateProduceUI();
            DinosaurData dinoByBuildingId = Singleton<DinosaurDataMgr>.Instance.GetDinoByBuildingID(buildData.m_rtData.m_id);
            DinoEggData buildilngEggData = Singleton<DinoEggMgr>.Instance.GetBuilidngEggData(buildData.m_rtData.m_id);
            // The nest UI exists while an egg or dinosaur is tied to the building. It is opened
            // once and then kept, and it is destroyed when both are gone.
            if (buildilngEggData != null || dinoByBuildingId != null)
            {
                if (!((UnityEngine.Object)_nestUI == (UnityEngine.Object)null))
                    return;
                _nestUI = MarketNestUI.OpenUI(this);
            }
            else
            {
                if (!((UnityEngine.Object)_nestUI != (UnityEngine.Object)null))
                    return;
                UnityEngine.Object.Destroy((UnityEngine.Object)_nestUI.gameObject);
                _nestUI = (MarketNestUI)null;
            }
        }

        private void OnBreedingHouseExit_Handler(params object[] param)
        {
            if ((UnityEngine.Object)_animCtrl != (UnityEngine.Object)null)
            {
                // DestroyImmediate removes the old model before CreateAnimalModel adds a new one
                // under the same DinoRoot.
                UnityEngine.Object.DestroyImmediate((UnityEngine.Object)_animCtrl.gameObject);
                _animCtrl = (AnimCtrl)null;
            }
            CreateAnimalModel();
        }
    }
}
