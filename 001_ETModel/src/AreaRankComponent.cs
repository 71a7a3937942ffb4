/*
 * Singleton component mapping int keys to IAreaRankHandler instances, starting empty.
 */
using System.Collections.Generic;

namespace ETModel
{
    public class AreaRankComponent : SingleComponent<AreaRankComponent>
    {
        public Dictionary<int, IAreaRankHandler> Handlers = new Dictionary<int, IAreaRankHandler>();
    }
}
