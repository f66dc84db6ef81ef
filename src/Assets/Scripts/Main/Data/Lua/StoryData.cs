/// <summary>
/// Plain data holder for one story line: its text, speaker name and emotion index, plus fog near
/// value, fog colour and picture id, which default to -1 or null when the constructor omits them.
/// </summary>
public class StoryData
{
	public int    m_emotionIndex;
	public string m_strStory;
	public string m_strName;
	public string m_fogColor;
	public int    m_fogNear = -1;
	public int    m_picId = -1;

	public StoryData() { }
	public StoryData (string strContent, int idx, string strName, int fog_Near = -1, string c = null, int pid = -1) {
		m_strStory = strContent;
		m_emotionIndex = idx;
		m_strName = strName;
		m_fogNear = fog_Near;
		m_fogColor = c;
		m_picId = pid;
	}
}
