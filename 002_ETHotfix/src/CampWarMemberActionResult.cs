/*
 * Push handler that folds one batch of a member's camp war action results into the role's
 * counters. It grants any earned honor as an item and adds it to HonorGained. Results for another
 * season version are dropped with a warning.
 */
#nullable enable

namespace ETHotfix
{
    public class CampWarMemberActionResult : ETModel.IPushHandler
    {
        public override string Name => "CampWarMemberActionResult";

        public override async ETModel.ETTask Run(ETModel.Role role, ETModel.DData args)
        {
            var version = args.QueryLong("version");
            if (role.CampWarInfo.Version != version)
            {
                ETModel.Log.Warning($"余烬纷争成员行为结果赛季不匹配，玩家:{role.Guid}，当前:{role.CampWarInfo.Version}，结果:{version}");
                return;
            }
            // Counts are added, not assigned, so each push adds its deltas on top of earlier ones.
            role.CampWarInfo.AttackTokenUsed += args.QueryInt("p1");
            role.CampWarInfo.MoveTokenUsed += args.QueryInt("p2");
            role.CampWarInfo.AttackTimes += args.QueryInt("p3");
            role.CampWarInfo.OccupyCityCount += args.QueryInt("p5");
            // Honor is read from p4 while the occupied city count uses p5. Non-positive honor
            // grants no item and leaves HonorGained unchanged.
            var honor = args.QueryInt("p4");
            if (honor > 0)
            {
                role.AddItem(7060, honor, "余烬纷争", 1);
                role.CampWarInfo.HonorGained += honor;
            }
            await ETModel.ETTask.CompletedTask;
        }
    }
}
