/*
 * Exit confirmation panel: pressing Escape shows the "root" child, the confirm button quits the
 * application and the close button hides the panel. Instance returns whichever copy ran Awake
 * last.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameExitUI : MonoBehaviour {


    static GameExitUI m_instance;
    public static GameExitUI Instance
    {
        get
        {
            return m_instance;
        }
    }
    void Awake()
    {
        m_instance = this;
        //确定退出游戏按钮注册监听事件
        Button exitButton = transform.Find("root/panel/confirm").GetComponent<Button>();
        exitButton.onClick.AddListener(() => { OnConfirmExit(); });

        //关闭面板按钮注册监听事件
        Button closeButton = transform.Find("root/close").GetComponent<Button>();
        closeButton.onClick.AddListener(() => { OnCancel(); });


    }
    void Update()
    {
		// Escape only ever shows the panel, so pressing it again leaves the panel open.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Enter();
		}
    }

    public void Enter()
    {
		_ShowPanel(true);
    }
    void _ShowPanel(bool show)
    {
		transform.Find("root").gameObject.SetActive(show);
    }
    void OnConfirmExit()
    {
        Application.Quit();
    }
    void OnCancel()
    {
		_ShowPanel(false);
    }
}
