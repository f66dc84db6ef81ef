/*
 * Tracks the daily login reward and the cumulative login-day rewards. Login reads day info and the
 * reward config, sorts rewards by day, re-subscribes the level-up handler and, when the player's
 * level allows it and today's reward is unclaimed, opens the daily reward UI once the homeland
 * finishes loading. The request methods send network calls whose responses grant items through
 * PlayerMgr and then update local state before the caller's callback runs.
 */
using ExtensionMethods;
using Farmland.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

public class DailyRewardMgr : Singleton<DailyRewardMgr> {
	public class _DayInfo {
		[JsonProperty("days")]
		public int days;
		[JsonProperty("gots")]
		public int[] gots;
	}

	public class _SingleRewardInfo {
		[JsonProperty("day")]
		public int day;
		[JsonProperty("rewards")]
		public Dictionary<string, int> itemDict;
	}

	public _DayInfo DayInfo {
		get;
		set;
	}

	public List<_SingleRewardInfo> RewardList {
		get;
		set;
	}

	public int DrawCounter {
		get;
		set;
	}

	public void OnLoginSuc (JObject data) {
		DayInfo = data ["loginDaysInfo"].ToObject<_DayInfo> ();
		Dictionary<string, _SingleRewardInfo> cfgDict = data ["accConfig"].ToObject<Dictionary<string, _SingleRewardInfo>> ();
		RewardList = cfgDict.Values.ToList<_SingleRewardInfo> ();
		RewardList.Sort (delegate(_SingleRewardInfo A, _SingleRewardInfo B) {
			return A.day.CompareTo (B.day);
		});
		// Detaching before attaching keeps repeated logins from registering the handler twice.
		Singleton<MsgMgr>.Instance.Detach (MsgType.OnLevelUp_ShowDailyReward, ShowDailyReward);
		Singleton<MsgMgr>.Instance.Attach (MsgType.OnLevelUp_ShowDailyReward, ShowDailyReward);
		if (PlayerMgr.Instance.playerInfo.m_level >= ConfigDataMgr.Instance.dailyRewardUnlockLevel && _CheckDailyRewardAvailable()) {
			// Declared null first so the delegate can refer to itself and detach, making the UI
			// open only on the first homeland load after login.
			MsgMgr.OnEvent AutoShowDailyRewardFuc = null;
			AutoShowDailyRewardFuc = delegate(object[] foo) {
				Singleton<MsgMgr>.Instance.Detach (MsgType.OnLoadHomelandFinish, AutoShowDailyRewardFuc);
				Singleton<UIMgr>.Instance.OpenUI (UIResource.DailyRewardCurrentUI);
			};
			Singleton<MsgMgr>.Instance.Attach (MsgType.OnLoadHomelandFinish, AutoShowDailyRewardFuc);
		}
	}

	public void RequestDailyReward (Action<string> callback) {
		NetworkingInterface.Instance.SendGainLoginReward (delegate(string s) {
			// Parsing comes before the callback so the callback sees the granted items and updated
			// state.
			_ParseGainDailyReward (s);
			callback.InvokeSafe (s);
		});
	}

	public void RequestCumulativeReward (int dayCount, Action callback) {
		NetworkingInterface.Instance.SendGainLoginDaysReward (dayCount,delegate(string s) {
			_ParseGainCumulativeReward (dayCount, s);
			callback.InvokeSafe ();
		});
	}

	private bool _CheckDailyRewardAvailable()
	{
		var val = DailyEventMgr.Instance.GetDailyEventVal(DailyEventMgr.DailyEventType.DailyLogin);
		// Anything below 1 counts as unclaimed, including the -1 DailyEventMgr returns when it has
		// no data or no login key.
		if (val < 1)
		{
			return true;
		}

		return false;
	}

	private void ShowDailyReward(params object[] args) {
		if (PlayerMgr.Instance.playerInfo.m_level >= ConfigDataMgr.Instance.dailyRewardUnlockLevel &&
			_CheckDailyRewardAvailable())
		{
			Singleton<UIMgr>.Instance.OpenUI (UIResource.DailyRewardCurrentUI);
		}
	}

	/// <summary>
	/// Each gains key is parsed as an item id, so a non-numeric key makes int.Parse throw. Setting
	/// DailyLogin to 1 afterwards makes _CheckDailyRewardAvailable return false for the rest of the
	/// day's data.
	/// </summary>
	private void _ParseGainDailyReward(string s) {
		JObject json = JsonConvert.DeserializeObject (s) as JObject;
		JToken gainsToken = json ["gains"];
		if (gainsToken != null) {
			var gainInfo = gainsToken.ToObject<Dictionary<string, int>>();
			foreach (var item in gainInfo) {
				PlayerMgr.Instance.GainItemReward (int.Parse(item.Key), item.Value);
			}
		}
		DailyEventMgr.Instance.SetDailyEventVal (DailyEventMgr.DailyEventType.DailyLogin, 1);
	}

	/// <summary>
	/// Creates any new dinosaur, grants the gains entries, then records the day as claimed.
	/// </summary>
	private void _ParseGainCumulativeReward(int day, string s) {
		JObject json = JsonConvert.DeserializeObject (s) as JObject;
		JToken dinoToken = json ["newDinosaur"];
		if (dinoToken != null) {
			DinosaurDataMgr.Instance.ParseDinoData (dinoToken);
		}
		JToken gainsToken = json ["gains"];
		if (gainsToken != null) {
			Dictionary<string, int> reward = gainsToken.ToObject<Dictionary<string, int>>();
			if (reward != null) {
				foreach (var the in reward) {
					PlayerMgr.Instance.GainItemReward (int.Parse (the.Key), the.Value);
				}
			}
		}
		
		// Arrays have fixed length, so the day is appended through a list copy; repeated days are
		// not checked.
		List<int> enumerable = DayInfo.gots.ToList<int> ();
		enumerable.Add (day);
		DayInfo.gots = enumerable.ToArray ();
	}
}
