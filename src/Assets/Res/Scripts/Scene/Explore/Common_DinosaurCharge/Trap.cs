/*
 * Dig-to-arm trap. While the player stands in it and the dinosaur is free, the dinosaur is guided
 * to the trap; when guiding finishes it charges while a dig effect and a DigOperateUI appear, and
 * a charging cancel removes them. When the dig timer ends, DigCallBack swaps the trap for a puddle
 * whose DamagingZone targets animals. Update then damages the first frame a trappable animal is
 * inside and destroys the trap. Dinosaur messages are subscribed only between trigger enter and
 * exit.
 */
using UnityEngine;
using UnityEngine.UI;

public class Trap : MonoBehaviour
{
	public float m_digTime;
	public GameObject m_trap;
	public GameObject m_puddle;
	public GameObject m_successEff;

	private DigOperateUI m_digUI;
	/// <summary>
	/// Set once the dig completes; it stops further guiding and starts the animal check in Update.
	/// </summary>
	private bool m_triggered;

	private GameObject m_effect;
	private DamagingZone m_dmgZone;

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

		// Only traps the player has entered subscribe, so traps elsewhere ignore these dinosaur
		// messages.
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
			// Walks the dinosaur to this trap's position; its guiding-finish message then reaches
			// OnDinosaurGuidingFinish.
			ExploreMgr.Instance.DinoCtrller.RequestStateChange(DinosaurControl.DinosaurCtrl.State.guiding, false, transform.position, Vector3.zero);
		}
	}

	void OnDinosaurGuidingFinish(params object[] param)
	{
		ExploreMgr.Instance.DinoCtrller.RequestStateChange(DinosaurControl.DinosaurCtrl.State.charging);
		ShowDigEffect();
		AddTipUI();
	}

	void OnDinosaurChargingCancel(params object[] param)
	{
		HideDigEffect();
		RemoveTipUI();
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

		// Called on every guiding finish, so the dig timer restarts each time.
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

		// Unsubscribes at once, so later guiding or cancel messages do not reopen the UI for a
		// spent trap.
		_Unregister();
		ExploreMgr.Instance.DinoCtrller.RequestStateChange(DinosaurControl.DinosaurCtrl.State.normal);
		HideDigEffect();
		RemoveTipUI();

		m_puddle.SetActive(true);
		m_dmgZone = m_puddle.GetComponentInChildren<DamagingZone>();
		m_dmgZone.TrapSetTarget();
		m_trap.SetActive(false);

		ProjectorSpawner projector = GetComponent<ProjectorSpawner>();
		if (projector != null)
		{
			if (!projector.IsInitialized())
			{
				projector.Init();
			}

			projector.Spawn();
		}
	}

	public void Update()
	{
		if (!m_triggered)
		{
			return;
		}

		if (m_dmgZone.HasTarget(true))
		{
			// Deals 100000 damage to every trappable animal in the zone.
			m_dmgZone.ApplyDamage(100000, true);

			if (m_successEff != null)
			{
				// Detached before the trap is destroyed, so the effect outlives it.
				m_successEff.transform.SetParent(null);
				m_successEff.SetActive(true);
			}

			Destroy(gameObject);
		}
	}
}
