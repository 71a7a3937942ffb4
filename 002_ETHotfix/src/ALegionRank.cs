/*
 * Ranks legions instead of roles. Any positive score qualifies, without the base class's unlock
 * check. Display data comes from legion figures, filled in synchronously before an
 * already-completed task is awaited.
 */
namespace ETHotfix
{
    public abstract class ALegionRank : ARankHandler
    {
        protected override bool CheckRule(ETModel.Role role, int subType, long score, long rankDate, long joinTime)
        {
            return score > 0;
        }

        protected override void Resolve(ETModel.RankMember member, ETModel.DData figure)
        {
            // Both ResolveAsync overloads below fill members through here: name, icon and legion
            // level from the figure.
            member.Name = figure.QueryString("name");
            member.Icon = figure.QueryInt("icon");
            member.LegionLevel = figure.QueryInt("level");
        }

        public override async ETModel.ETTask ResolveAsync(int subType, ETModel.RankMember member)
        {
            ETModel.DData figure = Api.Legion.GetFigure(member.Guid);
            if (figure != null)
            {
                Resolve(member, figure);
            }
            await ETModel.ETTask.CompletedTask;
        }

        public override async ETModel.ETTask ResolveAsync(int subType, ETModel.RankMember[] members)
        {
            Api.Legion.Resolve(members, Selector, Resolve);
            await ETModel.ETTask.CompletedTask;
        }
    }
}
