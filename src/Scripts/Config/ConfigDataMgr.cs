/*
 * Holds game settings copied from the login response's "config" object, plus clock helpers that
 * check those settings against a server-adjusted local time. OnLoginSuc must run before the
 * explore checks can give meaningful results. SetDay must run before NextDay,
 * CheckTeamExploreStart or GetTime, because it sets both timeOffset and the day baseline. Each
 * helper rebuilds the same adjusted "now" from the local clock minus timeOffset.
 */
using System;
using System.Collections.Generic;
using Farmland.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class ConfigDataMgr : Singleton<ConfigDataMgr>
{
	public int staminaRecoverTime; // 恢复体力时间

	public int tribeMaxMembersSize; // 部落人数上限
	public int tribeMaxNameCharSize; // 部落名字字数
	public int tribeMaxDescCharSize; // 部落简介字数
	public int tribeJoinPlayerLevel; // 加入部落玩家等级
	public KeyValuePair<int, int> tribeCreateCosts; // 创建部落消耗
	public KeyValuePair<int, int> tribeChangeNameCosts; // 修改部落名称消耗
	public int tribeAskForResourceCD; // 请求资源CD
	public int tribeAskForBlueprintPieceCD; // 请求蓝图碎片CD

	public int convoyMinPlayerLevel;    // 商队最小玩家等级
	public int convoyStaminaCost;       // 商队体力

	public int altarStaminaCost; // 献祭祭坛消耗体力
	public int teamExploreStart; // 探险开始时间

	public int teamExploreDuration; // 探险持续时间

	public int exploreTeamDuration; // 探险队有效时长

	public int exploreMinStamina; // 探险需要的最低体力

	public int dailyRewardUnlockLevel; //设置开启启动奖励玩家最低等级
	public int nameLength; //设置玩家名字的最大长度
	/// <summary>
	/// Seconds by which the local clock runs ahead of PlayerMgr's UtcTime, truncated to whole
	/// seconds; each time helper subtracts it.
	/// </summary>
	public int timeOffset;
	/// <summary>
	/// Day of year last seen; NextDay compares the adjusted date against it.
	/// </summary>
	private int day;

	public void OnLoginSuc(JObject strResp)
	{
		var config = strResp["config"];
		// Every key is required: a missing key makes ToString throw, and a non-integer value makes
		// int.Parse throw, which stops all later fields from loading.
		tribeMaxMembersSize = int.Parse(config["tribeMaxMembersSize"].ToString());
		tribeMaxNameCharSize = int.Parse(config["tribeMaxNameCharSize"].ToString());
		tribeMaxDescCharSize = int.Parse(config["tribeMaxDescCharSize"].ToString());
		tribeJoinPlayerLevel = int.Parse(config["tribeJoinPlayerLevel"].ToString());
		var tribeCreateCostsJson = JsonConvert.DeserializeObject<Dictionary<string, int>>(config["tribeCreateCosts"].ToString());
		// Each entry overwrites the field, so only the last pair enumerated is kept; an empty
		// object leaves the previous value unchanged.
		foreach (var item in tribeCreateCostsJson)
		{
			tribeCreateCosts = new KeyValuePair<int, int>(int.Parse(item.Key), item.Value);
		}
		var tribeChangeNameCostsJson = JsonConvert.DeserializeObject<Dictionary<string, int>>(config["tribeChangeNameCosts"].ToString());
		foreach (var item in tribeChangeNameCostsJson)
		{
			tribeChangeNameCosts = new KeyValuePair<int, int>(int.Parse(item.Key), item.Value);
		}
		tribeAskForResourceCD = int.Parse(config["tribeAskForResourceCD"].ToString());
		tribeAskForBlueprintPieceCD = int.Parse(config["tribeAskForBlueprintPieceCD"].ToString());
		altarStaminaCost = int.Parse(config["altarStaminaCost"].ToString());
		convoyMinPlayerLevel = int.Parse(config["convoyMinPlayerLevel"].ToString());
        convoyStaminaCost = int.Parse(config["convoyStaminaCost"].ToString());
        staminaRecoverTime = int.Parse(config["staminaRecoverTime"].ToString());

		// The config gives hours, stored here as seconds of the day, e.g. 20 becomes 72000,
		// matching the second-of-day values in GetTime.
		teamExploreStart = int.Parse(config["teamExploreStartTime"].ToString()) * 60 * 60;
		teamExploreDuration = int.Parse(config["teamExploreDuration"].ToString());
		exploreTeamDuration = int.Parse(config["teamExploreValidDuration"].ToString());
		exploreMinStamina = int.Parse(config["adventureMinStamina"].ToString());
		dailyRewardUnlockLevel = int.Parse(config["dailyRewardUnlockLevel"].ToString());
		nameLength = int.Parse(config["playerNameMaxChar"].ToString());
    }

	public void SetDay()
	{
		timeOffset = (int)(DateTime.Now - PlayerMgr.Instance.UtcTime).TotalSeconds;
		day = PlayerMgr.Instance.UtcTime.DayOfYear;
    }

	public bool NextDay()
	{
		// Appending seven zeros to the seconds count multiplies it by 10^7, turning seconds into
		// 100-ns TimeSpan ticks, e.g. 5 becomes 50000000.
		var startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
		var curDate = (int)(DateTime.Now - startTime).TotalSeconds;
		var longDate = long.Parse(curDate - timeOffset + "0000000");
		var timeSpan = new TimeSpan(longDate);
		var toNow = startTime.Add(timeSpan);
		var day01 = toNow.DayOfYear;
		// Returns true once per change of day, because the baseline is updated at the same time.
		if (day01 != day)
		{
			day = day01;
			return true;
		}
		return false;
	}

	public bool CheckTeamExploreStart()
	{
		var startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
		var curDate = (int)(DateTime.Now - startTime).TotalSeconds;
		var longDate = long.Parse(curDate - timeOffset + "0000000");
		var timeSpan = new TimeSpan(longDate);
		var toNow = startTime.Add(timeSpan);
		// The start test compares whole hours, while the end test compares seconds of the day,
		// e.g. start 72000 with duration 3600: at 20:30 it gives 20<=20 and 75600>73800, so true;
		// at 21:00:00 it gives false.
		if ((teamExploreStart / 60 / 60) <= toNow.Hour && (teamExploreStart + teamExploreDuration) > (toNow.Hour * 60 + toNow.Minute) * 60 + toNow.Second)
		{
			return true;
		}
		return false;
	}

	public int GetTime()
	{
		var startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
		var curDate = (int)(DateTime.Now - startTime).TotalSeconds;
		var longDate = long.Parse(curDate - timeOffset + "0000000");
		var timeSpan = new TimeSpan(longDate);
		var toNow = startTime.Add(timeSpan);
		var cur = (toNow.Hour * 60 + toNow.Minute) * 60 + toNow.Second;
		var start = teamExploreStart;
		// Before the window it returns the seconds until start; inside the window, the seconds
		// until the end; after it, the seconds until the next day's start, e.g. start 72000, cur
		// 80000 gives 78400.
		if (cur < start)
		{
			return start - cur;
		}
		else if (cur >= start && cur < start + teamExploreDuration)
		{
			return (start + teamExploreDuration) - cur;
		}
		else
		{
			return (start + 24 * 3600) - cur;
		}
	}
}
