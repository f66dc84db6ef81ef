/*
 * Base panel for a building's item storage, covering item selection, choosing a sell count with
 * press-and-hold buttons, closing and upgrading. Subclasses fill in UpdateCapacity,
 * _UpdateSellInfo, OnPressIncrease and OnBtnSell, which this class calls at fixed points. ResetUI
 * clears the selection and disables the sell controls before calling UpdateCapacity, and
 * OnClickItem and each decrease step call _UpdateSellInfo. Update repeats whichever button is
 * held, with increase taking precedence over decrease.
 */
using UnityEngine;
using UnityEngine.UI;
using Farmland;
using Farmland.Data;

public class BagBaseUI : BaseUI
{
    public Slider m_sliderCapacity;
    public Text m_txtCapacity;
    public BagBaseItem m_prefab;
    public Button m_btnIncrease;
    public Button m_btnDecrease;
    public Button m_btnSell;
    public Button m_btnUpgrade;
    public Text m_txtNum;
    public Image m_imgCurSelect;
    public Text m_txtCurSelect;
    public Image m_imgCurrency;
    public Text m_txtPrice;
    public Transform m_grid;
    public float m_pressSpeed;
    public Image m_imgRedDot;

    protected Build m_build;
    protected ItemData m_curSelectItem;
    /// <summary>
    /// The selected cell, kept alongside m_curSelectItem, which holds that cell's item data.
    /// </summary>
    protected BagBaseItem m_curSelItem;
	protected int m_curSellNum;

    protected bool m_isIncreasePress = false;
    protected bool m_isDecreasePress = false;
    protected float m_startTime;

    protected bool m_isShow;

    public bool isShow
    {
        get
        {
            return m_isShow;
        }
    }

    protected virtual void InitUI( Build build )
    {
        m_build = build;
    }

    protected virtual void ResetUI()
    {
        // reset data;
        m_curSelectItem = null;
		m_curSellNum = 0;
        m_curSelItem = null;

        // reset ui
        m_btnDecrease.interactable = false;
        m_btnIncrease.interactable = false;
        m_btnSell.interactable = false;
        m_imgCurrency.gameObject.SetActive( false );
        m_txtPrice.text = string.Empty;

        m_imgCurSelect.gameObject.SetActive(false);
        m_txtCurSelect.text = string.Empty;
        m_txtNum.text = string.Empty;

        UpdateCapacity();
    }

    public virtual void UpdateCapacity()
    {
    }

    public virtual void SetShow( bool bShow )
    {
        // A call with the current value does nothing, so the GameObject is toggled only on a
        // change.
        if ( bShow == m_isShow )
        {
            return;
        }
        m_isShow = bShow;
        this.gameObject.SetActive( m_isShow );
    }

    protected virtual void OnClickItem( BagBaseItem item )
    {
        if ( m_curSelItem != null )
        {
            // The previously selected cell has its count refreshed from its data before the new
            // selection replaces it.
            m_curSelItem.ResetUI();
        }
        // Tips appear only when the chosen item's config id differs from the current selection.
        // Hubikat items show a localized tip when no FarmCenter building with index 1 exists, and
        // Dino or Egg items show a fixed hint.
        if (m_curSelectItem == null || (m_curSelectItem != null && m_curSelectItem.m_cfgData.id != item.itemData.m_cfgData.id))
        {
            if (item.itemData.m_cfgData.typeId == ((int)ItemType.Hubikat))
            {
                var hqBuildData = Singleton<BuildingDataMgr>.Instance.GetBuildingDataByTypeAndIndex((int)BuildingType.FarmCenter, 1);
                if (hqBuildData == null)
                {
                    UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, LocalizationMgr.Instance.GetString("UI_Text_0164"));
                }
            }
            else if (item.itemData.m_cfgData.typeId == ((int)ItemType.Dino) || item.itemData.m_cfgData.typeId == ((int)ItemType.Egg))
            {
                UIMgr.Instance.OpenUI(UIResource.SimpleTipUI, "Use Blueprints to customize your hubitats!");
            }
        }
        m_curSelectItem = item.itemData;
        m_curSellNum = 1;
        m_curSelItem = item;
        var itemConfigData = StorageMgr.Instance.GetItemConfigData(m_curSelectItem.m_cfgData.sellPrice.Key);
        // The currency icon path is "UI/Texture/" followed by the Currency enum name of the item
        // that the sell price's key refers to.
        m_imgCurrency.sprite = ResourceCacheMgr.Instance.LoadSprite("UI/Texture/"+ (Currency)(itemConfigData.itemID));
        m_imgCurrency.gameObject.SetActive(true);
        
        m_imgCurSelect.gameObject.SetActive(true);
        m_imgCurSelect.sprite = item.m_imgResource.sprite;
        m_txtCurSelect.text = m_curSelectItem.m_cfgData.name;
        _UpdateSellInfo();
         
    }

    protected virtual void _UpdateSellInfo()
    {
    }

    public virtual void OnBtnDecreaseDown()
    {
        if ( m_btnDecrease.interactable )
        {
            m_isDecreasePress = true;
            // Backdating the start by m_pressSpeed makes the first Update take a step at once.
            // Later steps come at least m_pressSpeed apart, e.g. with 0.2 at about 0 s, 0.2 s and
            // 0.4 s while the button is held.
            m_startTime = Time.time - m_pressSpeed;
        }
    }

    public virtual void OnBtnDecreaseUp()
    {
        m_isDecreasePress = false;
    }

    private void OnPressDecrease()
    {
        if ( Time.time - m_startTime >= m_pressSpeed ) 
        {
            // Holding decrease stops at a count of 1.
            if ( m_curSellNum > 1 )
            {   
                m_curSellNum--;
                _UpdateSellInfo();
                m_startTime = Time.time;
            }
        }
    }

    public virtual void OnBtnIncreaseDown()
    {
        if ( m_btnIncrease.interactable )
        {
            m_isIncreasePress = true;
            m_startTime = Time.time - m_pressSpeed;
        }
    }

    public virtual void OnBtnIncreaseUp()
    {
        m_isIncreasePress = false;
    }

    protected virtual void OnPressIncrease()
    {
    }

    public virtual void OnBtnSell()
    {
    }

    public virtual void OnBtnClose()
    {
        UIMgr.Instance.Exit();
    }

    public virtual void OnBtnUpgrade()
    {
        // OnBtnClose is passed to the level-up UI as its callback, and this panel stays hidden
        // until OnResume shows it again.
        BuildingMgr.Instance.OpenBuildingLevelUpUI( OnBtnClose, m_build);
        SetShow( false );
    }

    public override void OnResume()
    {
        base.OnResume();
        SetShow(true);
    }

    public override void OnExit()
    {
        base.OnExit();
        // Leaving the panel calls OutFocus(true) on the current island's play-mode camera.
        Core.Instance.CurrentIsland.m_playModeCamera.OutFocus(true);
    }

    protected virtual void Update()
    {
        if ( m_isIncreasePress )
        {
            OnPressIncrease();
        }
        else if ( m_isDecreasePress )
        {
            OnPressDecrease();
        }
    }
    
    

}
