/*
 * Runs the farm market window, which switches between summon, buy and exchange pages, and also
 * lays out the prices on its items. MarketUI builds a state machine with one MarketState per
 * MarketType, keyed by the enum name. All three states share one ListView built from the scroll
 * content's Item template. Tab clicks fire an animator trigger of the same name and switch state.
 * Arrow clicks and window pause and resume go to the current state as string events. PriceBean
 * picks a one-, two- or three-slot layout for a price list, and ResViewItem fills each slot with
 * an item icon and amount.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ExtensionMethods;
using Script.Farmland.Data;

namespace Farmland
{
    public class MarketUI : BaseUI
    {
        public enum MarketType
        {
            Summon,     //召唤
            Buy,        //购买
            Exchange,   //兑换
        }

        /// <summary>
        /// State names are the MarketType names, so the click handlers can compare _fsm.Cur with
        /// MarketType.X.ToString().
        /// </summary>
        private FSM _fsm;
        private Animator _btnAnim;
        private VerticalLayoutGroup _leftTopVg;


        private void Awake()
        {
            Transform content = transform.Find("ScrollView/Viewport/Content");
            Transform itemTrans = content.transform.Find("Item");
            // Built once and handed to every state below, so the three pages fill the same set of
            // rows.
            ListView mListView = new ListView(content, itemTrans);

            Transform leftTopTran = transform.Find("LeftTop");
            _leftTopVg = leftTopTran.GetComponent<VerticalLayoutGroup>();

            _fsm = new FSM();
            _fsm.AddState(MarketType.Summon.ToString(), new MarketState(transform, MarketType.Summon, mListView));
            _fsm.AddState(MarketType.Buy.ToString(), new MarketState(transform, MarketType.Buy, mListView));
            _fsm.AddState(MarketType.Exchange.ToString(), new MarketState(transform, MarketType.Exchange, mListView));

            Transform switchTypeTran = transform.Find("Type");
            _btnAnim = switchTypeTran.GetComponent<Animator>();

            transform.FindInChilds("BtnSummon*Normal").GetComponent<Button>().onClick.AddListener(OnSummonClick);
            transform.FindInChilds("BtnBuy*Normal").GetComponent<Button>().onClick.AddListener(OnBuyClick);
            transform.FindInChilds("BtnExchange*Normal").GetComponent<Button>().onClick.AddListener(OnExchangeClick);

            Transform left = transform.Find("BtnLeft");
            Transform right = transform.Find("BtnRight");
            left.Find("Normal").GetComponent<Button>().onClick.AddListener(OnLeftClick);
            right.Find("Normal").GetComponent<Button>().onClick.AddListener(OnRightClick);

            transform.Find("btnClose").GetComponent<Button>().onClick.AddListener(OnCloseClick);

            // Only the Nobody panel starts visible. Attr, both arrows, the tab switcher and the
            // left-top group start hidden, and this class never shows them again itself.
            transform.Find("Nobody").gameObject.SetActive(true);
            transform.Find("Attr").gameObject.SetActive(false);
            left.gameObject.SetActive(false);
            right.gameObject.SetActive(false);
            switchTypeTran.gameObject.SetActive(false);
            leftTopTran.gameObject.SetActive(false);
        }

        public override void OnEnter(params object[] objs)
        {
            base.OnEnter(objs);

            // 打开市场界面的时候，先拿些服务器数据。
            MarketMgr.Instance.SendQuery(() => {
                // A two-argument open carries a state name and an event. The name can be a
                // MarketType or its name string, since only ToString is used. The event is posted
                // once that state is current. Any other argument count, including none, opens on
                // Buy.
                if (objs.Length == 2)
                {
                    _btnAnim.SetTrigger(objs[0].ToString());
                    _fsm.SetState(objs[0].ToString());
                    _fsm.PostEvent(objs[1]);
                }
                else
                {
                    _fsm.SetState(MarketType.Buy.ToString());
                }
            }, true);
        }

        public override void OnExit()
        {
            base.OnExit();

            _fsm.Clear();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Resume and pause are not handled here; they reach the current state as the "show"
            // and "hide" events.
            _fsm.PostEvent("show");
        }

        public override void OnPause()
        {
            base.OnPause();

            _fsm.PostEvent("hide");
        }

        private void LateUpdate()
        {
            // Recomputes the left-top vertical layout every frame after the Update calls, so size
            // changes made earlier in the frame are laid out before rendering.
            _leftTopVg.SetLayoutVertical();
        }

        private void OnSummonClick()
        {
            // Clicking the tab that is already current returns early, so the animator trigger is
            // not fired again and SetState is not called for the same state.
            if (_fsm.Cur.Equals(MarketType.Summon.ToString()))
            {
                return;
            }
            _btnAnim.SetTrigger(MarketType.Summon.ToString());
            _fsm.SetState(MarketType.Summon.ToString());
        }

        private void OnBuyClick()
        {
            if (_fsm.Cur.Equals(MarketType.Buy.ToString()))
            {
                return;
            }
            _btnAnim.SetTrigger(MarketType.Buy.ToString());
            _fsm.SetState(MarketType.Buy.ToString());
        }

        private void OnExchangeClick()
        {
            if (_fsm.Cur.Equals(MarketType.Exchange.ToString()))
            {
                return;
            }

            _btnAnim.SetTrigger(MarketType.Exchange.ToString());
            _fsm.SetState(MarketType.Exchange.ToString());
        }

        private void OnRightClick()
        {
            // The arrow buttons only forward "right" and "left" to the active state, which decides
            // what paging means.
            _fsm.PostEvent("right");
        }

        private void OnLeftClick()
        {
            _fsm.PostEvent("left");
        }

        private void OnCloseClick()
        {
            UIMgr.Instance.Exit();
        }
    }

    /// <summary>
    /// Holds three alternative price containers, for one, two and three prices, and shows one of
    /// them at a time.
    /// </summary>
    public class PriceBean
    {
        private readonly Transform _type1;
        private readonly Transform _type2;
        private readonly Transform _type3;

        public PriceBean(Transform type1, Transform type2, Transform type3)
        {
            _type1 = type1;
            _type2 = type2;
            _type3 = type3;
        }

        public void SetData(List<ResViewItem> data)
        {
            if (data == null || data.Count == 0)
            {
                _type1.gameObject.SetActive(false);
                _type2.gameObject.SetActive(false);
                _type3.gameObject.SetActive(false);
                return;
            }

            // Each count shows only its own container and fills its Item0..ItemN children in list
            // order. For example, two prices activate _type2 and fill its Item0 and Item1. Four or
            // more prices match no branch and leave the containers as they were.
            if (data.Count == 1)
            {
                _type1.gameObject.SetActive(true);
                _type2.gameObject.SetActive(false);
                _type3.gameObject.SetActive(false);

                data[0].SetContent(_type1.Find("Item0"));
            }
            else if (data.Count == 2)
            {
                _type1.gameObject.SetActive(false);
                _type2.gameObject.SetActive(true);
                _type3.gameObject.SetActive(false);

                data[0].SetContent(_type2.Find("Item0"));
                data[1].SetContent(_type2.Find("Item1"));
            }
            else if (data.Count == 3)
            {
                _type1.gameObject.SetActive(false);
                _type2.gameObject.SetActive(false);
                _type3.gameObject.SetActive(true);

                data[0].SetContent(_type3.Find("Item0"));
                data[1].SetContent(_type3.Find("Item1"));
                data[2].SetContent(_type3.Find("Item2"));
            }
        }
    }

    /// <summary>
    /// A price slot showing the icon of item _priceId with _originalPrice as the amount. When
    /// _checkEnough is set, the amount turns red if the player holds fewer of that item.
    /// </summary>
    public class ResViewItem : BaseViewItem
    {
        private readonly int _priceId;
        private readonly int _originalPrice;
        private readonly bool _checkEnough;
        /// <summary>
        /// Shared by every instance and keyed by the Text component, this remembers each label's
        /// color from the first time it was filled, before any red was applied.
        /// </summary>
        private static readonly Dictionary<Text, Color> _defaultColors = new Dictionary<Text, Color>();

        public ResViewItem(int priceId, int originalPrice, bool checkEnough)
        {
            _priceId = priceId;
            _originalPrice = originalPrice;
            _checkEnough = checkEnough;
        }

        public override void SetContent(Transform tran)
        {
            base.SetContent(tran);
            Image icon = tran.Find("Icon").GetComponent<Image>();
            Text value = tran.Find("Value").GetComponent<Text>();
            
            ItemConfigData itemData = StorageMgr.Instance.GetItemConfigData(_priceId);
            icon.sprite = ResourceCacheMgr.Instance.LoadSprite(itemData.icon);
            value.text = _originalPrice.ToString();
            Color defaultColor;
            // Restoring the cached color first matters when a label is filled again. For example,
            // a label turned red for a price of 10 while the player holds 5 returns to its first
            // color when later filled with an affordable price.
            if (!_defaultColors.TryGetValue(value, out defaultColor))
            {
                defaultColor = value.color;
                _defaultColors[value] = defaultColor;
            }
            value.color = defaultColor;
            if (_checkEnough)
            {
                int count = Farmland.Data.PlayerMgr.Instance.GetItemCount(_priceId);
                if (count < _originalPrice)
                {
                    value.color = Color.red;
                }
            }
        }
    }
}
