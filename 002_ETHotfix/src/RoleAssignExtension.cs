using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Units and artifacts (collections) sent out by the role (秘境派遣): a sent one is marked on
    /// its own data until it is handed back, and is not used again meanwhile.
    /// </summary>
    public static class RoleAssignExtension
    {
        // The data key of the mark is guessed.
        private const string AssignKey = "asg";

        /// <summary>
        /// Marks the units (by IID) as sent out, or hands them back; unknown IIDs are skipped.
        /// </summary>
        public static void AssignUnits(this Role self, long[] list, bool assign)
        {
            if (list == null)
                return;
            foreach (long iid in list)
            {
                self.GetUnit(iid)?.SetBoolean(AssignKey, assign);
            }
        }

        /// <summary>
        /// Marks the artifacts (collections, by id) as sent out, or hands them back; unknown ids are skipped.
        /// </summary>
        public static void AssignArtifacts(this Role self, long[] list, bool assign)
        {
            if (list == null)
                return;
            foreach (long id in list)
            {
                self.Collections.Query<CollectionEns>(id.ToString())?.SetBoolean(AssignKey, assign);
            }
        }

        /// <summary>
        /// Whether the unit (by IID) is sent out.
        /// </summary>
        public static bool IsUnitAssign(this Role self, long iid)
        {
            return self.GetUnit(iid)?.GetBoolean(AssignKey) ?? false;
        }
    }
}
