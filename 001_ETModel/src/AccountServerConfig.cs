/*
 * Ties account servers to AppType.Account; each account server config answers itself as its
 * AccountServer.
 */
namespace ETModel
{
    /// <summary>
    /// The account servers.
    /// </summary>
    public class AccountServerConfigCategory : AServerConfigCategory<AccountServerConfig>
    {
        public override AppType AppType => AppType.Account;
    }

    public class AccountServerConfig : AServerConfig
    {
        public override AccountServerConfig AccountServer => this;
    }
}
