using System.Collections.Generic;
using Farmland.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Script.Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Farmland
{
    /// <summary>
    /// 市场界面的一页（召唤 / 购买 / 兑换），显示 marketItemGroups[类型] 的商品。
    /// 事件："show" / "hide" 显示或隐藏 3D 模型，"left" / "right" 切换商品，MarketItem 选中该商品。
    /// </summary>
    public class MarketState : State
    {
        private readonly Transform _root;
        private readonly MarketUI.MarketType _type;
        private readonly ListView _listView;

        private readonly List<MarketItem> _items = new List<MarketItem>();
        private readonly List<MarketItemView> _views = new List<MarketItemView>();
        private int _index;
        private GameObject _model;
        /// <summary>
        /// True between Enter and Leave. The buy callback arrives later and only refreshes the page
        /// while it is shown.
        /// </summary>
        private bool _active;

        public MarketState(Transform root, MarketUI.MarketType type, ListView listView)
        {
            _root = root;
            _type = type;
            _listView = listView;
        }

        public override void Enter()
        {
            base.Enter();
            _root.Find("Type").gameObject.SetActive(true);
            _active = true;
            // Each entry starts at the first item; Select clamps the index if the list is empty or
            // shorter.
            _index = 0;
            Refresh();
        }

        public override void Leave()
        {
            base.Leave();
            _active = false;
            DestroyModel();
        }

        public override void Destroy()
        {
            base.Destroy();
            DestroyModel();
        }

        public override void OnEvent(object e)
        {
            base.OnEvent(e);
            // Items are matched by Id rather than by reference. An Id that is not on this page is
            // ignored.
            MarketItem target = e as MarketItem;
            if (target != null)
            {
                int index = _items.FindIndex(x => x.Id == target.Id);
                if (index >= 0)
                {
                    Select(index);
                }
                return;
            }

            // Any other string, or an event that is not a string, has no effect.
            switch (e as string)
            {
                case "show":
                    if (_model != null) _model.SetActive(true);
                    break;
                case "hide":
                    if (_model != null) _model.SetActive(false);
                    break;
                case "left":
                    // Select clamps, so "left" on the first item or "right" on the last keeps the
                    // same item but still rebuilds its model.
                    Select(_index - 1);
                    break;
                case "right":
                    Select(_index + 1);
                    break;
            }
        }

        /// <summary>
        /// 取本页商品（达到显示等级的），刷新列表和当前商品
        /// </summary>
        private void Refresh()
        {
            _items.Clear();
            RootObject dataset = MarketData.Instance.Dataset;
            // A missing config, or no group for this type, leaves the page empty and shows
            // "Nobody".
            if (dataset != null && dataset.Config != null && dataset.Config.MarketItemGroups != null
                && (int)_type < dataset.Config.MarketItemGroups.Length)
            {
                foreach (MarketItem item in dataset.Config.MarketItemGroups[(int)_type].MarketItems)
                {
                    if (item.ShowLevel <= PlayerMgr.Instance.playerInfo.m_level)
                    {
                        _items.Add(item);
                    }
                }
            }

            // Each view keeps the index it was built with, so the views are rebuilt whenever
            // _items changes.
            _views.Clear();
            List<BaseViewItem> views = new List<BaseViewItem>();
            for (int i = 0; i < _items.Count; i++)
            {
                MarketItemView view = new MarketItemView(this, i);
                _views.Add(view);
                views.Add(view);
            }
            _listView.Display(views);

            // Keeps the previous index; Select clamps it if the list has shrunk, for example after
            // the level filter changes.
            Select(_index);
        }

        private void Select(int index)
        {
            // Every selection destroys the old model first, even a reselection of the same item,
            // so at most one model exists.
            DestroyModel();

            bool hasItem = _items.Count > 0;
            _root.Find("Nobody").gameObject.SetActive(!hasItem);
            _root.Find("Attr").gameObject.SetActive(hasItem);
            _root.Find("LeftTop").gameObject.SetActive(hasItem);
            if (!hasItem)
            {
                _root.Find("BtnLeft").gameObject.SetActive(false);
                _root.Find("BtnRight").gameObject.SetActive(false);
                return;
            }

            _index = Mathf.Clamp(index, 0, _items.Count - 1);
            _root.Find("BtnLeft").gameObject.SetActive(_index > 0);
            _root.Find("BtnRight").gameObject.SetActive(_index < _items.Count - 1);

            ShowItem(_items[_index]);

            for (int i = 0; i < _views.Count; i++)
            {
                _views[i].SetSelect(i == _index);
            }
        }

        private void ShowItem(MarketItem item)
        {
            ItemConfigData itemCfg = StorageMgr.Instance.GetItemConfigData(item.ItemId);
            Transform leftTop = _root.Find("LeftTop");
            Transform attr = _root.Find("Attr");

            leftTop.Find("Name").GetComponent<Text>().text = itemCfg.name;
            leftTop.Find("Level").GetComponent<Text>().text = "Lv." + item.ItemLevel;
            attr.Find("Desc").GetComponent<Text>().text = item.Desc;

            if (!string.IsNullOrEmpty(item.Background))
            {
                attr.Find("Background").GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(item.Background);
            }

            // 恐龙：标签和 3D 模型
            Transform tags = leftTop.Find("Tag");
            DinosaurBaseConfigData dinoCfg = item.ItemType == (int)ItemType.Dino
                ? DinosaurDataMgr.Instance.GetDinoBaseCfgData(itemCfg.itemID) : null;
            tags.gameObject.SetActive(dinoCfg != null);
            if (dinoCfg != null)
            {
                for (int i = 0; i < tags.childCount; i++)
                {
                    Transform tagTrans = tags.GetChild(i);
                    tagTrans.gameObject.SetActive(i < dinoCfg.tag.Count);
                    if (i < dinoCfg.tag.Count)
                    {
                        new TagViewItem((DinoTag)dinoCfg.tag[i]).SetContent(tagTrans);
                    }
                }
                // An item level of 0 or below falls back to level 1 for the model.
                CreateModel(itemCfg.itemID, item.ItemLevel > 0 ? item.ItemLevel : 1);
            }

            // 价格：现价，有折扣时显示原价
            List<ResViewItem> prices = new List<ResViewItem>();
            foreach (KeyValuePair<int, int> kvp in item.RealPrice)
            {
                prices.Add(new ResViewItem(kvp.Key, kvp.Value, true));
            }
            Transform price = attr.Find("Price");
            new PriceBean(price.Find("Type1"), price.Find("Type2"), price.Find("Type3")).SetData(prices);

            // The original price needs both a positive discount and original price data.
            // SalePercent is a fraction: 0.25 shows "-25%".
            bool onSale = item.SalePercent > 0 && item.OriginalPrice != null;
            Transform original = attr.Find("Original");
            original.gameObject.SetActive(onSale);
            attr.Find("Sale").gameObject.SetActive(onSale);
            if (onSale)
            {
                List<ResViewItem> originalPrices = new List<ResViewItem>();
                foreach (KeyValuePair<int, int> kvp in item.OriginalPrice)
                {
                    originalPrices.Add(new ResViewItem(kvp.Key, kvp.Value, false));
                }
                new PriceBean(original.Find("Type1"), original.Find("Type2"), original.Find("Type3")).SetData(originalPrices);
                // The cast truncates, so 0.333 shows "-33%".
                attr.Find("Sale").GetComponent<Text>().text = "-" + (int)(item.SalePercent * 100) + "%";
            }

            int buyTimes = GetBuyTimes(item);
            // A limit of 0 or below means unlimited and hides the counter. Otherwise it reads
            // bought/limit, e.g. "2/5".
            attr.Find("Limit").GetComponent<Text>().text = item.PurchaseLimit > 0
                ? string.Format("{0}/{1}", buyTimes, item.PurchaseLimit) : string.Empty;

            Button btnBuy = attr.Find("BtnBuy").GetComponent<Button>();
            btnBuy.interactable = !IsSoldOut(item);
            // The button is reused for every item. Without clearing, each selection would add
            // another handler and one click would buy several times.
            btnBuy.onClick.RemoveAllListeners();
            btnBuy.onClick.AddListener(() => OnBuyClick(item));
        }

        private void CreateModel(int dinoId, int level)
        {
            DinosaurUpgradeData upgradeData = DinosaurDataMgr.Instance.GetDinoUpgradeData(dinoId, level);
            if (upgradeData == null)
            {
                return;
            }
            _model = DinoUtility.CreateDinosaur_Home(DinosaurDataMgr.Instance.GetDinoAvatar(upgradeData.avatar));
            Utility.ChangeChildrenLayers(_model, LayerMask.NameToLayer("UI"));
            _model.transform.SetParent(_root.Find("Attr/Point3D"));
            _model.transform.localPosition = Vector3.zero;
            _model.transform.localRotation = Quaternion.identity;
            _model.transform.localScale = Vector3.one;
        }

        private void DestroyModel()
        {
            if (_model != null)
            {
                UnityEngine.Object.Destroy(_model);
                _model = null;
            }
        }

        private static int GetBuyTimes(MarketItem item)
        {
            Info info;
            return MarketData.Instance.MarketInfos.TryGetValue(item.Id, out info) ? info.BuyTimes : 0;
        }

        /// <summary>
        /// 恐龙只能买一次（MarketData.GetDinoById 也跳过买过的），其他商品按购买上限
        /// </summary>
        private static bool IsSoldOut(MarketItem item)
        {
            int buyTimes = GetBuyTimes(item);
            if (item.ItemType == (int)ItemType.Dino)
            {
                // A dinosaur counts as sold out after a single purchase, whatever its
                // PurchaseLimit.
                return buyTimes > 0;
            }
            // A PurchaseLimit of 0 or below never sells out.
            return item.PurchaseLimit > 0 && buyTimes >= item.PurchaseLimit;
        }

        private void OnBuyClick(MarketItem item)
        {
            // Checked again here because the button's listener is bound with the item at the
            // moment it was shown.
            if (IsSoldOut(item))
            {
                return;
            }

            // SendBuy runs only when ConsumePrice returns true; otherwise the player is offered
            // the diamond price.
            if (MarketMgr.Instance.ConsumePrice(item))
            {
                SendBuy(item);
                return;
            }

            // 价格不够：折算成钻石购买
            int diamond = MarketMgr.Instance.ConvertPriceToDiamond(item);
            ItemConfigData gemCfg = StorageMgr.Instance.GetItemCfgDataByTypeIdAndItemId(ItemType.Currency, (int)Currency.Diamond);
            ItemConfigData itemCfg = StorageMgr.Instance.GetItemConfigData(item.ItemId);
            UIMgr.Instance.OpenUI(UIResource.CurrencyConfirmUI, () => BuyWithDiamond(item, diamond), null,
                itemCfg.name, LocalizationMgr.Instance.GetString("UI_Text_0074"),
                CurrencyConfirmType.CurrencyConfirmItem, gemCfg.id, diamond);
        }

        private void BuyWithDiamond(MarketItem item, int diamond)
        {
            // The confirm UI is closed first, whatever the outcome.
            UIMgr.Instance.Exit();
            // Without enough diamonds the store opens and nothing is bought or spent.
            if (!PlayerMgr.Instance.IsCurrencyEnough(Currency.Diamond, diamond))
            {
                SingletonMonoBehaviour<Core>.Instance.OpenStoreUI();
                return;
            }
            PlayerMgr.Instance.ConsumeCurrency(Currency.Diamond, diamond);
            SendBuy(item);
        }

        private void SendBuy(MarketItem item)
        {
            MarketMgr.Instance.SendBuy(item.Id, s => OnBuyCallback(item, s));
        }

        /// <summary>
        /// 买到的恐龙或蛋由服务器放进市场（newDinosaur / newEgg），其他商品直接到账
        /// </summary>
        private void OnBuyCallback(MarketItem item, string strResp)
        {
            // The local count is updated here, so the refresh below shows the new limit and
            // sold-out state.
            Info info;
            if (MarketData.Instance.MarketInfos.TryGetValue(item.Id, out info))
            {
                info.BuyTimes++;
            }
            else
            {
                info = new Info();
                info.Id = item.Id;
                info.BuyTimes = 1;
                MarketData.Instance.MarketInfos.Add(item.Id, info);
            }

            // An empty response counts as carrying no dinosaur and no egg, so the item is granted
            // directly.
            JObject data = string.IsNullOrEmpty(strResp) ? null : JsonConvert.DeserializeObject(strResp) as JObject;
            JToken newDino = data == null ? null : data["newDinosaur"];
            JToken newEgg = data == null ? null : data["newEgg"];
            // A dinosaur takes precedence if the response holds both keys.
            if (newDino != null)
            {
                DinosaurDataMgr.Instance.ParseDinoData(newDino);
            }
            else if (newEgg != null)
            {
                DinoEggMgr.Instance.ParseEggData(newEgg.ToString());
            }
            else
            {
                PlayerMgr.Instance.GainItemReward(item.ItemId, 1);
                UIMgr.Instance.OpenUI(UIResource.HarvestEffectUI, Utility.Screen_Center, item.ItemId, 1);
            }

            MsgMgr.Instance.BroadCast(MsgType.UpdatePlayerInfo);
            // If the page was left while waiting, it is not refreshed. Enter refreshes it anyway.
            if (_active)
            {
                Refresh();
            }
        }

        /// <summary>
        /// 列表中的一个商品
        /// </summary>
        private class MarketItemView : BaseViewItem
        {
            private readonly MarketState _state;
            /// <summary>
            /// Index into _state._items at the time the view was built. It stays valid only until
            /// the next Refresh.
            /// </summary>
            private readonly int _index;
            private Transform _tran;

            public MarketItemView(MarketState state, int index)
            {
                _state = state;
                _index = index;
            }

            public override void SetContent(Transform tran)
            {
                _tran = tran;
                MarketItem item = _state._items[_index];
                ItemConfigData itemCfg = StorageMgr.Instance.GetItemConfigData(item.ItemId);
                tran.Find("Icon").GetComponent<Image>().sprite = ResourceCacheMgr.Instance.LoadSprite(itemCfg.icon);
                tran.Find("Name").GetComponent<Text>().text = itemCfg.name;
                tran.Find("SoldOut").gameObject.SetActive(IsSoldOut(item));
                Button btn = tran.GetComponent<Button>();
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() => _state.Select(_index));
            }

            public void SetSelect(bool select)
            {
                // _tran is set by SetContent, so the list must have shown this view before this is
                // called.
                _tran.Find("Select").gameObject.SetActive(select);
            }
        }
    }
}
