using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The hive data platform's front end: it keeps the component its load hands it.
    /// </summary>
    public static partial class HA
    {
        private static HiveDataComponent component;

        public static void Load(HiveDataComponent self)
        {
            component = self;
        }

        /// <summary>
        /// Turns on the platform's chat APIs on this node (the REPL's EnableHiveChatApi): the front end
        /// keeps the component, as Load does; the platform itself is outside this program.
        /// </summary>
        public static void InitializeChatApis(HiveDataComponent self)
        {
            component = self;
        }

        /// <summary>
        /// The legion as the records carry it (cocInfo): its guid, name, level, leader and member
        /// count, under the names DA.LogLegion gives them.
        /// </summary>
        public static DData GetLegionInfo(Legion legion)
        {
            return new DData("cocId", legion.Guid, "cocCn", legion.Name, "cocLevel", legion.Level, "presidentId", legion.Profile.Leader, "memberNum", legion.MemberCount);
        }
    }
}
