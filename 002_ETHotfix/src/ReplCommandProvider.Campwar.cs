using ETModel;

namespace ETHotfix
{
    public partial class ReplCommandProvider : AReplCommandProvider
    {
        /// <summary>
        /// A role's file by its name, through the web admin's GetRoleFileByName (one dist, or all
        /// when dist is 0); the admin result.
        /// </summary>
        async ETTask<DData> InternalGetRoleFileByName(ExecutionContext context, string role, int dist)
        {
            return await WebAdminApi.Call("GetRoleFileByName", new DData("role", role, "dist", dist));
        }
    }
}
