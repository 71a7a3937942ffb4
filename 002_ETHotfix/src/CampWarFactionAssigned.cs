/*
 * Push handler that stores the pushed faction id on the role's camp war info. A push whose version
 * differs from the role's current camp war version is ignored without a log.
 */
#nullable enable

namespace ETHotfix
{
    public class CampWarFactionAssigned : ETModel.IPushHandler
    {
        public override string Name => "CampWarFactionAssigned";

        public override async ETModel.ETTask Run(ETModel.Role role, ETModel.DData args)
        {
            var version = args.QueryLong("version");
            if (role.CampWarInfo.Version == version)
            {
                role.CampWarInfo.FactionId = args.QueryInt("faction");
            }
            await ETModel.ETTask.CompletedTask;
        }
    }
}
