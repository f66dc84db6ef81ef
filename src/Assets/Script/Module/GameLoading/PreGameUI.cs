/*
 * Shows the update, maintain and retry panels under this transform when GameLoader asks, and
 * handles their confirm buttons. The update button opens the stored URL, the maintain button hides
 * its panel, and the retry button hides its panel and restarts the launch through ReloadAll.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreGameUI : SingletonMonoBehaviour<PreGameUI> {

	/// <summary>
	/// Set by ShowUpdate and opened by the update button.
	/// </summary>
	string _updateUrl;

    void Awake()
    {
        var bont = transform.Find("update/confirm").GetComponent<Button>();
        bont.onClick.AddListener(_BtnUpdate);

        bont = transform.Find("maintain/confirm").GetComponent<Button>();
        bont.onClick.AddListener(_BtnMaintain);

        bont = transform.Find("retry/confirm").GetComponent<Button>();
        bont.onClick.AddListener(_BtnRetry);
    }


    public void ShowUpdate(string url)
    {
        _updateUrl = url;
        var go = transform.Find("update");
        go.gameObject.SetActive(true);
    }

    public void ShowMaintain(string content)
    {
        var go = transform.Find("maintain");
        var txt = transform.Find("maintain/content").GetComponent<Text>();
        go.gameObject.SetActive(true);
        txt.text = content;
    }

    public void ShowError()
    {
        var go = transform.Find("retry");
        go.gameObject.SetActive(true);
    }

    void _BtnUpdate()
    {
        Application.OpenURL(_updateUrl);
    }

    void _BtnMaintain()
    {
        var go = transform.Find("maintain");
        go.gameObject.SetActive(false);
    }

    void _BtnRetry()
    {
        var go = transform.Find("retry");
        go.gameObject.SetActive(false);

        // ReloadAll resets timers and runs the whole launch sequence again.
        GameLoader.Instance.ReloadAll();
    }


}
