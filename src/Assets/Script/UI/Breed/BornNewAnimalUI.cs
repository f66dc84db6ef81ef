/*
 * Shows a newly obtained animal in a panel and lets the player place it, sell it or close the
 * panel. Open stores the animal, the callback and the market flag in static fields, because OpenUI
 * receives only the callback; InitUI later reads the animal from that static state when the panel
 * enters. On an animal's first obtain with unlock story lines, a StoryUI plays first and its
 * callback opens this panel. OnBtnPlace picks among placement UI, camera focus and tips in a fixed
 * order of checks. The selling path goes through a confirmation whose callback, SellAnimal, grants
 * the price and removes the animal.
 */
using Farmland.Data;
using Script.Farmland.Data;

public class BornNewAnimalUI : CallbackUI
{
    /// <summary>
    /// Set by every Open call and cleared only in SellAnimal. When true, selling is offered even
    /// with fewer than three animals, and m_callback runs after a sale.
    /// </summary>
    public static bool fromMarket = false;
    public UnityEngine.Transform m_modelAnimal;
    public UnityEngine.UI.Image m_imgGender;
    public UnityEngine.UI.InputField m_nickName;
    public UnityEngine.GameObject m_new;
    public UnityEngine.UI.Image m_imgRarity;
    public UnityEngine.UI.Image m_imgSell;

    static System.Action m_callback;
    /// <summary>
    /// Static so that Open and the panel instance share it. OnBtnClose sets it to null, so every
    /// use must come before the close.
    /// </summary>
    static DinosaurData m_dinoData=new DinosaurData();
    /// <summary>
    /// A null dino opens no UI, but the callback and market flag are still stored. The story branch
    /// needs a non-null unlockStory with at least one entry and a first obtain of this config id.
    /// </summary>
    public static void Open(DinosaurData dino,System.Action callback,bool _fromMarket = false)
    {
        m_dinoData = dino;
        m_callback = callback;
        fromMarket = _fromMarket;
        if (m_dinoData != null)
        {
            if (m_dinoData.m_cfgData.unlockStory != null && m_dinoData.m_cfgData.unlockStory.Count > 0 && Singleton<PokedexMgr>.Instance.IsFirstObtain(m_dinoData.m_cfgData.id))
            {
                System.Collections.Generic.List<StoryData> listDatas = new System.Collections.Generic.List<StoryData>();
                // unlockStory, emotionIndex and roleName are read as parallel lists by the same
                // index, so the other two must be at least as long as unlockStory.
                for (int i = 0; i < m_dinoData.m_cfgData.unlockStory.Count; i++)
                {
                    StoryData data = new StoryData(m_dinoData.m_cfgData.unlockStory[i], m_dinoData.m_cfgData.emotionIndex[i], m_dinoData.m_cfgData.roleName[i], -1, null,-1);
                    listDatas.Add(data);
                }
                Singleton<UIMgr>.Instance.OpenUI(UIResource.StoryUI, WelcomeUICallback, null, listDatas);
            }
            else
            {
                CreateUI();
            }
        }
    }

    /// <summary>
    /// Callback of the StoryUI opened in Open: it closes the top UI with Exit and then opens this
    /// panel.
    /// </summary>
    static void WelcomeUICallback()
    {
        Singleton<UIMgr>.Instance.Exit();
        CreateUI();
    }

    static void CreateUI()
    {
        // m_callback is handed to the panel as its ok action. The animal itself is not passed and
        // is read later from m_dinoData.
        Singleton<UIMgr>.Instance.OpenUI(UIResource.BornNewAnimalUI, m_callback, null);
    }


    public override void OnEnter(System.Action ok, System.Action cancel, params object[] param)
    {
        base.OnEnter(ok, cancel, param);
        InitUI();
    }

    public override void OnPause()
    {
        base.OnPause();
        gameObject.SetActive(false);
    }

    public override void OnResume()
    {
        base.OnResume();
        gameObject.SetActive(true);
    }

    void InitUI()
    {
        // The model is created from the avatar of the upgrade data, then parented under
        // m_modelAnimal with its local transform reset. Without the reset it would keep whatever
        // offset it had at creation.
        UnityEngine.GameObject dinoAnimal = DinoUtility.CreateDinosaur_Home(Singleton<DinosaurDataMgr>.Instance.GetDinoAvatar(m_dinoData.m_upgradeData.avatar));
        dinoAnimal.transform.SetParent(m_modelAnimal);
        dinoAnimal.transform.localPosition = UnityEngine.Vector3.zero;
        dinoAnimal.transform.localRotation = UnityEngine.Quaternion.identity;
        dinoAnimal.transform.localScale = UnityEngine.Vector3.one;

        UnityEngine.Renderer[] allRenders = dinoAnimal.GetComponentsInChildren<UnityEngine.Renderer>();
        // Every renderer under the model, including nested ones, is moved to the layer named "UI".
        foreach (UnityEngine.Renderer render in allRenders)
        {
            render.gameObject.layer = UnityEngine.LayerMask.NameToLayer("UI");
        }

        // The sprite path is built from the enum member's name, so each Gender name needs a
        // matching texture under UI/Texture.
        m_imgGender.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("UI/Texture/" + ((Gender)(m_dinoData.m_cfgData.gender)));
        // The config name is used only when the nickname is null. An empty nickname is shown as
        // empty.
        m_nickName.text = m_dinoData.m_rtData.m_strNickName ?? m_dinoData.m_cfgData.name;
        m_new.SetActive(Singleton<PokedexMgr>.Instance.IsFirstObtain(m_dinoData.m_cfgData.id));
        m_imgRarity.sprite= SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("UI/Texture/" + ((AnimalRarity)(m_dinoData.m_cfgData.rarity)));
        m_imgRarity.SetNativeSize();
        // When the animal can't be sold, the sell button's parent and all of its children are
        // greyed. OnBtnSell still responds to a click, but only with a tip.
        Utility.SetGrayAll(m_imgSell.transform.parent, !m_dinoData.m_rtData.m_canSell);
        SoundMgr.instace.PlaySound(SoundType.GetNewDino);
    }

    public void OnBtnPlace()
    {
        // The checks run in order and the first match wins. A free stable goes straight to
        // placement, and an unlockable stable gets camera focus and a tip.
        System.Collections.Generic.List<Farmland.Build> freeStables = Farmland.BuildingMgr.Instance.GetFreeStables();
        if (freeStables != null && freeStables.Count > 0)
        {
            Singleton<UIMgr>.Instance.Exit();
            Singleton<UIMgr>.Instance.OpenUI(UIResource.PlaceNewAnimalUI, m_callback,null, m_dinoData);
            return;
        }
        System.Collections.Generic.List<Farmland.Build> listCanUnlockStables = Farmland.BuildingMgr.Instance.GetCanUnlockStables();
        if (listCanUnlockStables != null && listCanUnlockStables.Count > 0)
        {
            Singleton<UIMgr>.Instance.Exit();
            Farmland.Island currIsland = Core.Instance.CurrentIsland;
            currIsland.m_playModeCamera.FocusMove(listCanUnlockStables[0].gameObject);
            Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0123"));
            return;
        }

        System.Collections.Generic.Dictionary<int, DinosaurData> allDinos = Singleton<DinosaurDataMgr>.Instance.GetAllDinos();
        // Only the first HugeHabitat building on the current island is used. With no such
        // building, the click does nothing.
        System.Collections.Generic.List<Farmland.Build> listBuildings = Farmland.BuildingMgr.Instance.GetBuildingsByFunction(Farmland.Data.BuildingFunction.HugeHabitat);
        if (listBuildings == null || listBuildings.Count == 0)
        {
            return;
        }
        Farmland.Build lowLevelBuild = null;
        for (int i = 0; i < listBuildings.Count; i++)
        {
            if (listBuildings[i].buildData.m_rtData.m_islandID == Singleton<Farmland.IslandDataMgr>.Instance.CurrentIsland.id)
            {
                lowLevelBuild = listBuildings[i];
                break;
            }
        }
        if (lowLevelBuild == null)
        {
            return;
        }

        // Skipped when GetAllDinos returns null. The localized text is split on '*', and the
        // building's unlock level is inserted between the first two pieces. For example, "A*B"
        // with level 5 gives "A5B".
        if (allDinos != null && allDinos.Count < 3)
        {
            string[] desces = Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0093").Split('*');
            Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, desces[0] + lowLevelBuild.buildData.m_upgradeData.unlockLevel + desces[1]);
            return;
        }
        // A building that has a level and an upgrade stage of 0 allows placement.
        if (lowLevelBuild.buildData.m_rtData.m_level > 0 && lowLevelBuild.buildData.m_rtData.m_upgradeStage == 0)
        {
            Singleton<UIMgr>.Instance.Exit();
            Singleton<UIMgr>.Instance.OpenUI(UIResource.PlaceNewAnimalUI, m_callback,null, m_dinoData);
            return;
        }
        if (Farmland.BuildingMgr.Instance.CheckFullStable())
        {
            Singleton<UIMgr>.Instance.Exit();
            Farmland.Island currIsland = Core.Instance.CurrentIsland;
            currIsland.m_playModeCamera.FocusMove(lowLevelBuild.gameObject);
            Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0125"));
            return;
        }
        // This tip opens without Exit, so this panel stays open beneath it, unlike the other tip
        // branches.
        if (lowLevelBuild.buildData.m_upgradeData.unlockLevel > Farmland.Data.PlayerMgr.Instance.playerInfo.m_level)
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0122"));
            return;
        }
        Singleton<UIMgr>.Instance.Exit();
        Farmland.Island island = Core.Instance.CurrentIsland;
        island.m_playModeCamera.FocusMove(lowLevelBuild.gameObject);
        Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0124"));
    }

    public void OnChangeName()
    {
    }

    public void OnBtnSell()
    {
        // The flag tested here is the same one InitUI uses to grey the sell button.
        if (!m_dinoData.m_rtData.m_canSell)
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0163"));
            return;
        }
        System.Collections.Generic.Dictionary<int, DinosaurData> allDinos = Singleton<DinosaurDataMgr>.Instance.GetAllDinos();

        // A null collection produces no response. Market animals and owners of three or more
        // animals get a price confirmation whose ok action is SellAnimal. For example, two animals
        // not from the market get the message box instead.
        if (allDinos!= null)
        {
            if (fromMarket||(allDinos.Count>=3))
            {
                string desc = string.Format(Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0033"), m_dinoData.GetName());
                Singleton<UIMgr>.Instance.OpenUI(UIResource.CurrencyConfirmUI, SellAnimal, null, m_dinoData.m_rtData.m_strNickName, desc, CurrencyConfirmType.CurrencyConfirmItem, m_dinoData.m_upgradeData.sellPrice.Key, m_dinoData.m_upgradeData.sellPrice.Value); 
            }
            else if (allDinos.Count < 3)
            {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0024"), Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0026"), false);
            }
        }
    }

    public void OnBtnClose()
    {
        // Clearing m_dinoData here is why SellAnimal has to read every field it needs before
        // calling this method.
        m_dinoData = null;
        CancelCallback();
        Singleton<UIMgr>.Instance.Exit();
    }

    /// <summary>
    /// Callback of the CurrencyConfirmUI opened by OnBtnSell. The sell price is a key/value pair
    /// that is used both for the reward and for the effect UI.
    /// </summary>
    void SellAnimal()
    {
        Singleton<UIMgr>.Instance.Exit();
        PlayerMgr.Instance.GainItemReward(m_dinoData.m_upgradeData.sellPrice.Key, m_dinoData.m_upgradeData.sellPrice.Value);
        Singleton<UIMgr>.Instance.OpenUI(UIResource.HarvestEffectUI, Utility.Screen_Center, m_dinoData.m_upgradeData.sellPrice.Key, m_dinoData.m_upgradeData.sellPrice.Value);
        AnalyticsMgr.OnEvent(AnalyticsMgr.AnalyticsEvent.activity_sell, AnalyticsMgr.GetParam("id", m_dinoData.m_cfgData.id, "level", m_dinoData.m_rtData.m_level));
        SoundMgr.instace.PlaySound(SoundType.Sell);
        // Removes the animal by its runtime id, not its config id.
        Singleton<DinosaurDataMgr>.Instance.RemoveDino(m_dinoData.m_rtData.m_id);
        OnBtnClose();
        // m_callback is invoked directly only for market sales, after the market flag is cleared.
        if (fromMarket)
        {
            fromMarket = false;
            if (m_callback != null)
                m_callback();
        }

    }
}
