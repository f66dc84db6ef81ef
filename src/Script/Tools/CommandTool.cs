/*
 * Runs an in-game command console: Tab opens it, Escape closes it, and typed text is
 * prefix-matched against the known command names to list up to 20 suggestions with descriptions.
 * Up and Down arrows cycle the input through those suggestions, and a flag stops that scripted
 * text change from rebuilding the list. Enter or the submit button sends the text to ParseCommand.
 * ParseCommand passes #gm lines to the server and otherwise toggles scene objects or drives the
 * RTM manager, then logs the line to the history board. Start creates the lists, so it must run
 * before any input is handled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CommandTool:MonoBehaviour
{
    static CommandTool m_instance;

    public InputField m_input;
    public Text m_historyBoard;
    public RectTransform m_tipBg;
    public Text m_tipBoard;
    public Text m_descBoard;

    /// <summary>
    /// Submitted lines in order of entry; AddToHistory shows them newest first.
    /// </summary>
    List<string> m_historyList;
    Transform m_root;
    /// <summary>
    /// Set by LoseFocus and cleared at the end of every LateUpdate, so Enter parses the input only
    /// if LoseFocus ran earlier in the same frame.
    /// </summary>
    bool m_loseFocusFlag;

    /// <summary>
    /// Position in m_cacheList for arrow-key cycling; -1 means no suggestion is picked yet, and
    /// each text edit resets it to -1.
    /// </summary>
    int m_indicatorIdx = -1;
    /// <summary>
    /// True only while SelectUp or SelectDown writes m_input.text, so OnValueChanged skips
    /// rebuilding the suggestions for that change.
    /// </summary>
    bool m_isSelectingCommand = false;
    List<string> m_commandList;
    /// <summary>
    /// Suggestions currently shown in the tip board, which the arrow keys cycle through.
    /// </summary>
    List<string> m_cacheList;
    /// <summary>
    /// Keys are the names offered as suggestions, and values are the description lines shown beside
    /// them; #p and #s are parsed but not suggested.
    /// </summary>
    Dictionary<string, string> m_commandDict = new Dictionary<string,string>()
    {
        {"#fps","切换显示fps"},
        {"#cloud","关闭cloud投影"},
        {"#gm","服务端gm指令"},
        {"#suc","ShowUserCenter"},
        {"#rtm","rtm测试指令"}
    };

    public static CommandTool Instance{ get { return m_instance; } }
    void Awake()
    {
        // The last instance to wake becomes the one returned by Instance.
        m_instance = this;
    }

	void Start() 
	{
        m_historyList = new List<string>();

        m_root = transform.Find("root");
        
        m_input.onValueChanged.AddListener((arg0) => 
        {
            OnValueChanged(arg0);
        });
        var btn1 = m_root.Find("history/submit").GetComponent<Button>();
        btn1.onClick.AddListener(()=>
        {
            OnSubmit();
        });

        var btn2 = m_root.Find("history/quit").GetComponent<Button>();
        btn2.onClick.AddListener(()=> 
        {
            OnQuit();
        });


        m_commandList = new List<string>();
        m_cacheList = new List<string>();
        // Copies the command names into a list so that FindAll can filter them by prefix.
        foreach (var vKey in m_commandDict.Keys)
        {
            m_commandList.Add(vKey);
        }
	}

    void LateUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            Show(true);
        }
        else if(Input.GetKeyDown(KeyCode.KeypadEnter) ||
                Input.GetKeyDown(KeyCode.Return))
        {
            if(m_loseFocusFlag)
            {
                ParseCommand(m_input.text);
            }

        }
        else if(Input.GetKeyUp(KeyCode.Escape))
        {
            Show(false);
        }
        else if(Input.GetKeyUp(KeyCode.UpArrow))
        {
            SelectUp();
        }
        else if(Input.GetKeyUp(KeyCode.DownArrow))
        {
            SelectDown();
        }

        // Both flags last only one frame, whatever key was handled.
        m_loseFocusFlag = false;
        m_isSelectingCommand = false;
    }

    public void Show(bool b)
    {
        if(m_root == null)
        {
            return;
        }
        m_root.gameObject.SetActive(b);
        if(b)
        {
            // Moving to the last sibling draws the console above the other children of its parent.
            transform.SetAsLastSibling();

            // Suggestions from an earlier session start hidden until the text changes again.
            m_tipBg.gameObject.SetActive(false);

            if(!m_input.isFocused)
            {
                m_input.ActivateInputField();
            }
        }
    }

    public void LoseFocus(string str)
    {
        m_loseFocusFlag = true;
        Utility.Log("lose focus");
    }

    public void ParseCommand(string str)
    { 
        if(string.IsNullOrEmpty(str))
        {
            return;
        }

        // Split uses the text exactly as it was entered, so command names are matched
        // case-sensitively.
        str.ToLower();

        if (!str.StartsWith("#"))
        {
            return;
        }

        // #gm lines are consumed here and skip the parsing and history step below.
        if (ParseGMCommand(str))
            return;

        string[] sub = str.Split(' ');
        if (sub.Length < 1)
        {
            return;
        }

        string sub0 = sub[0];
        Utility.Log("cmd " + str);

        // One-word commands toggle state; names that no case matches, such as #p or #s, are still
        // added to history.
        if (sub.Length == 1)
        {
            switch(sub0)
            {
                case "#cloud":
                    GameObject go = GameObject.Find("/SceneRoot/CloudShadow");
                    if(go != null)
                    {
                        if(go.activeSelf)
                        {
                            go.SetActive(false);
                        }
                        else
                        {
                            go.SetActive(true);
                        }
                    }
                    break;
                case "#fps":
                    var fps = Core.Instance.gameObject.GetComponent<FPSDisplay>();
                    // Toggles the FPS overlay on the Core object.
                    if(fps.enabled)
                    {
                        fps.enabled = false;
                    }
                    else
                    {
                        fps.enabled = true;
                    }
                    break;
				case "#suc":
					GameLoader.Instance.ShowUserCenter ();
                    break;
                case "#p":
                    break;
                case "#s":
                    break;
            }
        }
        else if (sub.Length == 2)
        {
            switch (sub0)
            {
                case "#rtm":
                    {
                        switch(sub[1])
                        {
                            case "connect":
                                Singleton<RtmMgr>.Instance.Connect();
                                break;
                            case "auth":
                                Singleton<RtmMgr>.Instance.Auth();
                                break;
                        }
                    }
                    break;
                default:
                    Utility.Log("illegal cmd");
                    return;
            }
        }
        else if (sub.Length == 3)
        {
            // Any three-word line is rejected and kept out of history.
            switch (sub[0])
            {
                default:
                    Utility.Log("illegal cmd");
                    return;
            }
        }

        AddToHistory(str);
    }

    void AddToHistoryAsDebug(string str)
    {
        AddToHistory("<color=red>" + str + "</color>");
    }

    void AddToHistory(string str)
    {
        m_historyList.Add(str);
        // Rebuilds the board newest first, with a newline before each entry; for ["a","b"] the
        // text is "\nb\na".
        m_historyBoard.text = string.Empty;
        for (int k = m_historyList.Count - 1; k >= 0; k--)
        {
            m_historyBoard.text += "\n";
            m_historyBoard.text += m_historyList[k];
        }
    }

    void SelectUp()
    {
        if(m_cacheList.Count < 1)
        {
            return;
        }

        // Starting from -1 or 0 wraps to the end: with 3 suggestions the index goes -1 to 2, 1, 0,
        // then back to 2.
        if(m_indicatorIdx <= 0)
        {
            m_indicatorIdx = m_cacheList.Count;
        }
        m_indicatorIdx--;

        m_isSelectingCommand = true;
        // The modulo keeps the index in range even after SelectDown has pushed it past the end.
        m_input.text = m_cacheList[m_indicatorIdx % m_cacheList.Count];
        m_input.MoveTextEnd(false);
    }

    void SelectDown()
    {
        if (m_cacheList.Count < 1)
        {
            return;
        }

        // The index only grows here, and the modulo below wraps it: with 3 suggestions, -1 becomes
        // 0, 1, 2, then 3, which selects 0.
        m_indicatorIdx++;

        m_isSelectingCommand = true;
        m_input.text = m_cacheList[m_indicatorIdx % m_cacheList.Count];
        m_input.MoveTextEnd(false);
    }

    void OnValueChanged(string str)
    {
        if(m_isSelectingCommand)
        {
            return;
        }

        m_indicatorIdx = -1;

        if (string.IsNullOrEmpty(str))
        {
            m_tipBg.gameObject.SetActive(false);
            return;
        }

        // Prefix match, so "#f" matches "#fps" and "#" matches every command.
        var list = m_commandList.FindAll(X => X.StartsWith(str));

        if(list.Count < 1)
        {
            m_tipBg.gameObject.SetActive(false);
            return;
        }

        m_tipBoard.text = string.Empty;
        m_descBoard.text = string.Empty;
        m_cacheList.Clear();
        // Caps the list at 20 lines, and fills the tip and description boards line for line so
        // that they stay aligned.
        for(int k = 0;k < list.Count && k<20;k++)
        {
            if(k > 0)
            {
                m_tipBoard.text += "\n";
                m_descBoard.text += "\n";
            }
            m_tipBoard.text += list[k];
            m_descBoard.text += m_commandDict[list[k]];
            m_cacheList.Add(list[k]);
        }

        // Cancels any pending resize so that only the latest suggestion list sets the size.
        StopAllCoroutines();
        m_tipBg.gameObject.SetActive(true);
        StartCoroutine(_ShowTipCo());
    }

    IEnumerator _ShowTipCo()
    {
        // Waits one frame so that the layout reflects the new tip text before its preferred height
        // is read.
        yield return null;

        float h = LayoutUtility.GetPreferredHeight(m_tipBoard.rectTransform);
        // An x of 0 leaves the width equal to the anchored span, and only the height follows the
        // text.
        m_tipBg.sizeDelta = new Vector2(0,h);
    }

    public void OnQuit()
    {
        this.Show(false);
    }

    public void OnSubmit()
    {
        this.ParseCommand(m_input.text);
    }

    bool ParseGMCommand(string str)
    {
        if (str.StartsWith("#gm"))
        {
            // For "#gm xyz", gm is " xyz" (the order sent to the server) and cmd is "#xyz", which
            // is also parsed locally first.
            string gm = str.Substring(3);
            string cmd = str.Remove(1, 3);

            ParseCommand(cmd);

            NetworkingInterface.Instance.SendGMOrder(gm,(s)=> 
            {
                // After the server answers, the console closes and everything is reloaded.
                OnQuit();
                GameLoader.Instance.ReloadAll();
            });
            return true;
        }
        return false;
    }
}
