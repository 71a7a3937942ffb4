using ETModel;

namespace ETHotfix
{
    public static partial class RoleSystem
    {
        /// <summary>
        /// 发送军团信息: the role's legion (this server's or the zone's copy) as the client loads it;
        /// nothing when the role is in none.
        /// </summary>
        public static void LoadLegion(this Role self)
        {
            if (!self.Legion.IsJoin)
            {
                return;
            }
            Legion legion = SingleComponent<LegionComponent>.Instance?.GetZoneLegion(self.Legion.Guid);
            if (legion == null)
            {
                return;
            }
            self.SendMessage(MSGID.MSG_LEGION_LOAD_DATA, legion.ExportToReplica(false));
        }

        /// <summary>
        /// 订阅当前所在的世界: the server world's data as the client loads it.
        /// </summary>
        public static void LoadWorld(this Role self)
        {
            self.SendMessage(MSGID.MSG_WORLD_LOAD_DATA, GameWorld.I.ExportToDbase());
        }
    }
}
