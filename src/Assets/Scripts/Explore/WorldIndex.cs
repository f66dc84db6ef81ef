/// <summary>
/// Ids of the five worlds of the common chart (mapWorld.id 1..5, ExploreMgr.CurrentWorld), each with its own record list.
/// </summary>
public enum WorldIndex
{
    INDEX_1 = 1,
    INDEX_2,
    INDEX_3,
    INDEX_4,
    INDEX_5
}
