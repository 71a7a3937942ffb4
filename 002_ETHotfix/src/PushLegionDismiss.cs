using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The role's legion was dissolved (LegionSystem's Dismiss pushes it to each member, at once or at the role's next login):
    /// the role leaves the legion ("id") with the calls for help it took along ("aid"), with no wait before it joins another.
    /// </summary>
    public class PushLegionDismiss : IPushHandler
    {
        public override string Name => "PushLegionDismiss";

        public override async ETTask Run(Role role, DData args)
        {
            role.Legion.OnQuit(args.QueryString("id"), args.QueryLong("ti"), args, false);
            await ETTask.CompletedTask;
        }
    }
}
