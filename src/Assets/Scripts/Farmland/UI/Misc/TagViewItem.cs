using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;
namespace Farmland
{
    public class TagViewItem : BaseViewItem
    {
        public DinoTag tag = DinoTag.Invalid;
        public AnimalRarity rarity = AnimalRarity.Invalid;
        public string icon = string.Empty;
        private bool hasAdd = false;

        public TagViewItem(DinoTag tag)
        {
            this.tag = tag;
        }

        public TagViewItem(AnimalRarity rarity)
        {
            this.rarity = rarity;
        }

        public TagViewItem(string icon, bool hasAdd = false)
        {
            this.icon = icon;
            this.hasAdd = hasAdd;
        }

        public override void SetContent(Transform tran)
        {
            Image icon = tran.GetComponent<Image>();
            if(icon == null)
            {
                icon = tran.Find("Icon").GetComponent<Image>();
                GameObject go = tran.Find("add").gameObject;
                if (hasAdd) 
                {
                    go.SetActive(true);
                } else {
                    go.SetActive(false);
                }
            }

            if (tag != DinoTag.Invalid)
            {
                icon.sprite = ResourceCacheMgr.Instance.LoadSprite("Icons/AnimalTag/" + tag.ToString());
            }
            else if (rarity != AnimalRarity.Invalid)
            {
                icon.sprite = ResourceCacheMgr.Instance.LoadSprite("UI/Texture/" + rarity.ToString());
            }
            else if (!this.icon.Equals(string.Empty)) 
            {
                icon.sprite = ResourceCacheMgr.Instance.LoadSprite(this.icon);
            }
        }
    }
}
