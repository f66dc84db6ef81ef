/*
 * Shows rising numbers above the current dinosaur for stamina and score events raised by
 * ExploreMgr. Events go into a request list, and LateUpdate spawns at most one per
 * m_minSpawnInterval, so bursts appear staggered instead of stacked. Each frame, every live board
 * drifts upward in world space, is projected to viewport coordinates and is placed through its
 * anchors until its lifetime runs out. Expired boards are deactivated and pooled, and pooled
 * boards are reused before a new copy of the child "prefab" object is made.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Farmland.Data;

public class ExploreFloatingBoardUI : MonoBehaviour
{
    /// <summary>
    /// One live popup: the world point it tracks, its UI rect, and the seconds it has left.
    /// </summary>
    private class FloatingBoard
    {
        public Vector3 worldPos;
        public RectTransform board;
        public float lifeTime;
    }
    /// <summary>
    /// A queued event waiting for its spawn slot; type is later cast to FloatingBoardType in _Imp.
    /// </summary>
    private class BoardRequest
    {
        public int type;
        public int value;
        public BoardRequest(int t, int v)
        {
            type = t;
            value = v;
        }
    }
    private List<FloatingBoard> m_freeBoardList;
    private List<FloatingBoard> m_curBoardList;

    private List<BoardRequest> m_requestList;

    private GameObject m_prefab;

    private float m_spawnTimer;

    public Color m_staminaLoseColor = Color.white;
    public Color m_staminaGainColor = Color.white;
    public Color m_scoreColor = Color.white;

    public float m_moveSpeed = 2;
    public float m_lifeTime = 2;

    public float m_minSpawnInterval = 0.1f;

    /// <summary>
    /// Added to the dinosaur's position so boards start two units above it.
    /// </summary>
    Vector3 m_offset = Vector3.up * 2;

    void Awake()
    {
        m_freeBoardList = new List<FloatingBoard>();
        m_curBoardList = new List<FloatingBoard>();
        m_requestList = new List<BoardRequest>();

        // The template must be a direct child named "prefab", or the .gameObject access throws a
        // NullReferenceException.
        m_prefab = transform.Find("prefab").gameObject;


        // Paired with the removal in OnDestroy so the static event stops calling this component
        // once it is destroyed.
        _RegisterCallBack();
    }


    void OnDestroy()
    {
        _UnRegisterCallBack();
    }

    void _RegisterCallBack()
    {
        ExploreMgr.OnShowFloatingBoard += OnShowFloatingBoard;
    }

    void _UnRegisterCallBack()
    {
        ExploreMgr.OnShowFloatingBoard -= OnShowFloatingBoard;
    }

    private void Init()
    {
        for (int i = 0; i < m_curBoardList.Count; i++)
        {
            _ReleaseBoard(m_curBoardList[i]);
        }
        m_curBoardList.Clear();
    }

    void LateUpdate()
    {
        if (Camera.main == null)
        {
            return;
        }
        // The timer keeps falling while the queue is empty, so the first request after a quiet
        // spell spawns at once.
        m_spawnTimer -= Time.deltaTime;

        if (m_spawnTimer < 0)
        {
            if (m_requestList.Count > 0)
            {
                _Imp(m_requestList[0].type, m_requestList[0].value);
                m_requestList.RemoveAt(0);
                // Example: with 0.1 and three requests queued together, they appear about 0, 0.1
                // and 0.2 seconds apart.
                m_spawnTimer = m_minSpawnInterval;
            }
        }
        // Walks backwards so RemoveAt(i) does not shift an unvisited board into the current slot.
        for (int i = m_curBoardList.Count - 1; i >= 0; i--)
        {
            var fb = m_curBoardList[i];
            fb.lifeTime -= Time.deltaTime;
            if (fb.lifeTime < 0)
            {
                m_curBoardList.RemoveAt(i);
                _ReleaseBoard(fb);
            }
            else
            {
                fb.worldPos += Vector3.up * m_moveSpeed * Time.deltaTime;
                var pos = Camera.main.WorldToViewportPoint(fb.worldPos);
                // z is the distance in front of the camera; at zero or below the point is behind
                // it and x/y would be mirrored, so the board is hidden.
                if (pos.z <= 0)
                {
                    if (fb.board.gameObject.activeSelf)
                    {
                        fb.board.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (!fb.board.gameObject.activeSelf)
                    {
                        fb.board.gameObject.SetActive(true);
                    }
                    var newPos = new Vector2(pos.x, pos.y);
                    // Anchors use the same 0 to 1 range as viewport coordinates, so both set to
                    // the point places the board at that fraction of its parent.
                    fb.board.anchorMin = newPos;
                    fb.board.anchorMax = newPos;
                }
            }
            
        }
    }

    void _Imp(int type, int value)
    {
        var clr = Color.white;
        // Types other than Stamina and Score stay white, and a stamina value of zero uses the loss
        // color.
        switch ((FloatingBoardType)type)
        {
            case FloatingBoardType.Stamina:
            {
                if (value <= 0)
                {
                    clr = m_staminaLoseColor;
                }
                else
                {
                    clr = m_staminaGainColor;
                }
                break;
            }
            case FloatingBoardType.Score:
            {
                clr = m_scoreColor;
                break;
            }
        }

        var fb = _GetFreeBoard();
        fb.board.gameObject.SetActive(true);
        // Drawn last among siblings, so the newest board appears on top.
        fb.board.SetAsLastSibling();

        var txt = fb.board.GetComponent<Text>();
        // A value of zero falls to the else branch and prints as "-0".
        if (value > 0)
        {
            txt.text = "+" + Mathf.Abs(value).ToString();
        }
        else
        {
            txt.text = "-" + Mathf.Abs(value).ToString();
        }

        txt.color = clr;


        // The position is read once at spawn, so the board does not follow the dinosaur
        // afterwards.
        fb.worldPos = ExploreMgr.Instance.CurrentDinosaurGO.transform.position + m_offset;
        fb.lifeTime = m_lifeTime;

        m_curBoardList.Add(fb);
    }

    void OnShowFloatingBoard(int type, int value)
    {
        m_requestList.Add(new BoardRequest(type, value));
    }

    /// <summary>
    /// Takes the first pooled board, or instantiates the template under this transform with reset
    /// local position and scale; the caller activates it.
    /// </summary>
    FloatingBoard _GetFreeBoard()
    {
        FloatingBoard ret = null;
        if (m_freeBoardList.Count > 0)
        {
            ret = m_freeBoardList[0];
            m_freeBoardList.RemoveAt(0);
        }
        else
        {
            ret = new FloatingBoard();
            var obj = GameObject.Instantiate(m_prefab);
            obj.transform.SetParent(transform);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            ret.board = obj.transform as RectTransform;
        }
        return ret;
    }

    /// <summary>
    /// Only hides and pools the board; the caller must remove it from m_curBoardList itself.
    /// </summary>
    void _ReleaseBoard(FloatingBoard fb)
    {
        fb.board.gameObject.SetActive(false);
        m_freeBoardList.Add(fb);
    }
}
