using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A new ladder season (LadderComponentSystem.ResetTeams pushes it to every team's role): the role takes its team's new score.
    /// Not LadderComponent.Sync, which takes it only for a role joined in the season the ladder is in, and this role's is the last.
    /// </summary>
    public class PushLadderSeason : IPushHandler
    {
        public override string Name => "PushLadderSeason";

        public override async ETTask Run(Role role, DData args)
        {
            LadderTeamData team = LadderComponent.Instance.GetTeam(role.ActorId);
            if (team != null)
            {
                role.LadderInfo.Score = team.Score;
            }
            await ETTask.CompletedTask;
        }
    }
}
