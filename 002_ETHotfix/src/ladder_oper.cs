/*
 * Handles ladder GM commands for one player by "type": it sets the role's team score through the
 * ladder component, grants item class 1217 or 1006 in the given amount, drops rank 9 through the
 * rank API, or clears yesterday's worship records in the game world. Unknown types do nothing, and
 * every path returns success.
 */
namespace ETHotfix
{
    using ETModel;
    
    /// <summary>
    /// 天梯
    /// </summary>
    public class ladder_oper : IGMCommand
    {
        public override ETTask<DData> Handle(Player player, DData args)
        {
            string type = args.QueryString("type");
            switch (type)
            {
                case "set_score":
                    {
                        LadderComponentSystem.SetTeamScore(LadderComponent.Instance, player.Role, args.QueryInt("value"));
                    }
                    break;
                case "ticket":
                    player.GiveBonus(1217, args.QueryInt("value"), "GM");
                    break;
                case "coin":
                    player.GiveBonus(1006, args.QueryInt("value"), "GM");
                    break;
                case "del":
                    Api.Rank.Drop(9);
                    break;
                case "resetworship"://重置竞技场膜拜记录
                    GameWorldSystem.ClearYesterdayLadderRecord(GameWorld.I);
                    break;
            }
            return ResponseUtil.SuccessTask();
        }
    }
}
