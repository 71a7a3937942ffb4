using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// What a cross server sends to the game servers of its dists for their players.
    /// </summary>
    public static class CrossServerComponentSystem
    {
        /// <summary>
        /// A bullet chat of the role (from its dist) to every dist: the room of the kind (its
        /// number: CrossMsgType.BulletCupVote is BulletChatRoom.ZoneDestinyArenaCup), the chat's
        /// type, round (Screen), text and count (Payload); sent as a player's is ("c", "dist").
        /// </summary>
        public static void SendBulletChat(this CrossServerComponent self, string role, string name, int dist, CrossMsgType type,
            int round, int chatType, string message, int num)
        {
            BulletChat chat = new BulletChat
            {
                Id = IdGenerater.GenerateId(),
                Room = (int)type,
                Screen = round,
                Type = chatType,
                Message = message ?? "",
                Payload = num,
                Dist = dist,
                ActorId = string.IsNullOrEmpty(role) ? 0 : role.UID(),
                Name = name ?? "",
            };
            Api.Zone.PostDists(IMSGID.MSG_G2G_CROSS_BULLET_CHAT, new DData { ["c"] = chat, ["dist"] = dist });
        }

        /// <summary>
        /// Has every dist push the message (msgId) with the data to its players in the kind's room.
        /// </summary>
        public static void BroadcastBullet(this CrossServerComponent self, CrossMsgType type, ushort msgId, DData data)
        {
            Api.Zone.PostDists(IMSGID.MSG_G2G_CROSS_BULLET_BROADCAST, new DData("room", (int)type, "msg", msgId, "data", data));
        }
    }
}
