using ETModel;

namespace ETHotfix
{
    public static partial class RoleSystem
    {
        /// <summary>
        /// The role's activity also counts for its legion: on this server's legion at once, else
        /// sent to the legion's home server (CMD_G2G_LEGION_ACTIVE).
        /// </summary>
        public static void AddLegionActive(this Role self, int amount, string logFrom)
        {
            if (amount <= 0 || !self.Legion.IsJoin) return;

            string guid = self.Legion.Guid;
            Legion legion = SingleComponent<LegionComponent>.Instance?.GetLegion(guid);
            if (legion != null)
            {
                legion.AddActive(self.Guid, amount);
                return;
            }
            Api.Legion.PostZoneDist(guid, IMSGID.CMD_G2G_LEGION_ACTIVE, new DData { { "legion", guid }, { "role", self.Guid }, { "value", amount } });
        }

        /// <summary>
        /// The role came online or went offline: its member in its legion of this server takes the
        /// figure's online and offline times, which the legion's offline checks read.
        /// </summary>
        public static void SyncLegionTimes(this Role self)
        {
            LegionMember member = SingleComponent<LegionComponent>.Instance?.GetLegion(self.Legion.Guid)?.GetMember(self.Guid);
            if (member == null) return;
            member.LastOnlineTime = self.Figure.LastOnlineTime;
            member.LastOfflineTime = self.Figure.LastOfflineTime;
        }
    }
}
