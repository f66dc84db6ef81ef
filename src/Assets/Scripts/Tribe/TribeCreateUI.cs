/*
 * Drives the tribe creation form. InitUI builds a fresh TribeInfo and resets the widgets, and the
 * input handlers trim the name, description and level text as the player types. The buttons change
 * the access type, required level and badge on that same TribeInfo. The name is checked for
 * duplicates through TribeMgr, and the answer comes back through CheckRepeat, which stores it for
 * OnBtnCreate. OnBtnCreate checks the name, the item cost and the duplicate flag in that order,
 * then sends the tribe and deducts the cost.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using Farmland.Data;

/// <summary>
/// 部落创建界面
/// </summary>
public class TribeCreateUI : MonoBehaviour
{
    public InputField m_tribeNameEdit;
    public InputField m_tribeDes;
    public Image m_imgBadge;
    public InputField m_requiredLevel;
    public Image m_imgCost;
    public Text m_textCost;
    public Animator m_typeAnim;
    public Text m_textBadgeBtn;
    public BadgeListUI m_badgeUI;

    /// <summary>
    /// Created by InitUI, and every handler writes into its tribe member, so InitUI has to run
    /// before any handler or they hit a null reference.
    /// </summary>
    private TribeInfo m_tribe;//部落数据

    /// <summary>
    /// Holds the last value passed to CheckRepeat; while it is true, OnBtnCreate shows a message
    /// instead of creating the tribe.
    /// </summary>
    private bool m_isRepeat;//是否重名

    /// <summary>
    /// 刷新界面信息
    /// </summary>
    public void InitUI()
    {
        // Starting from a new TribeInfo drops whatever an earlier session of the form had set.
        m_tribe = new TribeInfo();
        // The preview sprite and badgeId are both set to badge 1, so the image matches the data
        // that would be sent.
        m_imgBadge.sprite = ResourceCacheMgr.Instance.LoadSprite(TribeMgr.Instance.GetBadgePath(1));
        m_tribeNameEdit.text = string.Empty;
        m_tribeDes.text = string.Empty;
        m_requiredLevel.text = "0";
        m_tribe.tribe.badgeId = 1;
        m_tribe.tribe.accessType = (int)AccessType.Open;
        // The creation cost is a config pair. Key is the item id whose icon is shown here, and
        // Value is the amount that is displayed, checked in OnBtnCreate and then consumed.
        var iconName = Singleton<DataMgr>.Instance.GenericSelect<ItemConfigData>(DBQueryAction.select_item, ConfigDataMgr.Instance.tribeCreateCosts.Key).icon;
        m_imgCost.sprite = ResourceCacheMgr.Instance.LoadSprite(iconName);
        m_textCost.text = ConfigDataMgr.Instance.tribeCreateCosts.Value.ToString();

    }

    /// <summary>
    /// 检查部落名输入
    /// </summary>
    public void OnTribeNameChanged()
    {
        string input = m_tribeNameEdit.text;
        if (input.Length > 0)
        {
            // Only the last character, the one just typed, is tested, and it is removed if it is
            // not an ASCII letter or digit; for example, typing 'ab!' leaves 'ab'.
            string strnew = input.Substring(input.Length - 1);
            if (!Regex.IsMatch(strnew, @"^[a-zA-Z0-9]"))
            {
                m_tribeNameEdit.text = m_tribeNameEdit.text.Substring(0, input.Length - 1);
            }
        }
        // After the character filter, the name is cut to the configured maximum, so an over-long
        // paste is truncated rather than rejected.
        if (m_tribeNameEdit.text.Length > ConfigDataMgr.Instance.tribeMaxNameCharSize)
        {
            m_tribeNameEdit.text = m_tribeNameEdit.text.Substring(0, ConfigDataMgr.Instance.tribeMaxNameCharSize);
        }
    }

    /// <summary>
    /// 检查重名
    /// </summary>
    public void OnTribeNameEnd()
    {
        // An empty name is not sent for the duplicate check; OnBtnCreate handles the empty case
        // with its own message.
        if (m_tribeNameEdit.text.Length == 0)
        {
            return;
        }
        TribeMgr.Instance.SendCheckNameRepeat(m_tribeNameEdit.text);
    }

    /// <summary>
    /// 检查重名回调
    /// </summary>
    /// <param name="isRepeat">true重复</param>
    public void CheckRepeat(bool isRepeat)
    {
        this.m_isRepeat = isRepeat;
        if (isRepeat)
        {
            // A duplicate name is marked by turning the field's text red, and white restores the
            // normal look.
            m_tribeNameEdit.GetComponentInChildren<Text>().color = Color.red;
        }
        else
        {
            m_tribeNameEdit.GetComponentInChildren<Text>().color = Color.white;
        }
    }

    /// <summary>
    /// 检查部落描述
    /// </summary>
    public void OnTribeDesChanged()
    {
        // The description is cut to the configured maximum length on every change.
        if (m_tribeDes.text.Length > ConfigDataMgr.Instance.tribeMaxDescCharSize)
        {
            m_tribeDes.text = m_tribeDes.text.Substring(0, ConfigDataMgr.Instance.tribeMaxDescCharSize);
        }
    }

    /// <summary>
    /// 设为封闭
    /// </summary>
    public void OnBtnClose()
    {
        // It acts only when the state actually changes, so the close trigger is not fired again
        // for a tribe that is already closed.
        if (m_tribe.tribe.accessType == (int)AccessType.Open)
        {
            m_typeAnim.SetTrigger(TypeAnim.close.ToString());
            m_tribe.tribe.accessType = (int)AccessType.Deny;
        }
    }

    /// <summary>
    /// 设为开放
    /// </summary>
    public void OnBtnOpen()
    {
        if (m_tribe.tribe.accessType == (int)AccessType.Deny)
        {
            m_typeAnim.SetTrigger(TypeAnim.open.ToString());
            m_tribe.tribe.accessType = (int)AccessType.Open;
        }
    }

    /// <summary>
    /// 等级要求加
    /// </summary>
    public void OnBtnRequiredLevelUp()
    {
        // Incrementing and then rolling back past 99 keeps the level in 0..99; at 99, a press
        // gives 100, which is undone, and the field is refreshed either way.
        m_tribe.tribe.requireLevel++;
        if (m_tribe.tribe.requireLevel > 99)
        {
            m_tribe.tribe.requireLevel--;
        }
        m_requiredLevel.text = m_tribe.tribe.requireLevel.ToString();
    }

    /// <summary>
    /// 等级要求减
    /// </summary>
    public void OnBtnRequiredLevelDown()
    {
        // This mirrors the up button: at 0, a press gives -1, which is undone, so the level never
        // drops below 0.
        m_tribe.tribe.requireLevel--;
        if (m_tribe.tribe.requireLevel < 0)
        {
            m_tribe.tribe.requireLevel++;
        }
        m_requiredLevel.text = m_tribe.tribe.requireLevel.ToString();
    }

    /// <summary>
    /// 检查等级限制输入
    /// </summary>
    public void OnLevelInPutChanged()
    {
        string input = m_requiredLevel.text;
        if (input.Length > 0)
        {
            // Only the last character is checked, and it is dropped if it is not a digit; for
            // example, '5a' becomes '5'.
            string strnew = input.Substring(input.Length - 1);
            if (!Regex.IsMatch(strnew, @"^[0-9]"))
            {
                m_requiredLevel.text = m_requiredLevel.text.Substring(0, input.Length - 1);
            }
        }
        // An emptied field is reset to '0' so that int.Parse below always receives digits.
        if (m_requiredLevel.text.Length == 0)
        {
            m_requiredLevel.text = 0.ToString();
        }
        int temp;
        if (m_requiredLevel.text.Length == 2 && !int.TryParse(m_requiredLevel.text, out temp))
        {
            m_requiredLevel.text = 0.ToString();
        }

        // Values above 99 are clamped in both the data and the text; for example, typing '150'
        // stores 99 and shows '99'.
        m_tribe.tribe.requireLevel = int.Parse(m_requiredLevel.text);
        if (m_tribe.tribe.requireLevel > 99)
        {
            m_tribe.tribe.requireLevel = 99;
            m_requiredLevel.text = 99.ToString();
        }
    }

    /// <summary>
    /// 创建按钮事件
    /// </summary>
    public void OnBtnCreate()
    {
        // The checks run in a fixed order, and each failing check stops creation: an empty name
        // shows a message, too few cost items opens the store, and a known duplicate name shows
        // another message.
        if (m_tribeNameEdit.text.Length == 0)
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, LocalizationMgr.Instance.GetString("UI_Text_0024"), LocalizationMgr.Instance.GetString("UI_Text_0103"), false);
            return;
        }
        if (PlayerMgr.Instance.GetItemCount(ConfigDataMgr.Instance.tribeCreateCosts.Key) < ConfigDataMgr.Instance.tribeCreateCosts.Value)
        {
            Core.Instance.OpenStoreUI();
            return;
        }
        if (m_isRepeat)
        {
            Singleton<UIMgr>.Instance.OpenUI(UIResource.MessageBoxUI, null, null, LocalizationMgr.Instance.GetString("UI_Text_0024"), LocalizationMgr.Instance.GetString("UI_Text_0102"), false);
            return;
        }
        // The creator id is the player Uid parsed as an int, so Uid has to hold a numeric string
        // or int.Parse throws.
        m_tribe.tribe.createrId = int.Parse(PlayerMgr.Instance.Uid);
        m_tribe.tribe.tribeDescription = m_tribeDes.text;
        m_tribe.tribe.tribeName = m_tribeNameEdit.text;

        // The create request is sent first, and then the cost is deducted locally, using the
        // currency mapped from the cost item's config itemID and the configured amount.
        TribeMgr.Instance.SendTribeCreate(m_tribe.tribe);
        PlayerMgr.Instance.ConsumeCurrency((Currency)StorageMgr.Instance.GetItemConfigData(ConfigDataMgr.Instance.tribeCreateCosts.Key).itemID, ConfigDataMgr.Instance.tribeCreateCosts.Value);
    }

    public void Hide()
    {

        // If the badge picker is still open (the label reads 'Confirm'), it is closed through
        // OnBtnBrowse, which also unsubscribes ChangeBadge.
        if (m_textBadgeBtn.text == "Confirm")
        {
            OnBtnBrowse();
        }
    }

    /// <summary>
    /// 打开关闭图标加载Ui
    /// </summary>
    public void OnBtnBrowse()
    {
        // The button label is the toggle state. 'Browse' opens the picker and subscribes
        // ChangeBadge to the static BadgeListUI.ChangeIcon event; any other label closes the
        // picker and unsubscribes. A badgeId of 0 is replaced by 1 before the picker is
        // initialised with the current selection.
        if (m_textBadgeBtn.text == "Browse")
        {
            m_badgeUI.gameObject.SetActive(true);
            if (m_tribe.tribe.badgeId == 0)
            {
                m_tribe.tribe.badgeId = 1;
            }
            m_badgeUI.InitUI(m_tribe.tribe.badgeId);
            m_textBadgeBtn.text = "Confirm";

            BadgeListUI.ChangeIcon += ChangeBadge;
        }
        else
        {
            m_badgeUI.gameObject.SetActive(false);
            m_textBadgeBtn.text = "Browse";

            BadgeListUI.ChangeIcon -= ChangeBadge;
        }
    }

    /// <summary>
    /// 改变图标
    /// </summary>
    /// <param name="id">目标图标id</param>
    private void ChangeBadge(int id)
    {
        // Runs through BadgeListUI.ChangeIcon while the picker is open, updating both the stored
        // badge id and the preview sprite.
        m_tribe.tribe.badgeId = id;
        m_imgBadge.sprite = ResourceCacheMgr.Instance.LoadSprite(TribeMgr.Instance.GetBadgePath(id));
    }
}
