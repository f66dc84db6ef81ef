/*
 * Lets the player pick one animal for one side of a breeding pair. OnEnter reads a gender, and
 * InitUI fills the fixed grid slots with free, breedable animals, listing that gender first. An
 * entry is marked active only when its gender matches. If BreedingMgr reports a new breed, its
 * type ids choose a recommended animal; that animal gets the highlight effect and is selected
 * automatically. OnClickAnimalItem records the choice, and OnBtnOK broadcasts the gender with the
 * choice and closes the UI.
 */
using System;
using System.Collections.Generic;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class BreedSelectAnimalUI : BaseUI
{
    public override void OnEnter(params object[] param)
    {
        base.OnEnter(param);

        // The first parameter must be a Gender value; nothing checks the cast.
        Farmland.Data.Gender gender = (Farmland.Data.Gender)param[0];
        InitUI(gender);
    }

    public Transform m_grid;
    public GameObject m_effect;
    public Text m_txtEnergy;
    public Text m_txtIntenligence;
    public Text m_txtSpeed;

    /// <summary>
    /// Holds the grid slot components, rebuilt on each InitUI call.
    /// </summary>
    List<BreedSelAnimalItem> m_listItem = new List<BreedSelAnimalItem>();
    DinosaurData m_curSelAnimal;
    DinosaurData m_bestSelect = null;
    Farmland.Data.Gender m_gender;

    public void InitUI(Farmland.Data.Gender gender)
    {
        m_gender = gender;
        m_txtEnergy.text = string.Empty;
        m_txtIntenligence.text = string.Empty;
        m_txtSpeed.text = string.Empty;

        string newBreed = Singleton<BreedingMgr>.Instance.GetNewBreed();
        if (!string.IsNullOrEmpty(newBreed))
        {
            // The string is split on underscores: the male side uses the first part and the female
            // side the second. For example, "3_7" gives type 3 for Male and type 7 for Female.
            // int.Parse throws on a non-numeric part.
            string[] strTypes = newBreed.Split('_');
            List<DinosaurData> dinoData = null;
            if (gender == Farmland.Data.Gender.Male)
            {
                dinoData = Singleton<DinosaurDataMgr>.Instance.GetDinosByType(int.Parse(strTypes[0]));
            }
            else
            {
                dinoData = Singleton<DinosaurDataMgr>.Instance.GetDinosByType(int.Parse(strTypes[1]));
            }
            if (dinoData != null)
            {
                // Takes the first animal of that type that is both breed-visible and active.
                for (int i = 0; i < dinoData.Count; i++)
                {
                    if (dinoData[i].BreedVisibal && dinoData[i].IsActive)
                    {
                        m_bestSelect = dinoData[i];
                        break;
                    }
                }
            }
        }

        m_listItem.Clear();
        for (int i = 0; i < m_grid.childCount; i++)
        {
            // Slots are looked up by child name "0", "1" and so on. A missing name makes Find
            // return null, and the following GetComponent call then fails.
            Transform item = m_grid.Find(i.ToString());
            m_listItem.Add(item.GetComponent<BreedSelAnimalItem>());
        }

        m_curSelAnimal = null;

        List<DinosaurData> dinos = new List<DinosaurData>();
        Singleton<DinosaurDataMgr>.Instance.GetDinosByFilter(dinos, new AnimalFilterData(AnimalFilterOption.CanBreed, 1));

        //性别优先
        List<DinosaurData> data = new List<DinosaurData>();
        // The two passes keep the manager's order within each group. For Male, [F1, M1, F2, M2]
        // becomes [M1, M2, F1, F2]. Animals that are not Free are skipped in both passes.
        for (int i = 0; i < dinos.Count; i++)
        {
            if(dinos[i].m_cfgData.gender == (int)gender && dinos[i].m_rtData.m_animalStatus == AnimalStatus.Free)
            {
                data.Add(dinos[i]);
            }
        }
        for (int i = 0; i < dinos.Count; i++)
        {
            if (dinos[i].m_cfgData.gender != (int)gender && dinos[i].m_rtData.m_animalStatus == AnimalStatus.Free)
            {
                data.Add(dinos[i]);
            }
        }

        if (data.Count > 0)
        {
            // Animals beyond the slot count are dropped. Slots beyond the data count are not
            // re-initialised.
            for (int i = 0; i < Math.Min(data.Count, m_listItem.Count); i++)
            {
                // The active flag is true only for the requested gender, so opposite-gender
                // entries are shown but refused by the Active check in OnClickAnimalItem.
                m_listItem[i].InitUI(data[i], data[i].m_cfgData.gender == (int)gender);
            }

            if (m_bestSelect != null)
            {
                // Only filled slots are searched. If the recommended animal is busy or falls past
                // the slot count, nothing is auto-selected and the effect keeps its current state.
                for (int i = 0; i < Math.Min(data.Count, m_listItem.Count); i++)
                {
                    if (m_listItem[i].DinoData.m_cfgData.id == m_bestSelect.m_cfgData.id)
                    {
                        m_effect.transform.SetParent(m_listItem[i].transform);
                        m_effect.transform.localPosition = Vector3.zero;
                        m_effect.SetActive(true);
                        // Selecting through the click handler also fills the speed text.
                        OnClickAnimalItem(m_listItem[i]);
                        break;
                    }
                }
            }
            else
            {
                m_effect.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Ignores empty slots and inactive entries. Otherwise it clears the highlight on every slot
    /// before selecting this one, so at most one slot is selected.
    /// </summary>
    public void OnClickAnimalItem(BreedSelAnimalItem item)
    {
        if (item.DinoData == null)
        {
            return;
        }

        if(!item.Active) return;

        for (int i = 0; i < m_listItem.Count; i++)
        {
            m_listItem[i].SetSelect(false);
        }
        m_curSelAnimal = item.DinoData;
        item.SetSelect(true);

        m_txtSpeed.text = item.DinoData.speedInd.ToString();
    }

    public void OnBtnOK()
    {
        // m_curSelAnimal is still null if nothing was chosen, and it is broadcast as is.
        Singleton<MsgMgr>.Instance.BroadCast(MsgType.SelectBreedingAnimal, m_gender, m_curSelAnimal);
        Singleton<UIMgr>.Instance.Exit();
    }
}
