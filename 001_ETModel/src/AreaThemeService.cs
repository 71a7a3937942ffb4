/*
 * Play service holding gameplay data and theme handlers by int id, with lookups that return null
 * instead of throwing.
 */
using System.Collections.Generic;

namespace ETModel
{
    public class AreaThemeService : IPlayService
    {
        public int Id { get; init; }
        public Dictionary<int, AreaGameplayDomain> Datas = new Dictionary<int, AreaGameplayDomain>();
        public Dictionary<int, IAreaThemeHandler> Handlers = new Dictionary<int, IAreaThemeHandler>();

        public async ETTask LoadDataAsync<T>(int id) where T : AreaGameplayDomain, new()
        {
            var datas = Datas;
            // The entry is added only after creation completes; Dictionary.Add throws
            // ArgumentException if the id is already present.
            datas.Add(id, await GameplayDomain.Create<T>(id));
        }

        public T GetData<T>(int id) where T : AreaGameplayDomain
        {
            // Returns null both for an unknown id and for data stored under another type, because
            // of the as cast.
            if (Datas.TryGetValue(id, out var data))
                return data as T;

            return null;
        }

        public IAreaThemeHandler GetHandler(int id)
        {
            if (Handlers.TryGetValue(id, out var handler))
                return handler;

            return null;
        }

        public T GetHandler<T>(int id) where T : IAreaThemeHandler
        {
            if (Handlers.TryGetValue(id, out var handler))
                return handler as T;

            return null;
        }
    }
}
