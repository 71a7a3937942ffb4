using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The analytics events (ThinkingData). The analytics client sends nothing here, so each event
    /// is written to the event log under "ta", with the role and its values, as LogUtil writes its lines.
    /// </summary>
    public static class TA
    {
        private static void Track(Role role, string eventName, string text)
        {
            Log.Event("ta", $"{role?.Guid} {eventName} {text}");
        }

        /// <summary>
        /// 收藏品石碑节点激活 (the map and the node's type)
        /// </summary>
        public static void LogCollectionSteleActive(Role role, int map, int type)
        {
            Track(role, "collection_stele_active", $"map {map} type {type}");
        }

        /// <summary>
        /// 收藏品石碑重置 (from this map on)
        /// </summary>
        public static void LogCollectionSteleReset(Role role, int map)
        {
            Track(role, "collection_stele_reset", $"map {map}");
        }

        /// <summary>
        /// 共鸣圣物上下 (the holy item put on and the one taken off; 0 for none)
        /// </summary>
        public static void LogResonateHolySet(Role role, int up, int down)
        {
            Track(role, "resonate_holy_set", $"up {up} down {down}");
        }
    }
}
