/*
 * Lists up to nine dinosaurs in fixed grid slots named "panel/grid/0" to "panel/grid/8" and shows
 * the details of the selected one. OnEnter and OnResume both rebuild the list, fill the slots,
 * restore a valid selection and redraw the details. A slot's own Image serves as the selection
 * highlight and is enabled only for m_selectedIdx.
 */
using System.Collections.Generic;
using Farmland.Data;
using Farmland;

public class AnimalListPanelUI : BaseUI
{
    public UnityEngine.Sprite m_defaultBg;
    public UnityEngine.Sprite m_currentBg;
    public UnityEngine.Sprite m_rarityCommon;
    public UnityEngine.Sprite m_rarityRare;
    public UnityEngine.Sprite m_rarityElite;

    /// <summary>
    /// Matches the number of grid slots that the panel looks up by name.
    /// </summary>
    private const int m_maxAnimalNum = 9;
    private List<DinosaurData> m_animalList;
    private int m_selectedIdx;

    private void Awake()
    {
        m_animalList = new List<DinosaurData>();

        // Buttons are found by child path, so renaming these objects in the prefab breaks the
        // wiring.
        UnityEngine.UI.Button btnCheck = transform.Find("confirm").GetComponent<UnityEngine.UI.Button>();
        btnCheck.onClick.AddListener(() => { OnConfirmSelect(); });

        UnityEngine.UI.Button btnDetail = transform.Find("panel/info/name/detail").GetComponent<UnityEngine.UI.Button>();
        btnDetail.onClick.AddListener(() => { OnCheckDinosaurDetail(); });
    }

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);

        ShowAndSortAnimalById();
        SelectDefaultAnimal();
        ShowSelectedAnimal();
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    public override void OnResume()
    {
        base.OnResume();

        ShowAndSortAnimalById();
        SelectDefaultAnimal();
        ShowSelectedAnimal();
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    private void ShowAndSortAnimalById()
    {
        _InitAnimalList();

        for (int i = 0; i < m_maxAnimalNum; ++i)
        {
            var item = transform.Find("panel/grid/" + i);
            // Every highlight is cleared and every background reset here; SelectDefaultAnimal then
            // enables the single highlight.
            item.GetComponent<UnityEngine.UI.Image>().enabled = false;
            item.Find("bg").GetComponent<UnityEngine.UI.Image>().sprite = m_defaultBg;

            if (i < m_animalList.Count)
            {
                item.Find("portrait").gameObject.SetActive(true);
                item.Find("portrait").GetComponent<UnityEngine.UI.Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(m_animalList[i].Icon);
            }
            else
            {
                item.Find("portrait").gameObject.SetActive(false);
            }
        }
    }

    private void _InitAnimalList()
    {
        m_animalList.Clear();
        var animals = DinosaurDataMgr.Instance.GetAllDinos();
        // Slots follow the order in which the Values returned by GetAllDinos enumerate, and
        // entries past nine are dropped.
        foreach (var kv in animals.Values)
            m_animalList.Add(kv);

        if (m_animalList.Count > m_maxAnimalNum)
            m_animalList.RemoveRange(m_maxAnimalNum, m_animalList.Count - m_maxAnimalNum);
    }

    private void SelectDefaultAnimal()
    {
        if (m_animalList.Count > 0)
        {
            // The previous index is kept while it is still inside the list and otherwise falls
            // back to 0; for example, if the list shrinks from 5 to 3, index 4 becomes 0.
            if (m_selectedIdx >= m_animalList.Count)
                m_selectedIdx = 0;

            transform.Find("panel/grid/" + m_selectedIdx).GetComponent<UnityEngine.UI.Image>().enabled = true;
        }
    }

    private void ShowSelectedAnimal()
    {
        // With no dinosaurs, the detail area is left as it was.
        if (m_animalList.Count < 1)
            return;

        var animalData = m_animalList[m_selectedIdx];

        transform.Find("panel/figure").GetComponent<UnityEngine.UI.Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(animalData.Icon);
        transform.Find("panel/figure/level/text").GetComponent<UnityEngine.UI.Text>().text = animalData.m_rtData.m_level.ToString();

        var info = transform.Find("panel/info");
        info.Find("name").GetComponent<UnityEngine.UI.Image>().sprite = _GetRarityBg((AnimalRarity)animalData.m_cfgData.rarity);
        info.Find("name/text").GetComponent<UnityEngine.UI.Text>().text = animalData.GetName();
        info.Find("speed/text").GetComponent<UnityEngine.UI.Text>().text = animalData.speed.ToString();
        info.Find("boost/text").GetComponent<UnityEngine.UI.Text>().text = animalData.boostInd.ToString();
        info.Find("stamina/text").GetComponent<UnityEngine.UI.Text>().text = animalData.maxStamina.ToString();
    }

    private UnityEngine.Sprite _GetRarityBg(AnimalRarity rarity)
    {
        // Rarities other than the three listed give a null sprite.
        UnityEngine.Sprite sp = null;
        switch (rarity)
        {
            case AnimalRarity.Common:
                sp = m_rarityCommon;
                break;
            case AnimalRarity.Rare:
                sp = m_rarityRare;
                break;
            case AnimalRarity.Elite:
                sp = m_rarityElite;
                break;
        }

        return sp;
    }

    public void OnSelectDinosaur(UnityEngine.GameObject obj)
    {
        string name = obj.name;
        int newIndex = 0;
        // The slot index comes from the clicked object's name. TryParse leaves 0 when the name is
        // not a number, and indices at or past the list size are ignored.
        int.TryParse(name, out newIndex);
        if (newIndex >= m_animalList.Count)
            return;

        // The old highlight is turned off before the index changes, so only one slot stays
        // highlighted.
        transform.Find("panel/grid/" + m_selectedIdx).GetComponent<UnityEngine.UI.Image>().enabled = false;
        m_selectedIdx = newIndex;
        transform.Find("panel/grid/" + m_selectedIdx).GetComponent<UnityEngine.UI.Image>().enabled = true;

        ShowSelectedAnimal();
    }

    public void OnCheckDinosaurDetail()
    {
        // Passes the selected dinosaur's data to the AnimalDetail window.
        UIMgr.Instance.OpenUI(UIResource.AnimalDetail, null, null, m_animalList[m_selectedIdx], false);
    }

    private void OnConfirmSelect()
    {
        UIMgr.Instance.Exit();
    }
}
