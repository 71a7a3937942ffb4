using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The player's async events: Publish awaits every [AsyncEvent] handler of the event
    /// (AAsyncEvent&lt;AsyncEvent.X&gt;) one after another.
    /// </summary>
    public static class AsyncEvent
    {
        /// <summary>
        /// A role comes into the world (its first action after loading or logging in).
        /// </summary>
        public class EnterWorld
        {
            public Role Role;

            public static ETTask Publish(Role role)
            {
                return Game.EventSystem.RunAsync(new EnterWorld { Role = role });
            }
        }

        /// <summary>
        /// A role leaves the world (its session goes).
        /// </summary>
        public class LeaveWorld
        {
            public Role Role;

            public static ETTask Publish(Role role)
            {
                return Game.EventSystem.RunAsync(new LeaveWorld { Role = role });
            }
        }

        /// <summary>
        /// A player's heartbeat (Player.TryTriggerHeartBeat).
        /// </summary>
        public class HeartBeat
        {
            public Player Player;

            public static ETTask Publish(Player player)
            {
                return Game.EventSystem.RunAsync(new HeartBeat { Player = player });
            }
        }
    }
}
