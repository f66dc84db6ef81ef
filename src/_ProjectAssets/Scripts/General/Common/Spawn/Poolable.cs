/*
 * Marks a pooled object as in use and, while it is in use, listens for the manual scene-change
 * release message so it returns itself to its pool through PoolsMgr.
 */
using UnityEngine;

public class Poolable : MonoBehaviour {

    private bool m_isWorking = false;
    private string m_pool = string.Empty;

    public bool IsWorking {
        get {
            return m_isWorking;
        }

        set {
			m_isWorking = value;

			// Setting true attaches and setting false detaches, so GameObjectPool.UnSpawn ends the
			// listening.
			if (value) {
                Singleton<MsgMgr>.Instance.Attach(MsgType.OnChangeSceneManuallyReleaseRsc, OnChangeLevel);
            }
            else {

                Singleton<MsgMgr>.Instance.Detach(MsgType.OnChangeSceneManuallyReleaseRsc, OnChangeLevel);
			}
        }
    }

	public string Pool {
		get {
			return m_pool;
		}
		set {
			m_pool = value;
		}
	}

    private void OnChangeLevel(params object[] param) {
        PoolsMgr.Instance.UnSpawnObj(this, Pool);
    }
}
