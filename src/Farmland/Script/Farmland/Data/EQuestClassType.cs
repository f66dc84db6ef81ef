/// <summary>
/// 任务分类（questList.classType：1 普通任务，QuestMgr 只取 1；每日任务为 2）
/// </summary>
public enum EQuestClassType
{
    Common = 1
}
