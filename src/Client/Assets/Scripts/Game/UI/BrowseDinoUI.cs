/*
 * Shows the dinosaurs an egg can hatch into, one at a time, and lets the player pick one as the
 * hatch target. InitUI stores the egg data and the owning EggWarmUpUI. The first time, it builds
 * the config list and one 3D model per entry under the arc grid, then refreshes the panel. The
 * grid's SelectIndex is the shared cursor that UpdateUI, the Pre/Next buttons and OnBtnSelect all
 * read. Picking records the chosen id, hands it to HatchEggMgr and asks EggWarmUpUI to close this
 * panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Script.Tools;
using Farmland.Data;

public class BrowseDinoUI : MonoBehaviour
{
    public ArcLayOutGroup m_grid;

    public Button m_btnPre;
    public Button m_btnNext;
    public GameObject m_btnSelect;

    public Text m_txtDinoName;
    public Text m_txtDinoDesp;
    public List<Text> m_txtListProperty;

    public Image m_imgDino;
    public Image m_imgGender;
    public Image m_imgRarity;
    public List<Image> m_imgTags;

    private HatchEggData m_hatchEggData;
    private EggWarmUpUI m_eggWarmUpUI;
    /// <summary>
    /// Config entries in the egg's allChildren order; entry i here matches model i in m_listDinos
    /// and holder i under the grid.
    /// </summary>
    private List<DinosaurBaseConfigData> m_listDinoCfgDatas = new List<DinosaurBaseConfigData>();
    private List<DragTransform> m_listDinos = new List<DragTransform>();

    /// <summary>
    /// Whether the select button is shown; UpdateUI applies it on every refresh.
    /// </summary>
    private bool m_showBtn;

    public void InitUI(HatchEggData hatchEggData, EggWarmUpUI eggWarmUpUI, bool showBtn)
    {
        m_hatchEggData = hatchEggData;
        m_eggWarmUpUI = eggWarmUpUI;
        m_showBtn = showBtn;

        // Lists and models are rebuilt only while the grid's initFlag is false; otherwise the
        // earlier lists are kept and only the stored fields and the panel contents change.
        if(!m_grid.initFlag)
        {
            m_listDinoCfgDatas.Clear();
            m_listDinos.Clear();

            DinoEggData eggData = Singleton<DinoEggMgr>.Instance.GetDinoEggData(m_hatchEggData.m_eggID);
            for(int i = 0; i < eggData.m_cfgData.allChildren.Count; i++)
            {
                m_listDinoCfgDatas.Add(Singleton<DinosaurDataMgr>.Instance.GetDinoBaseCfgData(eggData.m_cfgData.allChildren[i]));
            }

            // With no target yet the first entry is selected; otherwise the cursor starts on the
            // target's position in the config list.
            if(m_hatchEggData.targetDino == null)
            {
                m_grid.SelectIndex = 0;
            }
            else
            {
                m_grid.SelectIndex = m_listDinoCfgDatas.IndexOf(m_hatchEggData.targetDino);
            }

            CreateDinos();
        }
        

        UpdateUI();
    }

    /// <summary>
    /// Config of the entry under the grid cursor; SelectIndex must be within 0..count-1 before any
    /// read.
    /// </summary>
    private DinosaurBaseConfigData currentDino
    {
        get
        {
            return m_listDinoCfgDatas[m_grid.SelectIndex];
        }
    }

    void CreateDinos()
    {
		// Destroy is deferred to the end of the frame, so GetChild(i) still finds every old child
		// while this loop runs.
		for(int i = 0; i < m_grid.transform.childCount; ++i)
		{
			Destroy(m_grid.transform.GetChild(i).gameObject);
		}

        GameObject go = null;
        for(int i = 0; i < m_listDinoCfgDatas.Count; i++)
        {
            // Each holder is named by its index, e.g. "0", "1", "2" for an egg with three
            // children.
            go = new GameObject(i.ToString());
            go.transform.SetParent(m_grid.transform);
            //多方设定Transform
			go.transform.localEulerAngles = Vector3.zero;
			go.transform.localScale = Vector3.one;

            // Models use the avatar from the level-1 upgrade data.
            DinosaurUpgradeData upgradeData = Singleton<DinosaurDataMgr>.Instance.GetDinoUpgradeData(m_listDinoCfgDatas[i].id, 1);
            var dinoGo = DinoUtility.CreateDinosaur_Home(Singleton<DinosaurDataMgr>.Instance.GetDinoAvatar(upgradeData.avatar));
            dinoGo.transform.SetParent(go.transform);
            // The model sits 500 units back from its holder, turned 180 degrees about Y and scaled
            // 400 times.
            dinoGo.transform.localPosition = Vector3.back * 500.0F;
            dinoGo.transform.localEulerAngles = Vector3.up * 180.0F;
            dinoGo.transform.localScale = Vector3.one * 400.0F;
            m_listDinos.Add(dinoGo.AddComponent<Script.Tools.DragTransform>());

			// Moves the holder and the model under it to the UI layer.
			Utility.ChangeChildrenLayers(go, LayerMask.NameToLayer("UI"));

        }
		// Runs after all holders exist so the grid sees the full set.
		m_grid.InitUI();
    }

    void UpdateUI()
    {
        //基础信息

        m_txtDinoDesp.text = currentDino.description;
        m_txtDinoName.text = currentDino.name;

        m_imgDino.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(currentDino.iconBaby);

        Gender gender = (Gender)currentDino.gender;
        m_imgGender.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("UI/Texture/" + gender);

        AnimalRarity rarity = (AnimalRarity)currentDino.rarity;
        m_imgRarity.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("UI/Texture/" + rarity);

        // Tag slots past the dino's own tag count are hidden; e.g. with 4 slots and 2 tags only
        // slots 0 and 1 show. Sprite paths use the enum member's name.
        for (int i = 0; i < m_imgTags.Count; i++)
        {
            if(i < currentDino.tag.Count)
            {
                DinoTag dinoTag = (DinoTag)currentDino.tag[i];
                m_imgTags[i].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite("Icons/AnimalTag/" + dinoTag);
                m_imgTags[i].gameObject.SetActive(true);
            }
            else
            {
                m_imgTags[i].gameObject.SetActive(false);
            }
        }

        // One text slot per hatch parameter, so m_txtListProperty needs at least as many entries
        // as hatchPara.
        for (int i = 0; i < currentDino.hatchPara.Count; i++)
        {
            m_txtListProperty[i].text = currentDino.hatchPara[i].ToString();
        }

        // With 3 entries, index 0 disables Pre and index 2 disables Next.
        m_btnPre.interactable = m_grid.SelectIndex > 0;
        m_btnNext.interactable = m_grid.SelectIndex < m_listDinoCfgDatas.Count - 1;

        // Every model is turned back to its 180-degree facing and only the selected one accepts
        // drag, so a model turned by dragging resets when the cursor moves.
        for (int i = 0; i < m_listDinos.Count; i++)
        {
            m_listDinos[i].transform.localEulerAngles = Vector3.up * 180.0F;

            if (i == m_grid.SelectIndex)
            {
                m_listDinos[i].enableDrag = true;
            }
            else
            {
                m_listDinos[i].enableDrag = false;
            }
        }

        m_btnSelect.SetActive(m_showBtn);
    }

    public void OnBtnPre()
    {
        if(m_grid.SelectIndex > 0)
        {
            m_grid.SelectIndex -= 1;
            UpdateUI();
        }
    }

    public void OnBtnNext()
    {
        if(m_grid.SelectIndex < m_listDinoCfgDatas.Count - 1)
        {
            m_grid.SelectIndex += 1;
            UpdateUI();
        }
    }

    public void OnBtnSelect()
    {
        // The id is stored on the shared hatch data, then passed with the building id to
        // HatchEggMgr.
        m_hatchEggData.m_targetDinoID = m_listDinoCfgDatas[m_grid.SelectIndex].id;
        Singleton<HatchEggMgr>.Instance.SendSelectTargetDino(m_hatchEggData.m_buildingID, m_hatchEggData.m_targetDinoID);

        m_eggWarmUpUI.OnBtnCloseBrowseDinoUI();
    }
}
