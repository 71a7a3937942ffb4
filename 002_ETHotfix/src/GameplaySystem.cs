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

        /// <summary>
        /// 切换服务器时间 (the GM shift, as the other components take it): the component keeps no play
        /// of its own that runs on the clock (it only reads the domains other servers keep), so a
        /// shift changes nothing here.
        /// </summary>
        public static void OnShiftTime(this GameplayComponent self, bool backward)
        {
        }
    }
}
