/// <summary>
/// mapWorld.type: the chart of the world plus one (ChapterMgr splits the worlds by type == Chart + 1).
/// </summary>
public enum MapWorldType
{
    Normal = (int)Chart.Common + 1
}
