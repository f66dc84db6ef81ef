/*
 * Shows the result panel after a hatch cave finishes. It fills the item view, name, first-obtain
 * marker and sell button from the cave's DinosaurData, spawns a dinosaur model under the scene
 * object "dinoRoot", and can trigger a camera animation before revealing the panel. InitUI must
 * run first, because every button handler reads m_hatchCave. Placing either hands HatchCaveUI a
 * callback that opens the placement UI, or focuses the camera on a stable or habitat and shows a
 * tip. Selling asks for confirmation, grants the sell price, removes the dinosaur record and
 * rebuilds the cave model; the spawned model is destroyed along with this component.
 */
using Farmland;
using Farmland.Data;
using Script.Farmland.Data;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FinishHatchUI : MonoBehaviour
{
    public BreedChildItem m_dinoItem;
    public Text m_txtName;
    public GameObject m_root;
    public GameObject m_new;
    public Transform m_btnSell;

    private bool m_playAnim;
    /// <summary>
    /// Animator controller of the spawned dinosaur model. It is created on the first InitUI, reused
    /// by later calls and destroyed in OnDestroy.
    /// </summary>
    private AnimCtrl m_dino;

    private HatchCave m_hatchCave;

    private HatchCaveUI m_hatchCaveUI;

    public void InitUI(HatchCave hatchCave, HatchCaveUI hatchCaveUI, bool playAnim)
    {
        m_hatchCave = hatchCave;
        m_hatchCaveUI = hatchCaveUI;
        m_playAnim = playAnim;

        DinosaurData dinoData = m_hatchCave.dinoData;
        m_dinoItem.InitUI(dinoData.m_cfgData);
        m_txtName.text = dinoData.GetName();
        m_new.SetActive(PokedexMgr.Instance.IsFirstObtain(dinoData.m_cfgData.id));
        m_btnSell.GetComponent<Button>().interactable = dinoData != null && dinoData.m_rtData.m_canSell;

        // The model is spawned only once, so a later InitUI keeps the existing model even when the
        // cave holds different data.
        if (m_dino == null)
        {
            var dino = DinoUtility.CreateDinosaur_Home(DinosaurDataMgr.Instance.GetDinoAvatar(dinoData.m_upgradeData.avatar));

            // Needs a scene object named "dinoRoot"; if it is missing, GameObject.Find returns
            // null and reading .transform throws.
            dino.transform.SetParent(GameObject.Find("dinoRoot").transform);
            dino.transform.localPosition = Vector3.zero;
            dino.transform.localScale = Vector3.one;
            dino.transform.localEulerAngles = Vector3.zero;

            m_dino = dino.GetComponent<AnimCtrl>();
            m_dino.SetAnimatorTrigger("born");
        }
        // With playAnim the panel stays hidden until ShowUI runs 3.5 seconds later. Without it the
        // panel shows at once, and ShowUI, along with its story popup, is not called from here.
        m_root.SetActive(!m_playAnim);
        if (m_playAnim)
        {
            var animator = GameObject.Find("BreedHouseCamera").GetComponent<Animator>();
            animator.SetTrigger("2");

            // Invoke looks up the method by name, so ShowUI must keep that exact name.
            Invoke("ShowUI", 3.5f);
        }
    }

    /// <summary>
    /// Tests the cases in order and stops at the first that matches: a free stable, then an
    /// unlockable stable, then checks on the current island's HugeHabitat building (dinosaur count,
    /// built with upgrade stage 0, full stables, player level). If there is no such habitat on the
    /// current island it returns and nothing happens.
    /// </summary>
    public void OnBtnPlace()
    {
        var emptyStable = BuildingMgr.Instance.GetFreeStables();
        if(emptyStable!=null && emptyStable.Count > 0)   // 1：有空的
        {
            m_hatchCaveUI.callback = PlaceNewDino;
            Singleton<UIMgr>.Instance.Exit();
            return;
        }

        var unlockingStable = BuildingMgr.Instance.GetCanUnlockStables();
        if(unlockingStable != null && unlockingStable.Count > 0)     // 2: 有可解锁的
        {
            Singleton<UIMgr>.Instance.Exit();
            // Only the first unlockable stable in the list gets camera focus.
            Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(unlockingStable[0].gameObject);

            Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0123"));
            return;
        }

        var animals = DinosaurDataMgr.Instance.GetAllDinos();
        var habitats = BuildingMgr.Instance.GetBuildingsByFunction(BuildingFunction.HugeHabitat);
        if (habitats == null || habitats.Count == 0)
        {
            return;
        }
        Build habitat = null;
        // Takes the first habitat whose runtime island ID equals the current island's id.
        for (int i = 0; i < habitats.Count; i++)
        {
            if (habitats[i].buildData.m_rtData.m_islandID == IslandDataMgr.Instance.CurrentIsland.id)
            {
                habitat = habitats[i];
                break;
            }
        }
        if (habitat == null)
        {
            return;
        }

        // 3：未达到容纳上限
        if (animals != null && animals.Count < 3)
        {
            // The localized text is split on '*', and the unlock level is inserted between the
            // first two pieces. For example, pieces "A" and "B" with level 5 give "A5B". The text
            // needs at least one '*' or strs[1] throws.
            string[] strs = LocalizationMgr.Instance.GetString("UI_Text_0093").Split('*');
            Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, strs[0] + habitat.buildData.m_upgradeData.unlockLevel + strs[1]);
            return;
        }

        // A built habitat (level above 0) at upgrade stage 0 is handled like a free stable: the UI
        // closes and the placement callback is handed over.
        if (habitat.buildData.m_rtData.m_level > 0 && habitat.buildData.m_rtData.m_upgradeStage == 0)
        {
            Singleton<UIMgr>.Instance.Exit();
            m_hatchCaveUI.callback = PlaceNewDino;
            return;
        }

        // 5:有动物来了，但已经达到最大容纳量
        if (BuildingMgr.Instance.CheckFullStable())
        {
            Singleton<UIMgr>.Instance.Exit();
            Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(habitat.gameObject);
            Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0125"));
            return;
        }

        // This tip opens without calling Exit first, so the hatch panel stays open underneath.
        if (habitat.buildData.m_upgradeData.unlockLevel > PlayerMgr.Instance.playerInfo.m_level)
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0122"));
            return;
        }

        // 6:正常
        Singleton<UIMgr>.Instance.Exit();
        Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(habitat.gameObject);
        Singleton<UIMgr>.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0124"));
    }

    /// <summary>
    /// The hatched DinosaurData goes to PlaceNewAnimalUI as the fourth OpenUI argument.
    /// </summary>
    private void PlaceNewDino()
    {
        Singleton<UIMgr>.Instance.OpenUI(UIResource.PlaceNewAnimalUI, null, null, m_hatchCave.dinoData);
    }

    /// <summary>
    /// Destroys the scene model created in InitUI so it does not outlive the panel.
    /// </summary>
    void OnDestroy()
    {
        if (null != m_dino)
            Destroy(m_dino.gameObject);
    }

    /// <summary>
    /// Public and invoked by name from InitUI when the camera animation plays.
    /// </summary>
    public void ShowUI()
    {
        m_root.SetActive(true);
        OpenNewAnimalStory();
    }

    // 弹一个动物出现在面前时的剧情
    private void OpenNewAnimalStory()
    {
        // The story opens only for a first obtain, and only from ShowUI.
        bool ret = PokedexMgr.Instance.IsFirstObtain(m_hatchCave.dinoData.m_cfgData.id);
        if (ret)
        {
            //开启剧情
            DinosaurData dinoData = m_hatchCave.dinoData;
            if (dinoData.m_cfgData.unlockStory != null && dinoData.m_cfgData.unlockStory.Count > 0)
            {
                List<StoryData> storyDatas = new List<StoryData>();
                // emotionIndex and roleName are indexed in step with unlockStory, so each needs at
                // least as many entries as unlockStory.
                for (int index = 0; index < dinoData.m_cfgData.unlockStory.Count; index++)
                {
                    StoryData data = new StoryData(dinoData.m_cfgData.unlockStory[index],
                        dinoData.m_cfgData.emotionIndex[index],
                        dinoData.m_cfgData.roleName[index]);
                    storyDatas.Add(data);
                }
                Singleton<UIMgr>.Instance.OpenUI(UIResource.StoryUI, null, null, storyDatas);
            }
        }
    }

    public void OnBtnClose()
    {
        Singleton<UIMgr>.Instance.Exit();
    }

    /// <summary>
    /// With three or more dinosaurs it opens a currency confirmation that calls SellAnimal and
    /// passes the sell price key and value. With fewer it shows a message box instead. With a null
    /// list nothing happens.
    /// </summary>
    public void OnBtnSell()
    {
        var animals = DinosaurDataMgr.Instance.GetAllDinos();
        if (animals != null)
        {
            if (animals.Count >= 3)
            {
                string msg = string.Format(LocalizationMgr.Instance.GetString("UI_Text_0033"), m_hatchCave.dinoData.GetName());
                Singleton<UIMgr>.Instance.OpenUI(UIResource.CurrencyConfirmUI, SellAnimal, null, 
                    m_hatchCave.dinoData.m_rtData.m_strNickName, msg, CurrencyConfirmType.CurrencyConfirmItem,
                    m_hatchCave.dinoData.m_upgradeData.sellPrice.Key, m_hatchCave.dinoData.m_upgradeData.sellPrice.Value);
            }
            else if (animals.Count < 3)
            {
                Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, LocalizationMgr.Instance.GetString("UI_Text_0024"),
                    LocalizationMgr.Instance.GetString("UI_Text_0026"), false);
            }
            
        }
    }

    /// <summary>
    /// Grants the sell price before removing the dinosaur by its runtime id, then rebuilds the cave
    /// model. Exit is called here and once more through OnBtnClose.
    /// </summary>
    private void SellAnimal()
    {
        Singleton<UIMgr>.Instance.Exit();
        PlayerMgr.Instance.GainItemReward(m_hatchCave.dinoData.m_upgradeData.sellPrice.Key,
            m_hatchCave.dinoData.m_upgradeData.sellPrice.Value);

        Singleton<UIMgr>.Instance.OpenUI(UIResource.HarvestEffectUI, Utility.Screen_Center,
            m_hatchCave.dinoData.m_upgradeData.sellPrice.Key, m_hatchCave.dinoData.m_upgradeData.sellPrice.Value);
        SoundMgr.instace.PlaySound(SoundType.Sell);

        DinosaurDataMgr.Instance.RemoveDino(m_hatchCave.dinoData.m_rtData.m_id);

        m_hatchCave.CreateModel();
        OnBtnClose();
    }
}
