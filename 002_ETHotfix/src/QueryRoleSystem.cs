using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The REPL's role check (ReplCommandProvider.fixCheckRole): it puts the role's attributes right
    /// before they are printed.
    /// </summary>
    public static class QueryRoleSystem
    {
        /// <summary>
        /// Recomputes every cultivation attribute of the role (RoleCultivateData.RefreshAllAttr).
        /// </summary>
        public static async ETTask modifyAttributes(Role role)
        {
            role.CultivateData.RefreshAllAttr();
            await ETTask.CompletedTask;
        }
    }
}
