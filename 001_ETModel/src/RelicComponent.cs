using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 至宝: the relic use handlers by relic type (RelicComponentSystem.Load).
    /// </summary>
    public class RelicComponent : SingleComponent<RelicComponent>
    {
        public readonly Dictionary<int, IRelicHandler> Handlers = new Dictionary<int, IRelicHandler>();
    }
}
