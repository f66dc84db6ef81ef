/*
 * Sets an icon sprite from one of three sources, each set by its own constructor: a DinoTag loaded
 * from Icons/AnimalTag/ plus its name, an AnimalRarity loaded from UI/Texture/ plus its name, or a
 * direct sprite path.
 */
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;
namespace Farmland
{
    public class TagViewItem : BaseViewItem
    {
        public DinoTag tag = DinoTag.None;
        public AnimalRarity rarity = AnimalRarity.None;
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
            // If the target has an Image of its own, that Image is used and the add marker is left
            // alone. Otherwise the child Icon is used, and the child add is shown only when hasAdd
            // is set.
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

            // Sources are checked in the order tag, rarity, path. The local Image named icon hides
            // the string field, which is why the path is read as this.icon. With no source set,
            // the sprite is left unchanged.
            if (tag != DinoTag.None)
            {
                icon.sprite = ResourceCacheMgr.Instance.LoadSprite("Icons/AnimalTag/" + tag.ToString());
            }
            else if (rarity != AnimalRarity.None)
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
