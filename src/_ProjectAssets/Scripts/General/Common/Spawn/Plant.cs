/*
 * Explore-mode plant whose behaviour depends on the current dinosaur's strength. While its damage
 * zone has a target and the plant is stronger, Update applies damage every frame. TakeDamage
 * defeats it at once, whatever the amount: OnDefeated disables its collider and triggers and
 * spawns projector FX, then Update blinks the meshes before hiding the model and disabling itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class Plant : MonoBehaviour {

	public float m_blinkInterval = 0.5f;
	public int m_blinkCount = 4;
	public int m_strength;
	public int m_damage;

	public Transform m_model;
	public Transform m_triggers;
	private int m_curBlinkCount;
	private float m_blinkTimer;
	private bool m_defeated;
	private List<MeshRenderer> m_meshRendererList;
	bool flag = true;
	private DamagingZone m_dmgZone;
	private PhantomBody m_phantomBody;

	void Start () {
		m_dmgZone = m_triggers.GetComponentInChildren <DamagingZone> ();
		m_phantomBody = m_triggers.GetComponentInChildren <PhantomBody> ();
		m_dmgZone.PlantSetTarget();
		m_phantomBody.SetLogicOwnerAsPlant (this);
	}
	
	// Update is called once per frame
	void Update () {
		// Strictly greater, the complement of CanBeAttacked: equal strength lets the dinosaur
		// attack and stops the damage.
		if (m_dmgZone.HasTarget(false) && m_strength > ExploreMgr.Instance.CurrentDinosaurData.strength) {
			m_dmgZone.ApplyDamage (m_damage, false);
		}

		if (m_defeated) {
			//blink and planish
			if (m_curBlinkCount < m_blinkCount) {
				m_blinkTimer += Time.deltaTime;
				//determine whether can blink
				bool needBlink = false;
				// Per cycle with interval 0.5, renderers are off for timer 0 to 0.25 and on for
				// 0.25 to 0.5, then the count advances; 4 cycles take 2 seconds.
				if (m_blinkTimer < m_curBlinkCount * m_blinkInterval + m_blinkInterval * 0.5f) {
					needBlink = false;
				} else if (m_blinkTimer < m_curBlinkCount * m_blinkInterval + m_blinkInterval) {
					needBlink = true;
				} else {
					m_curBlinkCount++;
				}
				//blink
				if (flag != needBlink) {
					flag = needBlink;
					for (int i = 0; i < m_meshRendererList.Count; i++) {
						m_meshRendererList [i].enabled = flag;
					}
				}
			} else {
				//disable gameObject
				if (m_model != null) {
					m_model.gameObject.SetActive (false);
				}
				//mark complete
				enabled = false;
			}
		}

	}

	/// <summary>
	/// Repeat calls are ignored; the mesh list is collected only when a model is set.
	/// </summary>
	void OnDefeated() {
		if (m_defeated) {
			return;
		}
		//start to blink
		m_defeated = true;
		//disable model's collider
		if (m_model != null) {
			m_meshRendererList = new List<MeshRenderer> ();
			GetComponentsInChildren<MeshRenderer>(m_meshRendererList);
			m_model.GetComponent<Collider> ().enabled = false;
		}
		//disable triggers
		if (m_triggers != null) {
			m_triggers.gameObject.SetActive (false);
		}
		//check FX
		ProjectorSpawner ps = GetComponent<ProjectorSpawner> ();
		if (ps != null) {
			// The projector spawner may not be initialized yet, so Init runs before Spawn.
			if (!ps.IsInitialized ()) {
				ps.Init ();
			}
			ps.Spawn ();
		}

	}

	public bool CanBeAttacked() {
		return ExploreMgr.Instance.CurrentDinosaurData.strength >= m_strength;
	}

	public void TakeDamage(int dmg) {
		OnDefeated ();
	}

}
