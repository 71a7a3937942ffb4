/*
 * Forwards a role's info-level log messages to its owning Player.
 */
namespace ETModel
{
    public partial class Role
    {
        public void LogInfo(string message)
        {
            this.Player.LogInfo(message);
        }
    }
}
