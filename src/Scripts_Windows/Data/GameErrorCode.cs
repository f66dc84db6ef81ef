/*
 * Error codes grouped by feature: tribe at 120xxx, team at 130xxx and 131xxx, survival at 90xxx
 * and player naming at 50xxx. Every value is explicit, so declaration order carries no meaning.
 */
namespace Farmland.Data
{
        /// <summary>
        ///  异常错误码
        ///</summary>
        public enum GameErrorCode
        {
                    TribeKick_MemberInTeam = 120015,             //队长踢出的成员在队伍中
                  TeamCreate_CreatedTeam = 130001,             //已创建队伍不能再次创建
                 TeamFind_NotFound = 130002,             //没有找到指定的队伍
                    TeamOprate_NotMember = 130003,             //不是队伍成员
                    TeamJoin_InTeam = 130004,             //已加入其他队伍
                    TeamJoin_MemberFull = 130005,             //队伍人数已满
                    TeamJoin_TeamStart = 130006,             //团队已经开始不能加入队伍
                    TeamShow_NotBegan = 130007,             //团队还没开始不能显示活动信息
                    TeamJoin_PrivateTeam = 130008,             //队伍是非公开队伍不能加入
                    TeamJoin_OpenTeam = 130009,             //队伍是公开队伍不需要邀请加入
                    TeamJoin_TeamDismiss = 130010,             //队伍已解散不能加入
                  TeamOprate_NotLeader = 130011,             //不是队长不能操作
                   /// <summary>
                   /// From here the team codes continue in the 131xxx range rather than 130xxx, so
                   /// grouping team errors by numeric range must include both ranges.
                   /// </summary>
                   TeamInviteOprate_NotFoundInvite = 131012,             //没有找到指定的邀请
                    TeamKick_KickSelf = 131013,             //自己不能踢自己
                  TeamInvite_InviteSelf = 131014,             //邀请自己加入
                Survival_Tag_Change = 90104,
                    PlayerRename_Repetition = 50006,             //昵称已存在
                    }
}
