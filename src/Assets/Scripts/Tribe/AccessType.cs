/// <summary>
/// 部落准入方式（tribe.accessType：0 开放，1 需审核；TribeInfoUI 以 0 为 "Open"）
/// </summary>
public enum AccessType
{
    Open = 0,
    Deny = 1
}
