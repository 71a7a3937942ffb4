using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The role was kicked out of its legion (LegionSystem.Kickout pushes it, at once or at the role's next login):
    /// the role leaves the legion ("id") at the kick's time ("ti"), with the calls for help it took along ("aid"),
    /// waiting before it joins another when the legion was active ("p").
    /// </summary>
    public class PushLegionKickout : IPushHandler
    {
        public override string Name => "PushLegionKickout";

        public override async ETTask Run(Role role, DData args)
        {
            role.Legion.OnQuit(args.QueryString("id"), args.QueryLong("ti"), args, args.QueryBoolean("p"));
            await ETTask.CompletedTask;
        }
    }
}
