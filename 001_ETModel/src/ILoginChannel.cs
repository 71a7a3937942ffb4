namespace ETModel
{
    /// <summary>
    /// A login channel (an SDK's accounts, under the channel code of their account keys,
    /// ChannelHelper): it checks a login on the login server (null: accepted, else the error key;
    /// it leaves the account's data under "_user" of the login's args), logs a user in from its
    /// data, and is told when a player of its accounts enters and leaves a game server.
    /// </summary>
    public interface ILoginChannel
    {
        ETTask<string> CheckLogin(string account, int distId, DData args);

        ETTask<DData> Login(DData data);

        void ReportLogin(Player player);

        void ReportLogout(Player player);
    }
}
