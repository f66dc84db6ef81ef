/*
 * Sets up the settings panel in Awake: it finds the close button, the copy button and the uid
 * field by child path, wires the buttons, and shows the player's uid. Copy puts the uid on the
 * system clipboard through GUIUtility.systemCopyBuffer.
 */
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class SettingPanelUI : BaseUI
{
    private void Awake()
    {
        // Child paths are fixed; a missing child makes Find return null and GetComponent throw.
        Button buttonClose = transform.Find("close").GetComponent<Button>();
        buttonClose.onClick.AddListener(_BtnClose);

        Button buttonCopy = transform.Find("panel/uid/copy").GetComponent<Button>();
        buttonCopy.onClick.AddListener(_BtnCopyUidToClipBoard);

        InputField content = transform.Find("panel/uid/content").GetComponent<InputField>();
        content.text = PlayerMgr.Instance.Uid;
    }

    void _BtnClose()
    {
        Singleton<UIMgr>.Instance.Exit();
    }

    void _BtnCopyUidToClipBoard()
    {
        GUIUtility.systemCopyBuffer = PlayerMgr.Instance.Uid;
    }
}
