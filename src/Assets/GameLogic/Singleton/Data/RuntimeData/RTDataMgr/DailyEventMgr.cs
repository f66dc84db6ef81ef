/*
 * Keeps per-day counters the server sends at login under dailyEventInfo, keyed by strings that
 * DailyEventType values map to. Before login the getter returns -1 and the setters do nothing; a
 * known type with no stored key also reads -1.
 */
using Farmland.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public class DailyEventMgr : Singleton<DailyEventMgr> {
	public enum DailyEventType{
		DailyLogin,
		DailyBuyEnergyTimes,
	}

	class _RawData{
		[JsonProperty("event")]
		public Dictionary<string, long> eventDict;
	}
		
	/// <summary>
	/// Every enum value needs an entry here or its lookup throws KeyNotFoundException.
	/// </summary>
	private Dictionary<DailyEventType, string> eventKeyDict = new Dictionary<DailyEventType, string> () {
		{DailyEventType.DailyLogin, "login"},
		{DailyEventType.DailyBuyEnergyTimes, "buyEnergyTimes"},
	};
		
	private _RawData eventInfo;
	
	public void OnLoginSuc (JObject data) {
		eventInfo = data ["dailyEventInfo"].ToObject<_RawData> ();
	}
	
	public long GetDailyEventVal (DailyEventType t) {
		if (eventInfo == null) {
			return -1;
		}
		string key = eventKeyDict [t];
		if (eventInfo.eventDict.ContainsKey(key)) {
			return eventInfo.eventDict [key];
		} else {
			return -1;
		}
	}
	
	public void SetDailyEventVal (DailyEventType t, long val) {
		if (eventInfo == null) {
			return;
		}
		string key = eventKeyDict [t];
		// The indexer adds the key if absent, unlike AddDailyEvent.
		eventInfo.eventDict [key] = val;
	}
	
	public void AddDailyEvent (DailyEventType t) {
		if (eventInfo == null) {
			return;
		}
		string key = eventKeyDict [t];
		// Starts the counter at 0; Add throws ArgumentException when the key is already stored.
		eventInfo.eventDict.Add (key, 0);
	}
}
