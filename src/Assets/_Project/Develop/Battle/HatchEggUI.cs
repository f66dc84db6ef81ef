/*
 * Runs the egg-hatching screen for one hatch cave. InitUI stores the cave and its UI, asks the
 * server for shell state and builds twelve empty shell slots. The query callback fills those slots
 * with opened flags and values, along with child type ids and weights, then refreshes the screen.
 * The hatch button swaps in the breakable egg and starts a coroutine that uses up the recorded
 * bird count to reveal shells. Each hatch response marks one shell as opened, and once three
 * opened shells share a value the hatch is finished. Selling the egg instead takes its own path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Farmland.Data;
using ch.sycoforge.Decal;


public class HatchEggUI : MonoBehaviour
{
    public List<BreedChildItem> m_listChildren;
    public List<BreedSignItem> m_listSigns;
    public GameObject m_btnHatch;
    public GameObject m_btnSell;
    public Text m_txtTotalBirds;
    public Text m_txtUsedBirds;
    public GameObject m_btnClose;
    public GameObject m_btnDetail;
    public GameObject m_birdRoot;
    public Animator m_birdAnimator;
    public GameObject m_specialEggRoot;
    public HatchDetailUI m_hatchDetialUI;

    public float m_startTime = 1f;
    public float m_interval = 0.5f;

    /// <summary>
    /// Child dinosaur type ids from the server; index i matches sign i and m_weights[i].
    /// </summary>
    private List<int> m_childrenData = new List<int>();
    /// <summary>
    /// Hatch weights, kept parallel to m_childrenData and used only for the percentages in
    /// OnBtnDetail.
    /// </summary>
    private List<int> m_weights = new List<int>(); 

    private List<EggShellData> m_listEggShellData;
    private int m_usedBirdCnt;
    
    private BreedingEgg m_egg;
    private bool m_startHatch;
    private bool m_finishHatch;
    private int m_newDino;


    private HatchCave m_hatchCave;
    private HatchCaveUI m_hatchCaveUI;

    public List<EggShellData> EggShellDatas { get { return m_listEggShellData; } }
    public bool finishHatch { get { return m_finishHatch; } }

    #region Init UI

    public void InitUI(HatchCave hatchCave, HatchCaveUI hatchCaveUI)
    {
        this.m_hatchCave = hatchCave;
        this.m_hatchCaveUI = hatchCaveUI;
        SendQueryEggShell();
        m_childrenData.Clear();
        m_listEggShellData = new List<EggShellData>();
        // Twelve shell slots, four for each of three sign values; Count / 4 (here 3) is the match
        // threshold used later.
        for (int i = 0; i < 4 * 3; i++)
        {
            m_listEggShellData.Add(new EggShellData());
        }

        ItemConfigData itemCfg = Singleton<StorageMgr>.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.Egg, m_hatchCave.eggData.m_cfgData.id);
        // The special-egg marker is shown only when the egg's item id is not a special hatch egg.
        m_specialEggRoot.SetActive(!Singleton<HatchEggMgr>.Instance.IsSpecialHatchEgg(itemCfg.id));
    }

    void CreateEgg()
    {
        // Clears every existing child under eggRoot before adding the intact egg prefab, so only
        // one egg model exists there.
        Transform eggRoot = GameObject.Find("eggRoot").transform;
        for (int i = 0; i < eggRoot.childCount; i++)
        {
            Destroy(eggRoot.GetChild(i).gameObject);
        }
        Utility.CreateGameObject(m_hatchCave.eggData.m_cfgData.prefab, eggRoot);

    }

    void CreateBreakEgg()
    {
        // The breakable egg is built once; pressing hatch again reuses m_egg instead of replacing
        // it.
        if(m_egg == null)
        {
            GameObject tmpEggRoot = GameObject.Find("eggRoot");
            for (int i = 0; i < tmpEggRoot.transform.childCount; i++)
            {
                Destroy(tmpEggRoot.transform.GetChild(i).gameObject);
            }
            GameObject obj = Utility.CreateGameObject(m_hatchCave.eggData.m_cfgData.prefabBreak, tmpEggRoot.transform);
            m_egg = obj.GetComponent<BreedingEgg>();
            m_egg.Init(this);
        }
    }

    void UpdateUI()
    {
        m_btnHatch.SetActive(!m_startHatch);
        m_btnSell.SetActive(!m_startHatch);
        // The bird counters (their parent object) are visible only while hatching, the opposite of
        // the hatch and sell buttons.
        m_txtTotalBirds.transform.parent.gameObject.SetActive(m_startHatch);

        m_txtTotalBirds.text = string.Format(
            Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0042"),
            PlayerMgr.Instance.playerInfo.m_breedingBird);
        m_txtUsedBirds.text = string.Format(
            Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0043"), m_usedBirdCnt);

        // Shows one child item per received type id and hides the rest, so fewer ids than slots
        // leaves trailing slots hidden.
        for (int i = 0; i < m_listChildren.Count; i++)
        {
            if (i < m_childrenData.Count)
            {
                DinosaurBaseConfigData dinoBaseCfgData = Singleton<DinosaurDataMgr>.Instance.GetDinoBaseCfgData(m_childrenData[i]);
                m_listChildren[i].InitUI(dinoBaseCfgData);
                m_listChildren[i].gameObject.SetActive(true);
            }
            else
            {
                m_listChildren[i].gameObject.SetActive(false);
            }
        }
        UpdateSigns();
    }

    public void UpdateSigns()
    {
        for (int i = 0; i < m_listSigns.Count; i++)
        {
            // Sign i is shown only during hatching and only if a child slot exists at that index;
            // its number is the count of opened shells whose value equals i.
            m_listSigns[i].gameObject.SetActive(m_startHatch && i < m_listChildren.Count);
            m_listSigns[i].SetSignCount(GetSignCount(i));
        }
    }

    #endregion

    #region Get Info

    /// <summary>
    /// Counts shells that are opened and hold value val. Unopened shells never count, whatever
    /// their value.
    /// </summary>
    public int GetSignCount(int val)
    {
        int cnt = 0;
        for (int i = 0; i < m_listEggShellData.Count; i++)
        {
            if (m_listEggShellData[i].Value == val && m_listEggShellData[i].Opend)
                cnt++;
        }
        return cnt;
    }

    #endregion

    #region Event Handling

    public void OnBtnHatch()
    {
        m_startHatch = true;
        CreateBreakEgg();
        UpdateUI();
        StartCoroutine("UseBreedBirds");
    }

    public void OnBtnBird()
    {
        Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0049"),
            Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0050"), false);
    }

    public void OnBtnDetail()
    {
        string desc = Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0104") + "\n";
        float sum = 0f;
        for (int i = 0; i < m_weights.Count; i++)
        {
            sum += m_weights[i];
        }
        for(int i = 0; i < m_childrenData.Count; i++)
        {
            DinosaurBaseConfigData dinoBaseCfgData = Singleton<DinosaurDataMgr>.Instance.GetDinoBaseCfgData(m_childrenData[i]);
            // Each child's share is its weight over the total weight, for example weights 2, 1, 1
            // give 50%, 25% and 25%.
            float rate = (m_weights[i] / sum) * 100f;
            string tmp = dinoBaseCfgData.name + " : " + rate + "%\n";
            desc += tmp;
        }
        
        m_hatchDetialUI.OpenUI(m_hatchCave.buildData.m_cfgData.name, desc);
    }
    
    public void BreakEggShellFinish()
    {
        UpdateSigns();
        // Checks sign values 0 to 2. As soon as one has 3 opened shells (12 / 4), all remaining
        // shells break.
        for (int i = 0; i < 3; i++)
        {
            if (GetSignCount(i) == m_listEggShellData.Count / 4)
            {
                m_egg.BreakAllEggShells();
                break;
            }
        }
    }

    public void BornNewAnimal()
    {
        // Finishes the incubation, drops the egg from both managers, then rebuilds the cave's
        // model and produce tasks for the empty cave.
        m_egg.FinishIncubate();
        Singleton<DinoEggMgr>.Instance.RemoveBuildingEggData(m_hatchCave.buildData.m_rtData.m_id);
        m_hatchCaveUI.OpenFinishHatchEggUI(true);
      
        Singleton<HatchEggMgr>.Instance.RemoveHatchEggData(m_hatchCave.buildData.m_rtData.m_id);
        m_hatchCave.CreateModel();
        m_hatchCave.InitProduceTasks();
    }

    IEnumerator UseBreedBirds()
    {
        // With birds recorded by the server, the player's bird count is reduced locally and up to
        // that many shells are revealed. With none, the egg sets up every shell in one call.
        if (m_usedBirdCnt > 0)
        {
            PlayerMgr.Instance.playerInfo.m_breedingBird -= m_usedBirdCnt;
            int cnt = 0;
            GameObject giveChildBird = GameObject.Find("GiveChildBird");
            if (giveChildBird != null)
            {
                Animator animator = giveChildBird.GetComponent<Animator>();
                // The animator trigger is named by the bird count itself, for example "3".
                animator.SetTrigger(m_usedBirdCnt.ToString());
            }

            yield return new WaitForSeconds(m_startTime);
            
            for (int i = 0; i < m_listEggShellData.Count; i++)
            {
                // Skips shells whose value is negative (server piece 0) and shells already opened.
                // It reveals at most m_usedBirdCnt shells and does not wait after the last one.
                if (m_listEggShellData[i].Value >= 0 && !m_listEggShellData[i].Opend)
                {
                    m_egg.InitEggShell(i);
                    m_birdAnimator.SetTrigger("1");
                    cnt++;
                    if(cnt >= m_usedBirdCnt)
                    {
                        break;
                    }
                    yield return new WaitForSeconds(m_interval);
                }
            }
        }
        else
        {
            m_egg.InitEggShells();
        }
        
    }

    void BirdFlyEnd(int index)
    {
        m_egg.InitEggShell(index);
    }

    #endregion

    void OnDestroy()
    {
        // The breakable egg sits under eggRoot rather than under this UI, so it has to be
        // destroyed here explicitly.
        if(m_egg!=null)
            Destroy(m_egg.gameObject);
    }

    #region Send Request / Receive Response

    void SendQueryEggShell()
    {
        Singleton<NetworkingInterface>.Instance.SendQueryEggShell(m_hatchCave.buildData.m_rtData.m_id, SendQueryEggShellCallback);
    }

    void SendQueryEggShellCallback(string strResp)
    {
        JObject jo = JsonConvert.DeserializeObject(strResp) as JObject;
        // The server's useBirdNum is the number of shells that birds reveal automatically when
        // hatching starts.
        m_usedBirdCnt = int.Parse(jo["useBirdNum"].ToString());
        JArray jaOpen = jo["hatchs"] as JArray;
        // Each array fills slots by position. An array longer than the twelve slots throws when it
        // indexes past the end.
        if(jaOpen != null)
        {
            for (int i = 0; i < jaOpen.Count; i++)
            {
                int opend = int.Parse(jaOpen[i].ToString());
                m_listEggShellData[i].Opend = opend > 0;
            }
        }

        JArray ja = jo["pieces"] as JArray;
        if (ja != null)
        {
            for (int i = 0; i < ja.Count; i++)
            {
                int value = int.Parse(ja[i].ToString());
                // Server piece values are one-based and are stored minus one, so a server value of
                // 0 becomes -1, which UseBreedBirds treats as no value.
                m_listEggShellData[i].Value = value - 1;
            }
        }

        JArray children = jo["tids"] as JArray;
        if(children != null)
        {
            for (int i = 0; i < children.Count; i++)
            {
                int tid = int.Parse(children[i].ToString());
                m_childrenData.Add(tid);
            }
        }
        
        JArray weights = jo["weights"] as JArray;
        if (weights != null)
        {
            for (int i = 0; i < weights.Count; i++)
            {
                int weight = int.Parse(weights[i].ToString());
                m_weights.Add(weight);
            }
        }
        

        // Resets the screen to the pre-hatch state: the hatch and sell buttons are visible and the
        // counters are hidden.
        m_startHatch = false;
        UpdateUI();
    }

    public void SendEggHatch(int index)
    {
        Singleton<NetworkingInterface>.Instance.SendDinoHatch(m_hatchCave.buildData.m_rtData.m_id, index, SendEggHatchCallback);
    }

    void SendEggHatchCallback(string strResp)
    {
        JObject jo = JsonConvert.DeserializeObject(strResp) as JObject;
        if (jo == null)
            return;
        int pieceIdx = int.Parse(jo["pieceIndex"].ToString());
        int val = int.Parse(jo["childrenTag"].ToString());
        // Like the pieces array, childrenTag is one-based; subtracting one gives the sign index
        // used by GetSignCount.
        m_listEggShellData[pieceIdx].Value = val-1;
        m_listEggShellData[pieceIdx].Opend = true;

        JToken token = jo["newDinosaur"];
        // A non-empty newDinosaur token means this shell completed the hatch. The dinosaur and
        // activity data are parsed and the hatch-egg quest event is broadcast.
        if(!string.IsNullOrEmpty(token.ToString()))
        {
            Singleton<DinosaurDataMgr>.Instance.ParseDinoData(token);
            Singleton<ActivityDataMgr>.Instance.ParseActivityData(token);
            Singleton<MsgMgr>.Instance.BroadCast(MsgType.AnalysisQuest, QuestCatigory.Finish_HatchEgg);
        }

        // Three matching opened shells (12 / 4) end the hatch. Close, detail and bird controls are
        // hidden so the finishing animation is not interrupted.
        if (GetSignCount(val - 1) >= m_listEggShellData.Count / 4)
        {
            m_finishHatch = true;
            m_btnClose.SetActive(false);
            m_btnDetail.SetActive(false);
            m_birdRoot.SetActive(false);
        }
        m_egg.BreakEggShell(pieceIdx);
    }

    #endregion

    #region Event Handling

    public void OnBtnClose()
    {
        Singleton<UIMgr>.Instance.Exit();
    }

    public void OnBtnSell()
    {
        ItemConfigData itemCfg = Singleton<StorageMgr>.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.Egg, m_hatchCave.eggData.m_cfgData.id);
        string description = string.Format(Singleton<LocalizationMgr>.Instance.GetString("UI_Text_0033"),m_hatchCave.eggData.m_cfgData.name);
        Singleton<UIMgr>.Instance.OpenUI(UIResource.CurrencyConfirmUI, SellEgg, null, m_hatchCave.eggData.m_cfgData.name, description, 
            CurrencyConfirmType.CurrencyConfirmItem, itemCfg.sellPrice.Key, itemCfg.sellPrice.Value);
    }

    void SellEgg()
    {
        // The first Exit closes the confirm dialog; OnBtnClose at the end calls Exit again for
        // this screen.
        Singleton<UIMgr>.Instance.Exit();
        Singleton<NetworkingInterface>.Instance.SendEggSell(m_hatchCave.hatchEggData.m_eggID);

        ItemConfigData itemCfg = Singleton<StorageMgr>.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.Egg, m_hatchCave.eggData.m_cfgData.id);
        // The sell reward is granted locally right after the request is sent, without waiting for
        // a response.
        PlayerMgr.Instance.GainItemReward(itemCfg.sellPrice.Key, itemCfg.sellPrice.Value, 0);
        Singleton<UIMgr>.Instance.OpenUI(UIResource.HarvestEffectUI, Utility.Screen_Center, itemCfg.sellPrice.Key, itemCfg.sellPrice.Value);

        SoundMgr.instace.PlaySound(SoundType.Sell, false);

        Singleton<DinoEggMgr>.Instance.RemoveEgg(m_hatchCave.eggData.m_rtData.m_id);
        Singleton<HatchEggMgr>.Instance.RemoveHatchEggData(m_hatchCave.buildData.m_rtData.m_id);
        m_hatchCave.InitProduceTasks();
        m_hatchCave.CreateModel();
        OnBtnClose();
    }
    #endregion

}
