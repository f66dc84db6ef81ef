/*
 * Fills one pokedex list cell from a dinosaur's config: head icon, up to three tag slots, a faded
 * look for entries not yet in the pedia, and a reward marker for new ones. Clicking a new entry
 * claims its collection reward; clicking any other entry opens the buy screen.
 */
using Farmland.Data;
using Script.Farmland.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Farmland.Pokedex
{
    public class PokedexViewItem : BaseViewItem
    {

        public DinosaurBaseConfigData Data;

        /// <summary>
        /// Kept from SetContent for OnClick, so SetContent must run before a click.
        /// </summary>
        private Transform m_tran;

        public PokedexViewItem(DinosaurBaseConfigData data)
        {
            this.Data = data;
        }

        public override void SetContent(Transform tran)
        {          
            m_tran = tran;
            var image_head = tran.Find("root/Head").GetComponent<Image>();
            image_head.sprite = ResourceCacheMgr.Instance.LoadSprite(this.Data.iconAdult);

            var grid = tran.Find("Tag");

            var items = new List<Transform>();
            items.Add(grid.Find("Item0"));
            items.Add(grid.Find("Item1"));
            items.Add(grid.Find("Item2"));

            // Only the first three tags are shown, and the slots Item0 to Item2 must exist under
            // Tag.
            for (int i = 0; i < this.Data.tag.Count && i < 3; i++)
            {
                items[i].gameObject.SetActive(true);
                var tagItem = new TagViewItem((DinoTag)this.Data.tag[i]);
                tagItem.SetContent(items[i]);
            }

            //不足的物体隐藏
            for (int i = this.Data.tag.Count; i < 3; i++)
            {
                items[i].gameObject.SetActive(false);
            }

            // Transparency is on when the pedia does not contain this entry.
            Utility.SetTransparentAll(tran, !PokedexMgr.Instance.PediaContains(Data.id));

            var btn = tran.GetComponent<Button>();
            // Clearing first keeps a single OnClick listener when the same transform is filled
            // again.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(OnClick);

            var reward = tran.Find("root/reward");
            reward.gameObject.SetActive(PokedexMgr.Instance.IsNewDino(Data.id));
        }

        public void OnClick()
        {
            if (PokedexMgr.Instance.IsNewDino(Data.id))
            {
                // The reward is reported to the server and also granted locally from the config's
                // collectionRewards key and amount, then shown as a harvest effect from the screen
                // centre.
                PokedexMgr.Instance.SendGainSinglePediaReward(this.Data.id);
                MsgMgr.Instance.BroadCast(MsgType.UpdateMainUI);

                //增加奖励
                var cfg = DinosaurDataMgr.Instance.GetDinoBaseCfgData(Data.id);

                PlayerMgr.Instance.GainItemReward(cfg.collectionRewards.Key, cfg.collectionRewards.Value, 0);

                UIMgr.Instance.OpenUI(UIResource.HarvestEffectUI, Utility.Screen_Center, cfg.collectionRewards.Key, cfg.collectionRewards.Value);

                //宠物蒙版动画
                var animator = m_tran.Find("root").GetComponent<Animator>();
                animator.SetTrigger("selected");
                var u = m_tran.Find("root/reward");
                // After the selected animation is triggered, the reward marker gets an AutoHide
                // with a two-second lifetime.
                u.gameObject.AddComponent<AutoHide>().m_lifeTime = 2f;
            }
            else
            {
                UIMgr.Instance.OpenUI(UIResource.PokedexBuyUI, Data);
            }

        }
    }
}
