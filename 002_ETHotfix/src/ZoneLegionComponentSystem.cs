using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The legions as the zone server knows them: each legion's figure by its guid (Datas). Their
    /// logs are kept by each legion's own server.
    /// </summary>
    public static class ZoneLegionComponentSystem
    {
        public static DData GetFigure(this ZoneLegionComponent self, string guid)
        {
            return guid != null && self.Datas.TryGetValue(guid, out DData figure) ? figure : null;
        }

        public static void Resolve(this ZoneLegionComponent self, ICollection<string> guids, Action<string, DData> resolver)
        {
            foreach (string guid in guids)
            {
                DData figure = self.GetFigure(guid);
                if (figure != null)
                {
                    resolver.Invoke(guid, figure);
                }
            }
        }

        public static void Resolve<T>(this ZoneLegionComponent self, IList<T> source, Func<T, string> selector, Action<T, DData> resolver)
        {
            for (int index = 0, length = source.Count; index < length; ++index)
            {
                T item = source[index];
                DData figure = self.GetFigure(selector.Invoke(item));
                if (figure != null)
                {
                    resolver.Invoke(item, figure);
                }
            }
        }

        /// <summary>
        /// Sends the log entry to the legion's own server (LegionSystem.MSG_CS2G_LEGION_LOG_RECORD).
        /// </summary>
        public static void Record(this ZoneLegionComponent self, string type, string target, params object[] args)
        {
            Api.Zone.PostDist(target, IMSGID.MSG_CS2G_LEGION_LOG_RECORD, new DData("type", type, "guid", target, "list", args));
        }
    }
}
