/*
 * Dig site that reveals a treasure. It uses the same guiding, charging and dig-UI flow as Trap,
 * driven by dinosaur messages that it subscribes to only while the player is in its trigger. When
 * the dig timer ends, DigCallBack returns the dinosaur to normal, removes the effect and the UI,
 * spawns from any ProjectorSpawner, hides the chest, disables the collider and shows the success
 * effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class Treasure : MonoBehaviour
{
	public float m_digTime;//藏宝图挖掘时间
	public GameObject m_treasureObj;//藏宝箱物体
	public GameObject m_SuccessEff;//完成挖掘特效
	private bool m_isDigging;

	/// <summary>
	/// Set once the dig completes; OnTriggerStay then stops guiding the dinosaur here.
	/// </summary>
	private bool m_triggered;
	private DigOperateUI m_digUI;

	private GameObject m_effect;

	private void _Register()
	{
		Singleton<MsgMgr>.Instance.Attach(MsgType.DinoState_GuidingFinish, OnDinosaurGuidingFinish);
		Singleton<MsgMgr>.Instance.Attach(MsgType.DinoState_ChargingCancel, OnDinosaurChargingCancel);
	}

	private void _Unregister()
	{
		Singleton<MsgMgr>.Instance.Detach(MsgType.DinoState_GuidingFinish, OnDinosaurGuidingFinish);
		Singleton<MsgMgr>.Instance.Detach(MsgType.DinoState_ChargingCancel, OnDinosaurChargingCancel);
	}

	void OnDestroy()
	{
		_Unregister();
	}

	void OnTriggerEnter(Collider col)
	{
		if (!col.CompareTag("Player"))
		{
			return;
		}

		_Register();
	}

	void OnTriggerExit(Collider col)
	{
		if (!col.CompareTag("Player"))
		{
			return;
		}

		_Unregister();
	}

	void OnTriggerStay(Collider col)
	{
		if (m_triggered)
		{
			return;
		}

		//镜像检查 4.7.3
		if (col.isTrigger)
		{
			return;
		}

		if (!col.CompareTag("Player"))
		{
			return;
		}

		if (ExploreMgr.Instance.DinoCtrller.IsFree())
		{
			// Guides the dinosaur to the treasure spot; arriving raises the guiding-finish message
			// handled below.
			ExploreMgr.Instance.DinoCtrller.RequestStateChange(DinosaurControl.DinosaurCtrl.State.guiding, false, transform.position, Vector3.zero);
		}
	}

	void OnDinosaurGuidingFinish(params object[] param)
	{
		// Charging shows the dig effect and the dig prompt, which starts the m_digTime countdown.
		ExploreMgr.Instance.DinoCtrller.RequestStateChange(DinosaurControl.DinosaurCtrl.State.charging);
		ShowDigEffect();
		AddTipUI();
	}

	void OnDinosaurChargingCancel(params object[] param)
	{
		// Cancel removes the effect and destroys the prompt, so the next guiding finish builds a
		// new prompt and restarts the timer.
		HideDigEffect();
		RemoveTipUI();
	}

	private void AddTipUI()
	{
		if (m_digUI == null)
		{
			var prefab = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.Load("UI/DigOperateUI");
			if (prefab != null)
			{
				GameObject obj = (Instantiate(prefab) as GameObject);
				obj.transform.SetParent(SingletonMonoBehaviour<Core>.Instance.m_canvasRoot);
				obj.transform.localScale = Vector3.one;
				obj.transform.localEulerAngles = Vector3.zero;
				m_digUI = obj.GetComponent<DigOperateUI>();
			}
		}

		m_digUI.ReadyToDig(gameObject, m_digTime, DigCallBack);
	}

	private void RemoveTipUI()
	{
		if (m_digUI != null)
		{
			GameObject.Destroy(m_digUI.gameObject);
			m_digUI = null;
		}
	}

	private void DigCallBack(GameObject obj)
	{
		m_triggered = true;

		// Unsubscribed first, so a late cancel message does not act on a finished site.
		_Unregister();
		ExploreMgr.Instance.DinoCtrller.RequestStateChange(DinosaurControl.DinosaurCtrl.State.normal);
		HideDigEffect();
		RemoveTipUI();

		ProjectorSpawner projector = GetComponent<ProjectorSpawner>();
		if (projector != null)
		{
			// The projector is initialised lazily, just before its first Spawn.
			if (!projector.IsInitialized())
			{
				projector.Init();
			}

			projector.Spawn();
		}

		m_treasureObj.SetActive(false);
		// With the collider off, no further trigger callbacks reach this site.
		GetComponent<Collider>().enabled = false;
		if (m_SuccessEff != null)
		{
			m_SuccessEff.SetActive(true);
		}
	}

	public void ShowDigEffect()
	{
		if (PreHoldEffectMgr.instance.m_effectDigPrefab != null && m_effect == null)
		{
			m_effect = (GameObject)GameObject.Instantiate(PreHoldEffectMgr.instance.m_effectDigPrefab);
			m_effect.transform.parent = PreHoldEffectMgr.instance.transform;
			m_effect.transform.localPosition = transform.position;
			m_effect.transform.localEulerAngles = ExploreMgr.Instance.CurrentDinosaurGO.transform.localEulerAngles;
		}
	}

	public void HideDigEffect()
	{
		if (m_effect != null)
		{
			GameObject.Destroy(m_effect);
			m_effect = null;
		}
	}
}
