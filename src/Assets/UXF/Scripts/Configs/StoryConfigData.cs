/*
 * Dialogue record whose GetStoryDatas turns its parallel id lists into localized StoryData
 * entries.
 */
using System.Collections.Generic;
using Farmland;
using Farmland.Data;
using DBExtension;
using UnityEngine;
/// <summary>
/// 由于是string，这里使用的是localization id 最后需要调用Localization方法 
/// </summary>
[Table(Table = "dialogue")]
public class StoryConfigData {
	[Key]
	public int id;
	public List<string> story;
	public List<int> emotionIndex;
	public List<string> roleName;

	public List<StoryData> GetStoryDatas()
	{
		List<StoryData> temp = new List<StoryData>(); 
		// Loops over the length of story and indexes roleName and emotionIndex at the same
		// position, so both must be at least as long as story; each call builds a new list.
		for (int i = 0; i < story.Count; i++)
		{
			StoryData tempStoryData = new StoryData ();
			tempStoryData.m_strStory = Singleton<LocalizationMgr>.Instance.GetString(story [i]);
			tempStoryData.m_strName = Singleton<LocalizationMgr>.Instance.GetString(roleName[i]);
			tempStoryData.m_emotionIndex = emotionIndex [i];
			temp.Add(tempStoryData);
		}
		return temp;
	}
}
