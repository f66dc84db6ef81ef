/*
 * Drives one star slot in a UI hierarchy. The constructor caches the required "Active" child and
 * the optional "Icon" image and "Icon/Value" text. SetData then switches the star marker and
 * either shows an item's sprite and count or hides the icon once the reward is taken.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarViewItem
{
    public Transform tran;
    public GameObject star;
    public Image icon;
    public Text numTxt;

    public int type;
    public int num;
    /// <summary>
    /// "Active" must exist or this throws. "Icon" and "Icon/Value" may be missing, and the matching
    /// field then stays null.
    /// </summary>
    public StarViewItem(Transform _tran)
    {
        tran = _tran;
        star = tran.Find("Active").gameObject;

        var imgTran = tran.Find("Icon");
        if (imgTran != null)
        {
            icon = imgTran.GetComponent<Image>();
        }
        var numTran = tran.Find("Icon/Value");
        if (numTran != null)
        {
            numTxt = numTran.GetComponent<Text>();
        }
    }

    /// <summary>
    /// type is an item config id used to look up the sprite. With hasGot set, the star state and
    /// the stored values still update but the icon is hidden and its text left untouched.
    /// </summary>
    public void SetData(int type, int num, bool active = false, bool hasGot = false)
    {
        this.type = type;
        this.num = num;

        star.SetActive(active);

        if (hasGot)
        {
            if (icon != null)
                icon.gameObject.SetActive(false);
            return;
        }

        if (icon != null)
        {
            icon.gameObject.SetActive(true);
            var item = Singleton<StorageMgr>.Instance.GetItemConfigData(type);
            icon.sprite = ResourceCacheMgr.Instance.LoadSprite(item.icon);
            numTxt.text = num.ToString();
        }
        if (numTxt != null)
        {
            numTxt.text = num.ToString();
        }
    }
    public void Hide()
    {
        if (icon != null)
        {
            icon.gameObject.SetActive(false);
        }
    }
}
