namespace ETModel
{
    /// <summary>
    /// The web admin commands of the loaded code, run by name: as the root user (no checks) or as
    /// a user (permission, frequency and audit); and the timed tasks.
    /// </summary>
    public interface IWebAdminApi
    {
        ETTask<DData> Execute(string cmd, DData args);

        ETTask<DData> Execute(AdminUser user, string cmd, DData args);

        /// <summary>
        /// Runs a timed task that is due, without waiting for it.
        /// </summary>
        void Execute(AdminTask task);
    }
}
