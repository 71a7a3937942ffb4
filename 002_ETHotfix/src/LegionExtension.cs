using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The work on a legion that reaches its members.
    /// </summary>
    public static partial class LegionExtension
    {
        /// <summary>
        /// Sends the message to the legion's members online here, and (inner message 7231) to the
        /// other servers its members come from, which send it to theirs.
        /// </summary>
        public static void Broadcast(this Legion self, ushort msgId, DData data)
        {
            self.SendLocalMembers(msgId, data);
            foreach (int dist in self.Members.OtherDists)
            {
                InnerCommand.Post(dist, 7231, new DData { { "legion", self.Guid }, { "id", msgId }, { "data", data } });
            }
        }

        /// <summary>
        /// Sends the message to the legion's members of this server that are online.
        /// </summary>
        public static void SendLocalMembers(this Legion self, ushort msgId, DData data)
        {
            var members = self.Members.GetDistMembers(App.DistId);
            if (members == null) return;

            var players = SingleComponent<PlayerComponent>.Instance;
            foreach (var guid in members)
            {
                players?.Get(guid)?.SendMessage(msgId, data);
            }
        }
    }
}
