/*
 * Listens for OnNetworkingBlockInput from Start until destruction and shows or hides the "root"
 * child, using the message's first parameter as a bool.
 */
using UnityEngine;

public class NetworkingBlockUI : MonoBehaviour {

    private void Start() {
        Singleton<MsgMgr>.Instance.Attach(MsgType.OnNetworkingBlockInput, Block);
    }

    void Block(params object[] param) {
        transform.Find("root").gameObject.SetActive((bool)param[0]);
    }

    void OnDestroy() {
        Singleton<MsgMgr>.Instance.Detach(MsgType.OnNetworkingBlockInput, Block);
    }
}
