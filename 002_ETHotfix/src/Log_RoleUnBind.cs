namespace ETHotfix
{
    /// <summary>
    /// The login server's log of a role taken off its account on a dist: one event line.
    /// </summary>
    public class Log_RoleUnBind : LogBase<Log_RoleUnBind>
    {
        public void Log(string account, string role, int distId)
        {
            ETModel.Log.Event("roleUnbind", $"{account} {role} dist {distId}");
        }
    }
}
