using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The hive data platform's front end: it keeps the component its load hands it.
    /// </summary>
    public static class HA
    {
        private static HiveDataComponent component;

        public static void Load(HiveDataComponent self)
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
