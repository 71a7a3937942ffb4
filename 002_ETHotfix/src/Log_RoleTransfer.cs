namespace ETHotfix
{
    /// <summary>
    /// The login server's log of a role moved from one account to another on a dist: one event line.
    /// </summary>
    public class Log_RoleTransfer : LogBase<Log_RoleTransfer>
    {
        public void Log(string account, string newAccount, string role, int distId)
        {
            ETModel.Log.Event("roleTransfer", $"{account} -> {newAccount} {role} dist {distId}");
        }
    }
}
