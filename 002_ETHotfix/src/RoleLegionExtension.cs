using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The role's work that reaches its legion.
    /// </summary>
    public static class RoleLegionExtension
    {
        /// <summary>
        /// Activity points the role gains feed its legion's active value: the legion's server takes them
        /// (LegionSystem.CMD_G2G_LEGION_ACTIVE, by the legion's "legion", "role" and "value"). A role in no
        /// legion feeds none. logFrom is taken and not used (the item's own log has it).
        /// </summary>
        public static void AddLegionActive(this Role self, int amount, string logFrom)
        {
            if (amount <= 0 || !self.Legion.IsJoin)
            {
                return;
            }
            Api.Legion.PostZoneDist(self.Legion.Guid, IMSGID.CMD_G2G_LEGION_ACTIVE,
                new DData { { "legion", self.Legion.Guid }, { "role", self.Guid }, { "value", amount } });
        }
    }
}
