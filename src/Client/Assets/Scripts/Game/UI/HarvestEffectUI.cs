/*
 * Plays the fly-in effect for one harvested item. An icon and a "+n" label fly along an eased path
 * from where the item was gained to its counter in PlayerInfoTopUI or to the storage icon, and exp
 * and currency also get a particle flying to the top bar. OnEnter looks up the item's type in
 * StorageMgr and sends currency, exp and resource items to separate start routines, one set for
 * world objects and one for UI positions. Each move is driven by iTween, which calls back a named
 * end method that refreshes player info and then destroys this whole UI a second later. While the
 * player is levelling up, clicks on buildings and ElemeMgr stay off until this object is
 * destroyed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Farmland.Data;

/// <summary>
/// 收获特效
/// 1. 货币特效，飞行到 PlayerInfoTopPanel 对应的货币图标
/// 2. 经验特效，飞行到 PlayerInfoTopPanel 经验条
/// 3. 材料特效，飞行到 museumUI 仓库图标，现阶段大厅仓库这一部分特效
/// </summary>
public class HarvestEffectUI : BaseUI
{
    public GameObject m_productionRoot;
    public Image m_imgExp;
    public Image m_imgCurrency;
    public Image m_imgStorage;
    public Text m_txtStorageCapacity;
    public Text m_txtRscCnt;
    public Text m_txtExp;
    public Text m_txtCurrency;
    public Image m_imgDino;

    /// <summary>
    /// Seconds each iTween flight takes.
    /// </summary>
    public float m_flyTime = 1.5f;

    /// <summary>
    /// objs[0] is the start, either a world GameObject or a Vector2 anchored UI position. objs[1]
    /// is the item id and objs[2] the count, both boxed ints. A Vector2 call may add a Vector3
    /// start in objs[3] and the useDefaultFrom flag in objs[4]. A four-argument call may carry a
    /// DinosaurData in objs[3]. With fewer than three arguments no item effect plays.
    /// </summary>
    public override void OnEnter(params object[] objs)
    {
        base.OnEnter(objs);

        // The dino icon stays hidden unless a DinosaurData argument turns it on below.
        m_imgDino.gameObject.SetActive(false);

        if(objs.Length >= 3)
        {
            int itemId = (int)objs [1];
            int cnt = (int)objs [2];
            //在世界创建的效果 如龙蛋收获资源 货币
            if(objs[0].GetType() == typeof(GameObject))
            {
                GameObject fromObj = (GameObject)objs [0];
                InitObjItem (fromObj, itemId, cnt);
            }
            else if(objs[0].GetType() == typeof(Vector2))
            {
                Vector2 rtPos = (Vector2)objs [0];
                bool useDefaultFrom = true;
                Vector3 fromPos = Vector3.zero;
                // Both extras are read only when exactly five arguments are given; otherwise the
                // particle starts at the view centre.
                if(objs.Length == 5)
                {
                    useDefaultFrom = (bool)objs [4];
                    fromPos = (Vector3)objs [3];
                }

                InitUIItem (rtPos, itemId, cnt, fromPos, useDefaultFrom);
            }


            if (objs.Length == 4)
            {
                if (objs[3] is DinosaurData)
                {
                    var dinoData = (DinosaurData)objs[3];
                    InitDino(dinoData);
                }
            }
        }

        // Clicks stay off until OnDestroy turns them back on.
        if(PlayerMgr.Instance.playerInfo.IsLevelUp)
        {
            BuildingDataMgr.Instance.CanClick = false;
            ElemeMgr.Instance.CanClick = false;
        }

    }

    /// <summary>
    /// Turns clicks back on whenever this object is destroyed, whether or not OnEnter turned them
    /// off.
    /// </summary>
    void OnDestroy()
    {
        BuildingDataMgr.Instance.CanClick = true;
        ElemeMgr.Instance.CanClick = true;
    }
    void InitDino(DinosaurData dinoData)
    {
        m_imgDino.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(dinoData.Icon);
        m_imgDino.gameObject.SetActive(true);
    }

    /// <summary>
    /// Item types other than Currency, Exp and Resource play nothing; an unknown id logs an error
    /// and plays nothing.
    /// </summary>
    void InitObjItem(GameObject obj, int itemId, int cnt)
    {
        var cfgData = StorageMgr.Instance.GetItemConfigData (itemId);
        if (cfgData == null) 
        {
            Utility.LogError ("not find item :: " + itemId);
            return;
        }

        switch ((ItemType)cfgData.typeId)
        {
        case ItemType.Currency:
            InitObjCurrency (obj, itemId, cnt);
            break;

        case ItemType.Exp:
            InitObjExp (obj, cnt);
            break;

        case ItemType.Resource:
            InitObjResource (obj, itemId, cnt);
            break;
        default:
            break;

        }
    }

    /// <summary>
    /// Same dispatch as InitObjItem for a start given as a UI position; only the currency path uses
    /// from and useDefaultFrom.
    /// </summary>
    void InitUIItem(Vector2 pos, int itemId, int cnt, Vector3 from, bool useDefaultFrom)
    {
        var cfgData = StorageMgr.Instance.GetItemConfigData (itemId);
        if (cfgData == null) 
        {
            Utility.LogError ("not find item :: " + itemId);
            return;
        }

        switch ((ItemType)cfgData.typeId)
        {
        case ItemType.Currency:
            InitUICurrency (pos, itemId, cnt, from, useDefaultFrom);
            break;

        case ItemType.Exp:
            InitUIExp (pos, cnt);
            break;

        case ItemType.Resource:
            InitUIResource (pos, itemId, cnt);
            break;
        default:
            break;

        }
    }

    void InitObjExp(GameObject obj, int exp)
    {
        m_txtExp.text = "+" + exp;

        // The exp icon starts at the object's screen position converted to a UI point.
        ExpFly ((Vector2)Utility.WorldToUIPoint(obj.transform.position));


        //创建经验特效
        Vector3 viewportPoint = Camera.main.WorldToViewportPoint (obj.transform.position);
        Vector3 worldPoint = SingletonMonoBehaviour<Core>.Instance.UICam.ViewportToWorldPoint(viewportPoint);
        worldPoint.z = 0f;

        var ui = Singleton<UIMgr>.Instance.GetUI (UIResource.PlayerInfoTopUI);
        var topUI = ui as PlayerInfoTopUI;
        Vector3 targetPos = topUI.m_imgExp.transform.position;

        // The particle flies to the exp icon of PlayerInfoTopUI; nothing plays when the manager
        // returns null.
        GameObject particle = PreHoldEffectMgr.instance.ShowExpFlyEffect(worldPoint); 
        if (particle != null) 
        {
            particle.GetComponent<ParticleMoveToPos>().Play(particle.GetComponent<ParticleSystem>(), targetPos);
        }
    }

    void InitUIExp(Vector2 rtPos, int exp)
    {
        var fromTrans = m_imgExp.GetComponent<RectTransform>();
        fromTrans.anchoredPosition = rtPos;

        m_txtExp.text = "+" + exp;

        ExpFly (rtPos);

        //创建经验特效
        Vector3 worldPoint = SingletonMonoBehaviour<Core>.Instance.UICam.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0f));
        worldPoint.z = 0f;

        var ui = Singleton<UIMgr>.Instance.GetUI (UIResource.PlayerInfoTopUI);
        var topUI = ui as PlayerInfoTopUI;
        Vector3 targetPos = topUI.m_imgExp.transform.position;

        GameObject particle = PreHoldEffectMgr.instance.ShowExpFlyEffect(worldPoint); 
        if (particle != null) 
        {
            particle.GetComponent<ParticleMoveToPos>().Play(particle.GetComponent<ParticleSystem>(), targetPos);
        }
    }
    void InitObjCurrency(GameObject obj, int itemId, int val)
    {
        Vector3 viewportPoint = Camera.main.WorldToViewportPoint (obj.transform.position);
        Vector3 worldPoint = SingletonMonoBehaviour<Core>.Instance.UICam.ViewportToWorldPoint(viewportPoint);
        worldPoint.z = 0f;

        // Target is the matching currency icon in PlayerInfoTopUI, or the top centre of the view
        // when that UI is not open; currencies other than Bubble, Coin and Diamond keep the zero
        // vector.
        Vector3 targetPos = Vector3.zero;
        var cfgData = StorageMgr.Instance.GetItemConfigData (itemId);
        // The item's itemID is read as the Currency value.
        Currency cur = (Currency)cfgData.itemID;
        //获得货币的UI信息的位置
        var ui = Singleton<UIMgr>.Instance.GetUI (UIResource.PlayerInfoTopUI);
        var topUI = ui as PlayerInfoTopUI;
        if( topUI != null)
        {
            switch (cur)
            {
                case Currency.Bubble:
                    targetPos = topUI.m_imgBubble.transform.position;
                    break;
                case Currency.Coin:
                    targetPos = topUI.m_imgCoin.transform.position;
                    break;
                case Currency.Diamond:
                    targetPos = topUI.m_imgDiamond.transform.position;
                    break;
            }
        }
        else
        {
            targetPos = SingletonMonoBehaviour<Core>.Instance.UICam.ViewportToWorldPoint(new Vector3(0.5f, 1f, 0f));
        }

        GameObject particle = PreHoldEffectMgr.instance.ShowCurrencyFlyEffect(cur, worldPoint); 
        if (particle != null) 
        {
            particle.GetComponent<ParticleMoveToPos>().Play(particle.GetComponent<ParticleSystem>(), targetPos);
        }

        m_imgCurrency.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(cfgData.icon);
        m_txtCurrency.text = "+" + val;

        // Coin and Bubble also get a harvest burst at the object's world position.
        if(cur == Currency.Coin)
        {
            PreHoldEffectMgr.instance.ShowHarvestCoinEffect(obj.transform.position);
        }
        else if(cur == Currency.Bubble)
        {
            PreHoldEffectMgr.instance.ShowHarvestBubbleEffect(obj.transform.position);
        }
        
        CurrencyFly (cur, (Vector2)Utility.WorldToUIPoint(obj.transform.position));
    }

    void InitUICurrency(Vector2 rtPos, int itemId, int val, Vector3 fromPos, bool useDefaultFrom)
    {
        
        Vector3 worldPoint = SingletonMonoBehaviour<Core>.Instance.UICam.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0f));
        worldPoint.z = 0f;

        Vector3 targetPos = Vector3.zero;
        var cfgData = StorageMgr.Instance.GetItemConfigData (itemId);
        Currency cur = (Currency)cfgData.itemID;
        //获得货币的UI信息的位置
        var ui = Singleton<UIMgr>.Instance.GetUI (UIResource.PlayerInfoTopUI);
        var topUI = ui as PlayerInfoTopUI;
        if( topUI != null)
        {
            switch (cur)
            {
                case Currency.Bubble:
                    targetPos = topUI.m_imgBubble.transform.position;
                    break;
                case Currency.Coin:
                    targetPos = topUI.m_imgCoin.transform.position;
                    break;
                case Currency.Diamond:
                    targetPos = topUI.m_imgDiamond.transform.position;
                    break;
            }
        }
        else
        {
            targetPos = SingletonMonoBehaviour<Core>.Instance.UICam.ViewportToWorldPoint(new Vector3(0.5f, 1f, 0f));
        }

        GameObject particle = null;
        // With useDefaultFrom the particle starts at the view centre; otherwise it starts at
        // fromPos, which only a five-argument OnEnter sets.
        if(useDefaultFrom)
        {
            particle = PreHoldEffectMgr.instance.ShowCurrencyFlyEffect(cur, worldPoint); 
        }
        else
        {
            particle = PreHoldEffectMgr.instance.ShowCurrencyFlyEffect(cur, fromPos); 
        }

        if (particle != null) 
        {
            particle.GetComponent<ParticleMoveToPos>().Play(particle.GetComponent<ParticleSystem>(), targetPos);
        }

        //货币飞行
        m_imgCurrency.sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite(cfgData.icon);
        m_txtCurrency.text = "+" + val;

        CurrencyFly (cur, rtPos);

    }
    void InitUIResource(Vector2 rtPos, int itemId, int cnt)
    {
        var cfgData = StorageMgr.Instance.GetItemConfigData (itemId);
        // Every Image under the production root, the root's own included, gets the item icon.
        var rscImgs = m_productionRoot.GetComponentsInChildren<Image> ();
        for (int i = 0; i < rscImgs.Length; i++)
        {
            rscImgs [i].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite (cfgData.icon);
        }
        m_txtRscCnt.text = "+" + cnt;
        m_txtRscCnt.gameObject.SetActive (true);
        // Shows storage fill as total over max, e.g. "35/100".
        m_txtStorageCapacity.text = 
            StorageMgr.Instance.TotalCapacity + "/" + StorageMgr.Instance.MaxCapacity;

        m_productionRoot.SetActive (true);
        var productTrans = m_productionRoot.GetComponent<RectTransform> ();
        // The resource group starts at the given anchored UI position before flying to the storage
        // icon.
        productTrans.anchoredPosition = rtPos;

        m_imgStorage.gameObject.SetActive (true);

        PlayFlyAnim (m_productionRoot.transform, m_imgStorage.transform.position, "ResourceFlyEnd");
    }

    void InitObjResource(GameObject obj, int itemId, int cnt)
    {
        var cfgData = StorageMgr.Instance.GetItemConfigData (itemId);
        var rscImgs = m_productionRoot.GetComponentsInChildren<Image> ();
        for (int i = 0; i < rscImgs.Length; i++)
        {
            rscImgs [i].sprite = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.LoadSprite (cfgData.icon);
        }
        m_txtRscCnt.text = "+" + cnt;
        m_txtRscCnt.gameObject.SetActive (true);
        m_txtStorageCapacity.text = 
            StorageMgr.Instance.TotalCapacity + "/" + StorageMgr.Instance.MaxCapacity;

        m_productionRoot.SetActive (true);
        var productTrans = m_productionRoot.GetComponent<RectTransform> ();
        // Starts over the world object, converted to a UI point.
        productTrans.anchoredPosition = (Vector2)Utility.WorldToUIPoint (obj.transform.position);

        m_imgStorage.gameObject.SetActive (true);

        PlayFlyAnim (m_productionRoot.transform, m_imgStorage.transform.position, "ResourceFlyEnd");
    }

    /// <summary>
    /// Builds a three-point iTween path whose middle point is halfway along the straight line. For
    /// example, from (0,0,0) to (4,0,0) the distance is 4, addVec is (2,0,0), and the path is
    /// (0,0,0), (2,0,0), (4,0,0). easeInExpo starts slow and speeds up toward the target. When the
    /// move ends, iTween calls the method named by callback on this GameObject, so that string must
    /// match an end method here exactly.
    /// </summary>
    void PlayFlyAnim(Transform flyTrans, Vector3 dest, string callback)
    {
        float dis = Vector3.Distance (flyTrans.position, dest);
        Vector3 addVec = (dest - flyTrans.position).normalized * dis * 0.5f;
        Vector3[] path = new Vector3[3];
        path [0] = flyTrans.position;
        path [1] = flyTrans.position + addVec;
        path [2] = dest;
        var objMoveArgs = new Hashtable ();
        objMoveArgs.Add ("easeType", iTween.EaseType.easeInExpo);
        objMoveArgs.Add ("time", m_flyTime);
        objMoveArgs.Add ("oncomplete", callback);
        objMoveArgs.Add ("oncompletetarget", gameObject);
        objMoveArgs.Add ("path", path);
        iTween.MoveTo (flyTrans.gameObject, objMoveArgs);
    }

    void ExpFly(Vector2 fromPos)
    {
        m_imgExp.gameObject.SetActive (true);
        var fromTrans = m_imgExp.GetComponent<RectTransform> ();
        fromTrans.anchoredPosition = fromPos;

        //获取最终飞行点
        var ui = Singleton<UIMgr>.Instance.GetUI (UIResource.PlayerInfoTopUI);
        var topUI = ui as PlayerInfoTopUI;

        // Exp lands on the level text of PlayerInfoTopUI.
        PlayFlyAnim (m_imgExp.transform, topUI.m_txtLevel.transform.position, "ExpFlyEnd");
    }

    /// <summary>
    /// Hides the exp icon, has PlayerMgr update exp, and schedules DestroySelf one second later;
    /// Invoke finds it by name.
    /// </summary>
    void ExpFlyEnd()
    {
        m_imgExp.gameObject.SetActive (false);
        PlayerMgr.Instance.UpdateExp ();

        Invoke ("DestroySelf", 1f);
    }

    /// <summary>
    /// Resources need no refresh here; the UI is simply removed after one second.
    /// </summary>
    void ResourceFlyEnd()
    {


        Invoke ("DestroySelf", 1f);
    }

    /// <summary>
    /// Hides the resource group and its count label, checking the root for null first.
    /// </summary>
    void ProductionFlyEnd()
    {
        if (m_productionRoot != null) 
        {
            m_productionRoot.SetActive (false);
            m_txtRscCnt.gameObject.SetActive (false);
        }
    }

    /// <summary>
    /// Same destination rule as the currency particle, applied to the flying currency icon.
    /// </summary>
    void CurrencyFly(Currency currency, Vector2 fromPos)
    {
        m_imgCurrency.gameObject.SetActive (true);
        var fromTrans = m_imgCurrency.GetComponent<RectTransform>();
        fromTrans.anchoredPosition = fromPos;

        var ui = Singleton<UIMgr>.Instance.GetUI (UIResource.PlayerInfoTopUI);
        var topUI = ui as PlayerInfoTopUI;

        //根据不同的货币类型 找到不同的终点
        Vector3 destPos = Vector3.zero;
        if (topUI != null)
        {
            switch (currency)
            {
            case Currency.Bubble:
                destPos = topUI.m_imgBubble.transform.position;
                break;
            case Currency.Coin:
                destPos = topUI.m_imgCoin.transform.position;
                break;
            case Currency.Diamond:
                destPos = topUI.m_imgDiamond.transform.position;
                break;
            }
        }
        else
        {
            destPos = SingletonMonoBehaviour<Core>.Instance.UICam.ViewportToWorldPoint(new Vector3(0.5f, 1f, 0f));
        }

        PlayFlyAnim (m_imgCurrency.transform, destPos, "CurrencyFlyEnd");
    }

    /// <summary>
    /// The broadcast lets listeners refresh the shown player info once the icon has landed.
    /// </summary>
    void CurrencyFlyEnd()
    {
        m_imgCurrency.gameObject.SetActive (false);

        Singleton<MsgMgr>.Instance.BroadCast (MsgType.UpdatePlayerInfo);

        Invoke ("DestroySelf", 1f);
    }

    /// <summary>
    /// Removes the whole effect UI along with everything it still shows.
    /// </summary>
    void DestroySelf()
    {
        Destroy (gameObject);
    }
}
