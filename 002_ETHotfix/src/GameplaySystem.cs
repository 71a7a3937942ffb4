using ETModel;

namespace ETHotfix
{
    public static class GameplaySystem
    {
        /// <summary>
        /// The data of a zone play domain (its Redis hash, by the domain's name) as the cross server
        /// of source holds it; null when it holds none.
        /// </summary>
        public static async ETTask<DData> GetDomainAsync(this GameplayComponent self, CrossServerConfig source, string name)
        {
            return await source.GetRedisConnection().LoadDDataAsync(name);
        }
    }
}
