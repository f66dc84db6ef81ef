/*
 * Fills one tribe chat row from ChatData according to its type, then grows the parent content by
 * the row's height and may scroll it down. Help requests show the item, progress and donor state,
 * dialogue rows resize to the text length, and time rows show a preformatted label. System
 * messages set nothing. The parent must carry a ContentDynamicRegulationLength component.
 */
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;


public class TribeChatItem : MonoBehaviour {

    public Text userName;
    public Text relateValue;
    public Text requestType;
    public Text haveNum;
    public Text receiveNum; //帮助数数量
    public Text sentence; //内容语句
    public Text time;
    public Image icon;
    public Slider receiveBar;
    public Button help;
    ChatItemType type;
    bool isHistory;

    /// <summary>
    /// Characters assumed per text line when sizing dialogue rows.
    /// </summary>
    int charLength_row = 41;


    public virtual void Init(ChatData data,bool enforce = false,bool isInChat=true)
    {
        type = data.m_chatType;
        // enforce is passed on as ResetPositionDown's flag, so history rows scroll down even when
        // the view is not at the bottom.
        isHistory = enforce;
        switch (type)
        {
            case ChatItemType.AskFor:
                {
                    InitHelpData(data);
                    break;
                }
            case ChatItemType.SystemMessage:
                {
                   
                    break;
                }
            case ChatItemType.Dialogue:
                {
                    InitData(data);
                    break;
                }
            case ChatItemType.Time:
                {
                    InitTimeData(data);
                    break;
                }
        }
       

    }
    void InitHelpData(ChatData data)
    {
        // The item config is looked up by the requested item id as a string.
        ItemConfigData itemData = Singleton<DataMgr>.Instance.GenericSelect<ItemConfigData>(DBQueryAction.select_item, new object[] { data.m_request.request.itemId.ToString() });
        receiveNum.text = data.m_request.request.supporters.Count + "/" + data.m_request.request.itemCount;
        // Fraction of the request met; 2 supporters of 5 items gives 0.4.
        receiveBar.value = (float)data.m_request.request.supporters.Count / data.m_request.request.itemCount;
        // The fill area is hidden at zero supporters so an empty bar shows no fill.
        if (data.m_request.request.supporters.Count == 0)
        {
            receiveBar.transform.Find("Fill Area").gameObject.SetActive(false);
        }
        else
        {
            receiveBar.transform.Find("Fill Area").gameObject.SetActive(true);
        }
        icon.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(itemData.icon);
        // Name, relation, request text and held count are set only for other members' requests; a
        // player who already supported one gets a disabled, grayed help button.
        if (data.m_request.request.memberId != PlayerMgr.Instance.playerInfo.m_id)
        {
            userName.text = data.m_request.request.memberName;
            relateValue.text = data.m_request.request.relateValue.ToString();
            requestType.text = "Requesting " + itemData.name;
            haveNum.text = "You have : " + Singleton<StorageMgr>.Instance.GetItemCount(itemData.id);
            if (data.m_request.request.supporters.Contains(PlayerMgr.Instance.playerInfo.m_id))
            {
                help.interactable = false;
                Utility.SetGray(help.GetComponent<Image>(), true);
            }
        }

        // The row's height must be final before it is added to the parent's length.
        transform.parent.gameObject.GetComponent<ContentDynamicRegulationLength>().AddLength(gameObject.GetComponent<RectTransform>().rect.height);
        transform.parent.gameObject.GetComponent<ContentDynamicRegulationLength>().ResetPositionDown(isHistory);

        
    }

    void InitData(ChatData data)
    {

        userName.text = data.m_memberName;
        sentence.text = data.m_sentence;

        // Ceiling division into text rows, each row beyond the first adding 50 to the height; 90
        // characters give 3 rows and 100 extra.
        int addition = (data.m_sentence.Length + charLength_row - 1) / charLength_row;
        RectTransform rect = gameObject.GetComponent<RectTransform>();
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rect.rect.height + (addition - 1) * 50);
        time.text = Utility.GetTimeBySeconds(data.m_time, true);

        try
        {
            transform.parent.gameObject.GetComponent<ContentDynamicRegulationLength>().AddLength(gameObject.GetComponent<RectTransform>().rect.height);
            transform.parent.gameObject.GetComponent<ContentDynamicRegulationLength>().ResetPositionDown(isHistory);
        }
        catch
        {
            // A failure here logs the parent's name instead of throwing.
            Utility.LogError(transform.parent.name);
        }
    }

    void InitTimeData(ChatData data)
    {

        // For time rows the sentence already holds the display text.
        time.text = data.m_sentence;
        try
        {
            transform.parent.gameObject.GetComponent<ContentDynamicRegulationLength>().AddLength(gameObject.GetComponent<RectTransform>().rect.height);
            transform.parent.gameObject.GetComponent<ContentDynamicRegulationLength>().ResetPositionDown(isHistory);
        }
        catch
        {
            Utility.LogError(transform.parent.name);
        }
    }
}
