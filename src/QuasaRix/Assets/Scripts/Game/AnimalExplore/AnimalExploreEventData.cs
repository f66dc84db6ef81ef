/// <summary>
/// 动物探险中的事件数据
/// </summary>
public class AnimalExploreEventData
{
    public bool m_dieDuringExplore;                 //探险期间是否死亡
    public int m_exploreStar;                       //探险掉落星级
    public bool m_hurtDuringExplore;                //探险期间是否受伤
}
