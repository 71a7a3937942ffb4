using ETModel;

namespace ETHotfix
{
    public static partial class LogUtil
    {
        /// <summary>
        /// A player's session entering (enter, login again, replace) or leaving, with how it came.
        /// </summary>
        public static void LogLogin(Player player, LoginState state)
        {
            Write("login", player.Role, $"{state} connected {player.IsConnected}");
        }

        /// <summary>
        /// The rebate (RebateConfig row) paid to the role.
        /// </summary>
        public static void LogRebate(Role role, int id)
        {
            Write("rebate", role, $"{id}");
        }
    }
}
