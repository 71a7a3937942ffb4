using ETModel;

namespace ETHotfix
{
    public static partial class WordFilterSystem
    {
        /// <summary>
        /// The web admin's filter words (RegexFraud, RegexWords or RegexNames, HttpAuditServer): posted to the
        /// gate servers as AdminOper.SetFilterWord, whose AdminApi.SetFilterWord reads them as key and value.
        /// </summary>
        public static async ETTask<DData> SetFilterWordAsync(this WordFilterComponent self, string type, string content)
        {
            await WebAdminApi.Post(App.Config.ManagerServer.GetServers(AppType.Gate), AdminOper.SetFilterWord, new DData("key", type, "value", content));
            return AdminResult.Success();
        }
    }
}
