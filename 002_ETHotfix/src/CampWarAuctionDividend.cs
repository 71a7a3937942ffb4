/*
 * Push handler that marks the role's camp war auction dividend as claimed. A push whose version
 * differs from the role's current camp war version changes nothing.
 */
#nullable enable

namespace ETHotfix
{
    public class CampWarAuctionDividend : ETModel.IPushHandler
    {
        public override string Name => "CampWarAuctionDividend";

        public override async ETModel.ETTask Run(ETModel.Role role, ETModel.DData args)
        {
            var version = args.QueryLong("version");
            if (role.CampWarInfo.Version == version)
            {
                role.CampWarInfo.AuctionDividendClaimed = true;
            }
            await ETModel.ETTask.CompletedTask;
        }
    }
}
