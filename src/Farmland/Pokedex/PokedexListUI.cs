/*
 * Shows the dinosaurs an AnimalDataHandler fetches in a list view. When the handler is a
 * HaveDataHandle carrying a dinosaur, that dinosaur's name becomes the title and it is moved to
 * the top on entry. Resuming lists the fetched order unchanged. Display is also used by PokedexUI.
 */
using System.Collections.Generic;
using Farmland;
using Farmland.Pokedex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 图鉴列表弹窗：列出一个数据处理器（AnimalDataHandler）给出的恐龙，
/// 放置新物种后由 PlaceNewAnimalUI 打开，新物种排在最前并显示其名字
/// </summary>
public class PokedexListUI : BaseUI
{
    private ListView m_listView;
    private AnimalDataHandler m_handler;

    void Awake()
    {
        Transform content = transform.Find("ScrollView/Viewport/Content");
        m_listView = new ListView(content, content.Find("Item"));
        transform.Find("btnClose").GetComponent<Button>().onClick.AddListener(OnBtnClose);
    }

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        m_handler = objs[0] as AnimalDataHandler;

        HaveDataHandle haveHandle = m_handler as HaveDataHandle;
        // Any other handler type, or a HaveDataHandle without a dinosaur, leaves the title hidden.
        DinosaurBaseConfigData newDino = haveHandle != null ? haveHandle.m_dinoData : null;
        Text title = transform.Find("txtTitle").GetComponent<Text>();
        title.gameObject.SetActive(newDino != null);
        if (newDino != null)
        {
            title.text = newDino.name;
        }
        UpdateUI(newDino);
    }

    public override void OnResume()
    {
        base.OnResume();
        UpdateUI(null);
    }

    private void UpdateUI(DinosaurBaseConfigData first)
    {
        List<DinosaurBaseConfigData> datas = m_handler.FetchData();
        if (first != null)
        {
            // Removing by id first keeps the dinosaur from appearing twice; if it was not fetched
            // at all, it is still inserted.
            datas.RemoveAll(x => x.id == first.id);
            datas.Insert(0, first);
        }

        Display(m_listView, datas);
    }

    /// <summary>
    /// 按顺序把恐龙显示在图鉴列表里
    /// </summary>
    public static void Display(ListView listView, List<DinosaurBaseConfigData> datas)
    {
        // Each data becomes one PokedexViewItem, in the list's order.
        List<BaseViewItem> views = new List<BaseViewItem>();
        foreach (var data in datas)
        {
            views.Add(new PokedexViewItem(data));
        }
        listView.Display(views);
    }

    public void OnBtnClose()
    {
        Singleton<UIMgr>.Instance.Exit();
    }
}
