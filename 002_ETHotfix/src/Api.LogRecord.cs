using ETModel;

namespace ETHotfix
{
    public partial class Api
    {
        /// <summary>
        /// The log records (LogRecordComponent) of a role or of the server: a game server records in its own
        /// component; any other server posts them to the role's game server through its dist
        /// (MSG_G2G_LOG_RECORD 7022, MSG_G2G_CLEAR_LOG_RECORD 7032).
        /// </summary>
        public static class LogRecord
        {
            public static void Send(string type, string guid, params object[] args)
            {
                if (App.AppType.Is(AppType.Game))
                {
                    SingleComponent<LogRecordComponent>.Instance.Record(type, guid, args);
                    return;
                }

                PostDist(guid.UID(), 7022, new DData("type", type, "list", args, "role", guid.UID()));
            }

            public static void SendServer(string type, params object[] args)
            {
                if (!App.AppType.Is(AppType.Game))
                {
                    // A server record has no role whose dist could take it.
                    Log.Warning($"{nameof(SendServer)} of {type} outside a game server");
                    return;
                }

                SingleComponent<LogRecordComponent>.Instance.RecordServer(type, args);
            }

            public static void Clear(string type, string guid, bool keepVersion = false)
            {
                if (App.AppType.Is(AppType.Game))
                {
                    SingleComponent<LogRecordComponent>.Instance.Clear(type, guid, keepVersion);
                    return;
                }

                PostDist(guid.UID(), 7032, new DData("type", type, "version", keepVersion, "role", guid.UID()));
            }

            /// <summary>
            /// A theme draw's record, kept by the "draw" handler (the type is guessed from
            /// LogRecordType.IsDrawRecord).
            /// </summary>
            public static void SendDraw(long actorId, int themeId, long version, int costItem, int costNum, int[] results)
            {
                Send("draw", actorId.UID(), themeId, version, costItem, costNum, results);
            }
        }
    }
}
