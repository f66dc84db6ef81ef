/*
 * Lists store products on two tabs and lets the player buy them. OnEnter subscribes to
 * UpdateStoreProduct and asks StoreMgr for all products, with UpdateUI as the completion callback.
 * UpdateUI rebuilds every row from StoreMgr's store or gift list for m_curType, and each
 * ProductViewItem fills its row and wires its buy button. Buy checks the purchase limit and item
 * costs, then sends the purchase and passes the returned cdata to GameLoader.InAppPurchase.
 */
using System.Collections.Generic;
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 商店界面（UI/StoreUI）：商店页（type 1）和礼包页（type 2）列出 store_product_list 的商品。
/// 游戏货币商品由 StoreMgr 直接发放；内购商品把服务器返回的 cdata 交给支付 SDK。
/// </summary>
public class StoreUI : BaseUI
{
    private ListView m_listView;
    /// <summary>
    /// 1 is the store tab and 2 the gift tab; any other value shows the gift list with neither tab
    /// marked as selected.
    /// </summary>
    private int m_curType = 1;

    void Awake()
    {
        Transform content = transform.Find("ScrollView/Viewport/Content");
        m_listView = new ListView(content, content.Find("Item"));

        transform.Find("btnClose").GetComponent<Button>().onClick.AddListener(OnBtnClose);
        transform.Find("Tab/Store").GetComponent<Button>().onClick.AddListener(() => SwitchTab(1));
        transform.Find("Tab/Gift").GetComponent<Button>().onClick.AddListener(() => SwitchTab(2));
    }

    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);
        Singleton<MsgMgr>.Instance.Attach(MsgType.UpdateStoreProduct, OnUpdateProduct);
        // The rows are only built once StoreMgr calls back.
        Singleton<StoreMgr>.Instance.QueryAllProducts(UpdateUI);
    }

    public override void OnExit()
    {
        Singleton<MsgMgr>.Instance.Detach(MsgType.UpdateStoreProduct, OnUpdateProduct);
        base.OnExit();
    }

    void OnDestroy()
    {
        // Detaches again so a UI destroyed without going through OnExit leaves no handler
        // registered with MsgMgr.
        Singleton<MsgMgr>.Instance.Detach(MsgType.UpdateStoreProduct, OnUpdateProduct);
    }

    private void SwitchTab(int type)
    {
        m_curType = type;
        UpdateUI();
    }

    private void OnUpdateProduct(params object[] param)
    {
        UpdateUI();
    }

    private void UpdateUI()
    {
        transform.Find("Tab/Store/Select").gameObject.SetActive(m_curType == 1);
        transform.Find("Tab/Gift/Select").gameObject.SetActive(m_curType == 2);

        List<StoreItemData> products = m_curType == 1
            ? Singleton<StoreMgr>.Instance.GetStoreProducts()
            : Singleton<StoreMgr>.Instance.GetGiftProducts();

        // Every refresh wraps each product in a new view item and hands the whole set to
        // ListView.Display. The Empty node shows only when the chosen list has no products.
        List<BaseViewItem> views = new List<BaseViewItem>();
        for (int i = 0; i < products.Count; i++)
        {
            views.Add(new ProductViewItem(products[i]));
        }
        m_listView.Display(views);
        transform.Find("Empty").gameObject.SetActive(products.Count == 0);
    }

    public void OnBtnClose()
    {
        Singleton<UIMgr>.Instance.Exit();
    }

    /// <summary>
    /// 商品是否还能买（maxTimes 为 0 时不限次数）
    /// </summary>
    private static bool CanBuyMore(StoreItemData product)
    {
        // Example: with maxTimes 3, buying is allowed at times 0, 1 and 2 and stops at 3. A
        // maxTimes of 0 or below never limits buying.
        return product.maxTimes <= 0 || product.times < product.maxTimes;
    }

    /// <summary>
    /// 游戏货币商品的花费是否够
    /// </summary>
    private static bool IsCostEnough(StoreItemData product)
    {
        // Products bought with real money, or with no cost table, always pass. Otherwise each cost
        // key is an item id string whose currency must cover the listed amount, and the first
        // shortfall returns false.
        if (product.buyType != (int)StoreMgr.GoodsBuyType.GoodsBuyTypeItem || product.costs == null)
        {
            return true;
        }
        foreach (var kvp in product.costs)
        {
            ItemConfigData item = Singleton<StorageMgr>.Instance.GetItemConfigData(int.Parse(kvp.Key));
            if (!PlayerMgr.Instance.IsCurrencyEnough((Currency)item.itemID, kvp.Value))
            {
                return false;
            }
        }
        return true;
    }

    private static void Buy(StoreItemData product)
    {
        // The checks that grey out the button run again here because the button's state was
        // decided when the row was drawn.
        if (!CanBuyMore(product) || !IsCostEnough(product))
        {
            return;
        }
        Singleton<StoreMgr>.Instance.SendBuy(product.id, cdata =>
        {
            SingletonMonoBehaviour<GameLoader>.Instance.InAppPurchase(product.productId, cdata);
        });
    }

    /// <summary>
    /// 列表中的一个商品
    /// </summary>
    private class ProductViewItem : BaseViewItem
    {
        private readonly StoreItemData m_product;

        public ProductViewItem(StoreItemData product)
        {
            m_product = product;
        }

        public override void SetContent(Transform tran)
        {
            tran.Find("Icon").GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(m_product.icon);
            tran.Find("Name").GetComponent<Text>().text = m_product.name;

            // 获得的物品
            Transform items = tran.Find("Items");
            // A copy of the product's items is made so that adding first-purchase rewards leaves
            // the product's own list unchanged.
            List<KeyValuePair<string, int>> listItems = new List<KeyValuePair<string, int>>(m_product.items);
            // First-purchase rewards are shown only while the product has never been bought (times
            // 0).
            if (m_product.times == 0 && m_product.firstPurchaseReward != null)
            {
                listItems.AddRange(m_product.firstPurchaseReward);
            }
            // The row has a fixed number of item slots. Slots beyond the reward count are hidden,
            // and rewards beyond the slot count are not shown.
            for (int i = 0; i < items.childCount; i++)
            {
                Transform itemTrans = items.GetChild(i);
                itemTrans.gameObject.SetActive(i < listItems.Count);
                if (i < listItems.Count)
                {
                    ItemConfigData itemCfg = Singleton<StorageMgr>.Instance.GetItemConfigData(int.Parse(listItems[i].Key));
                    itemTrans.Find("Icon").GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(itemCfg.icon);
                    itemTrans.Find("Value").GetComponent<Text>().text = "x" + listItems[i].Value;
                }
            }

            // 价格：游戏货币显示花费，内购显示金额
            Transform cost = tran.Find("Cost");
            Text price = tran.Find("Price").GetComponent<Text>();
            // Item-currency products show the Cost node, with the amount in red when the player
            // cannot afford it. Other products show the Price text instead: for example, price 4.5
            // gives $4.50.
            bool byItem = m_product.buyType == (int)StoreMgr.GoodsBuyType.GoodsBuyTypeItem;
            cost.gameObject.SetActive(byItem);
            price.gameObject.SetActive(!byItem);
            if (byItem)
            {
                foreach (var kvp in m_product.costs)
                {
                    ItemConfigData costCfg = Singleton<StorageMgr>.Instance.GetItemConfigData(int.Parse(kvp.Key));
                    cost.Find("Icon").GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(costCfg.icon);
                    Text value = cost.Find("Value").GetComponent<Text>();
                    value.text = kvp.Value.ToString();
                    value.color = PlayerMgr.Instance.IsCurrencyEnough((Currency)costCfg.itemID, kvp.Value) ? Color.white : Color.red;
                }
            }
            else
            {
                price.text = "$" + m_product.price.ToString("0.00");
            }

            Transform discount = tran.Find("Discount");
            // The Discount badge appears only for a positive discount, shown as for example 20%.
            discount.gameObject.SetActive(m_product.discount > 0);
            discount.Find("Text").GetComponent<Text>().text = m_product.discount + "%";

            // Unlimited products (maxTimes 0) show no counter; limited ones show for example 2/5.
            tran.Find("Times").GetComponent<Text>().text = m_product.maxTimes > 0
                ? string.Format("{0}/{1}", m_product.times, m_product.maxTimes) : string.Empty;

            Button btn = tran.Find("BtnBuy").GetComponent<Button>();
            btn.interactable = CanBuyMore(m_product) && IsCostEnough(m_product);
            // Listeners are cleared so a row that is filled again gets exactly one Buy handler,
            // bound to this item's product.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => Buy(m_product));
        }
    }
}
