using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The role checks of the admin's role queries.
    /// </summary>
    public static class QueryRoleSystem
    {
        /// <summary>
        /// Recomputes the role's cultivation attributes from its sources (RefreshAllAttr replaces
        /// each group rather than stacking it).
        /// </summary>
        public static async ETTask modifyAttributes(Role role)
        {
            role.CultivateData.RefreshAllAttr();
            await ETTask.CompletedTask;
        }
    }
}
