/*
 * Chat list entry for system messages. Init shows the message text and binds the OK button, which
 * removes the entry. Before destroying itself, the entry shrinks its parent's content length by
 * its own height when the parent has that component.
 */
using UnityEngine;
using UnityEngine.UI;

public class TribeSystemMessageUI : TribeChatItem
{
    public override void Init(ChatData chat, bool enforce, bool isInChat = true)
    {
        Text message = transform.Find("bg/message").GetComponent<Text>();
        message.text = chat.m_sentence;


        Button btnClick = transform.Find("bg/btnOk").GetComponent<Button>();
        btnClick.onClick.RemoveAllListeners();
        btnClick.onClick.AddListener(OnBtnOkClick);
    }


    void OnBtnOkClick()
    {
        ContentDynamicRegulationLength Cdl = transform.parent.GetComponent<ContentDynamicRegulationLength>();
        if (Cdl != null)
        {
            Cdl.AddLength(-gameObject.GetComponent<RectTransform>().rect.height);
        }
        Destroy(gameObject);
    }
}
