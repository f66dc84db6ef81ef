/*
 * Central audio player reached through the static instace property, which Awake sets. Callers name
 * a SoundType; GetAudioClip maps it either to an inspector list of variants or to one assigned
 * clip and picks one at random, and PlaySound sends that clip to the looping source or plays it as
 * an overlapping one-shot. Update separately plays a random bird sound after a random gap and
 * restarts its timer each time. PlayBgMusic picks the explore or farm background by the current
 * game location.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SoundMgr : MonoBehaviour {
	/// <summary>
	/// Each list holds interchangeable variants of one sound; GetAudioClip picks one at random per
	/// call, and an empty or unassigned list makes that sound silent.
	/// </summary>
	public List<AudioClip> m_collectCoins;
	public List<AudioClip> m_collectBubbles;
	public List<AudioClip> m_collectItems;
	public List<AudioClip> m_collectStamina;
	public List<AudioClip> m_crossGrass;
	public List<AudioClip> m_dropCoin;
	public List<AudioClip> m_dash;
	public List<AudioClip> m_attack;
	public List<AudioClip> m_evolve;

	/// <summary>
	/// Single clips are wrapped in a one-element list by GetAudioClip, so the random pick always
	/// returns index 0.
	/// </summary>
	public AudioClip m_buildingLevelUp;
	public AudioClip m_playerLevelUp;

	public List<AudioClip> m_farmBgSounds;
	public List<AudioClip> m_exploreBgSound;
	public List<AudioClip> m_birdSounds;
	public AudioClip m_farmCenterCollectCoin;
	public AudioClip m_habitatCollectBubble;
	public AudioClip m_dragBuildingInBuildingList;
	public AudioClip m_confirmMoveBuilding;
	public AudioClip m_harvestCrop;
	public AudioClip m_longPressBuilding;
	public AudioClip m_dinoLevelUp;
	public AudioClip m_claimQuest;
	public AudioClip m_openUI;
	public AudioClip m_closeUI;
	public AudioClip m_clickQuestType;
	public AudioClip m_finishOrderItem;
	public AudioClip m_sell;
	public AudioClip m_flyToBarn;
	public AudioClip m_cropRipen;
	public AudioClip m_feedDino;
	public AudioClip m_clickTalkItem;
	public AudioClip m_dragFastFoodItem;
	public AudioClip m_finishActivity;
	public AudioClip m_clickBuildingLevelUp;
	public AudioClip m_clickExplore;
	public AudioClip m_clickCommonButton;
	public AudioClip m_getNewMemo;
	public AudioClip m_collectMemoReward;
	public AudioClip m_clickBreeding;
	public AudioClip m_claimQuestAnimator;
	public AudioClip m_finishOrder;
	public AudioClip m_exploreWin;
	public AudioClip m_exploreLose;
	public AudioClip m_exploreResultUI;
	public AudioClip m_btnNext;
	public AudioClip m_levelUpOk;
	public AudioClip m_getNewDino;
	public AudioClip m_foodFly;
	public AudioClip m_bath;

	/// <summary>
	/// Bounds, in seconds, of the random gap between bird sounds played by Update.
	/// </summary>
	public float m_minBgSoundTime;
	public float m_maxBgSoundTime;

	/// <summary>
	/// m_bgSource carries background music, m_audioSource plays overlapping one-shots, and
	/// m_loopSource holds one looping clip at a time.
	/// </summary>
	public AudioSource m_bgSource;
	public AudioSource m_audioSource;
	public AudioSource m_loopSource;

	/// <summary>
	/// m_timeSound is the current random gap and m_startTime the Time.time it began; Update
	/// compares their difference each frame.
	/// </summary>
	private float m_timeSound;
	private float m_startTime;

	private static SoundMgr m_instace;
	public static SoundMgr instace { get { return m_instace; } }
	void Awake () {
		m_instace = this;
	}

	void Start () {
		// With min 10 and max 30, the first bird sound comes after a gap in that range, e.g. 17.3
		// seconds after Start.
		m_timeSound = UnityEngine.Random.Range (m_minBgSoundTime, m_maxBgSoundTime);
		m_startTime = Time.time;
	}

	/// <summary>
	/// Returns a random clip for the type, or null when nothing is assigned; PlaySound skips
	/// playback on null.
	/// </summary>
	private AudioClip GetAudioClip(SoundType sdType) {
		// A fresh list per call lets the single-clip cases add to it without touching inspector
		// lists; the list cases replace it with the field itself.
		List<AudioClip> tmpList = new List<AudioClip> ();
		switch (sdType) {
		case SoundType.CollectCoins:
			tmpList = m_collectCoins;
			break;

		case SoundType.CollectBubbles:
			tmpList = m_collectBubbles;
			break;

		case SoundType.CollectItem:
			tmpList = m_collectItems;
			break;

		case SoundType.CollectStamina:
			tmpList = m_collectStamina;
			break;

		case SoundType.Attack:
			tmpList = m_attack;
			break;

		case SoundType.Evolve:
			tmpList = m_evolve;
			break;

		case SoundType.CrossGrass:
			tmpList = m_crossGrass;
			break;

		case SoundType.Dash:
			tmpList = m_dash;
			break;

		case SoundType.DropCoin:
			tmpList = m_dropCoin;
			break;

		case SoundType.FarmBgSound:
			tmpList = m_farmBgSounds;
			break;

		case SoundType.ExploreBgSound:
			tmpList = m_exploreBgSound;
			break;

		case SoundType.BirdSound:
			tmpList = m_birdSounds;
			break;

		// A null clip field still gives a one-element list, so the pick returns null and PlaySound
		// stays silent.
		case SoundType.BuildingLevelUp:
			tmpList.Add (m_buildingLevelUp);
			break;

		case SoundType.PlayerLevelUp:
			tmpList.Add (m_playerLevelUp);
			break;

		case SoundType.FarmCenterCollectCoin:
			tmpList.Add (m_farmCenterCollectCoin);
			break;

		case SoundType.HabitatCollectBubble:
			tmpList.Add (m_habitatCollectBubble);
			break;

		case SoundType.DragBuildingInBuildingList:
			tmpList.Add (m_dragBuildingInBuildingList);
			break;

		case SoundType.ConfirmMoveBuilding:
			tmpList.Add (m_confirmMoveBuilding);
			break;

		case SoundType.HarvestCrop:
			tmpList.Add (m_harvestCrop);
			break;

		case SoundType.LongPressBuilding:
			tmpList.Add (m_longPressBuilding);
			break;

		case SoundType.DinoLevelUp:
			tmpList.Add (m_dinoLevelUp);
			break;

		case SoundType.ClaimQuest:
			tmpList.Add (m_claimQuest);
			break;

		case SoundType.OpenUI:
			tmpList.Add (m_openUI);
			break;

		case SoundType.CloseUI:
			tmpList.Add (m_closeUI);
			break;

		case SoundType.ClickQuestType:
			tmpList.Add (m_clickQuestType);
			break;

		case SoundType.FinishOrderItem:
			tmpList.Add (m_finishOrderItem);
			break;

		case SoundType.Sell:
			tmpList.Add (m_sell);
			break;

		case SoundType.FlyToBarn:
			tmpList.Add (m_flyToBarn);
			break;

		case SoundType.CropRipen:
			tmpList.Add (m_cropRipen);
			break;

		case SoundType.FeedDino:
			tmpList.Add (m_feedDino);
			break;

		case SoundType.ClickTalkItem:
			tmpList.Add (m_clickTalkItem);
			break;

		case SoundType.DragFastFoodItem:
			tmpList.Add (m_dragFastFoodItem);
			break;

		case SoundType.FinishActivity:
			tmpList.Add (m_finishActivity);
			break;

		case SoundType.ClickBuildingLevelUp:
			tmpList.Add (m_clickBuildingLevelUp);
			break;

		case SoundType.ClickExplore:
			tmpList.Add (m_clickExplore);
			break;

		case SoundType.ClickCommonButton:
			tmpList.Add (m_clickCommonButton);
			break;

		case SoundType.GetNewMemo:
			tmpList.Add (m_getNewMemo);
			break;

		case SoundType.CollectMemoReward:
			tmpList.Add (m_collectMemoReward);
			break;

		case SoundType.ClickBreeding:
			tmpList.Add (m_clickBreeding);
			break;

		case SoundType.ClaimQuestAnimator:
			tmpList.Add (m_claimQuestAnimator);
			break;

		case SoundType.FinishOrder:
			tmpList.Add (m_finishOrder);
			break;
		case SoundType.ExploreWin:
			tmpList.Add (m_exploreWin);
			break;

		case SoundType.ExploreLose:
			tmpList.Add (m_exploreLose);
			break;

		case SoundType.ExploreResultUI:
			tmpList.Add (m_exploreResultUI);
			break;

		case SoundType.ButtonNext:
			tmpList.Add (m_btnNext);
			break;

		case SoundType.LevelUpOK:
			tmpList.Add (m_levelUpOk);
			break;

		case SoundType.GetNewDino:
			tmpList.Add (m_getNewDino);
			break;

		case SoundType.FoodFly:
			tmpList.Add (m_foodFly);
			break;

		case SoundType.Bath:
			tmpList.Add(m_bath);
			break;
		}
		// Covers unassigned list fields and types with no case here, which leave the list empty;
		// the int Random.Range excludes its maximum, so Count 3 yields index 0, 1 or 2.
		if (tmpList != null && tmpList.Count > 0) {
			int tmpNum = UnityEngine.Random.Range (0, tmpList.Count);
			return tmpList [tmpNum];
		} else {
			return null;
		}
	}

	/// <summary>
	/// A looping request replaces whatever m_loopSource was playing; one-shots overlap freely on
	/// m_audioSource.
	/// </summary>
	public void PlaySound(SoundType soundType, bool loop = false){
		AudioClip audioClip = GetAudioClip (soundType);
		if (audioClip != null) {
			if (loop) {
				m_loopSource.clip = audioClip;
				m_loopSource.Play ();
			} else {
				m_audioSource.PlayOneShot (audioClip);
			}
		}
	}

	/// <summary>
	/// Only the looping source stops; one-shots and background keep playing.
	/// </summary>
	public void StopLoopSound(){
		m_loopSource.Stop ();
	}

	void Update () {
		// E.g. with m_timeSound 12, once 12 seconds pass since m_startTime a bird sound plays and
		// a new gap and start time are drawn.
		if (Time.time - m_startTime > m_timeSound) {
			PlaySound (SoundType.BirdSound);
			m_timeSound = UnityEngine.Random.Range (m_minBgSoundTime, m_maxBgSoundTime);
			m_startTime = Time.time;
		}
	}

	public void PlayBgMusic(){
		// Stops the background source first, then plays the explore or farm variant once, chosen
		// by Core's current game location.
		m_bgSource.Stop ();
		if (Core.Instance.gameLocation == Farmland.Data.GameLocation.Explore) {
			m_bgSource.PlayOneShot (GetAudioClip (SoundType.ExploreBgSound));
		} else {
			m_bgSource.PlayOneShot (GetAudioClip (SoundType.FarmBgSound));
		}

	}



}
