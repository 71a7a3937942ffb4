/*
 * Packs the arguments of role messages, notices, confirms, options, pushes, mails, log records,
 * horns and role queries into DData objects, each call passing keys and values in alternation. The
 * builders only shape data and check nothing, so a null args or content goes in as it is.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The arguments of the server-to-server role messages (70xx), in the fields their game-server
    /// handlers read: "role" is the actor id, "list" the text arguments.
    /// </summary>
    public static class MsgArgs
    {
        public static DData BuildMessageArgs(long actorId, ushort msgId, DData args)
        {
            return new DData("role", actorId, "id", msgId, "data", args);
        }

        /// <summary>
        /// This gives the same keys as the three-argument BuildConfirmArgs below, so a notice and a
        /// plain confirm differ only in the message that carries them.
        /// </summary>
        public static DData BuildNoticeArgs(long actorId, string content, object[] msgArgs)
        {
            return new DData("role", actorId, "content", content, "list", msgArgs);
        }

        public static DData BuildConfirmArgs(long actorId, string content, object[] msgArgs)
        {
            return new DData("role", actorId, "content", content, "list", msgArgs);
        }

        /// <summary>
        /// This has the same shape as BuildOptionArgs, with id and data travelling next to content
        /// and list.
        /// </summary>
        public static DData BuildConfirmArgs(long actorId, int id, DData args, string content, object[] msgArgs)
        {
            return new DData("role", actorId, "id", id, "data", args, "content", content, "list", msgArgs);
        }

        public static DData BuildOptionArgs(long actorId, int id, DData args, string content, object[] msgArgs)
        {
            return new DData("role", actorId, "id", id, "data", args, "content", content, "list", msgArgs);
        }

        /// <summary>
        /// Here "role" holds a string guid, not the long actor id the builders above put there. The
        /// value under that key is therefore a string for pushes and mails and a long elsewhere.
        /// </summary>
        public static DData BuildPushArgs(string guid, string type, DData args)
        {
            return new DData("role", guid, "type", type, "args", args);
        }

        public static DData BuildMailArgs(string guid, DData mail)
        {
            return new DData("role", guid, "mail", mail);
        }

        public static DData BuildLogRecordSendArgs(string type, long actorId, object[] args)
        {
            return new DData("type", type, "role", actorId, "list", args);
        }

        /// <summary>
        /// The overload without an actor id leaves "role" out entirely rather than writing 0.
        /// </summary>
        public static DData BuildLogRecordSendArgs(string type, object[] args)
        {
            return new DData("type", type, "list", args);
        }

        /// <summary>
        /// keepVersion goes under "version" as a bool.
        /// </summary>
        public static DData BuildLogRecordClearArgs(string type, long actorId, bool keepVersion)
        {
            return new DData("type", type, "role", actorId, "version", keepVersion);
        }

        /// <summary>
        /// The horn type is stored as its int value, as is the team type in BuildTeamArgs.
        /// </summary>
        public static DData BuildHornArgs(HornType type, long actorId, object[] args)
        {
            return new DData("type", (int) type, "role", actorId, "list", args);
        }

        public static DData BuildHornArgs(HornType type, object[] args)
        {
            return new DData("type", (int) type, "list", args);
        }

        public static DData BuildRoleInfoArgs(long actorId, int type)
        {
            return new DData("role", actorId, "type", type);
        }

        public static DData BuildRoleDuelArgs(long actorId)
        {
            return new DData("role", actorId);
        }

        public static DData BuildTeamArgs(long actorId, TeamType teamType)
        {
            return new DData("role", actorId, "type", (int) teamType);
        }

        public static DData BuildAttrArgs(long actorId, int key)
        {
            return new DData("role", actorId, "key", key);
        }
    }
}
