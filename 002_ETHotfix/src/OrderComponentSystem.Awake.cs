using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    // 订单组件的创建与重载
    public static partial class OrderComponentSystem
    {
        /// <summary>
        /// Every wait for a player's orders shares one load of them (LoadOrders).
        /// </summary>
        public static void Awake(this OrderComponent self)
        {
            self.Task = ShareTask.Create(self.LoadBatch);
        }

        /// <summary>
        /// On a hotfix reload the loads under way end as before; later ones run the reloaded code.
        /// </summary>
        public static void Load(this OrderComponent self)
        {
            self.Task.Rebind(self.LoadBatch);
        }

        private static void LoadBatch(this OrderComponent self, List<string> guids)
        {
            foreach (string guid in guids)
            {
                self.LoadAndEnd(guid).Coroutine();
            }
        }

        private static async ETVoid LoadAndEnd(this OrderComponent self, string guid)
        {
            try
            {
                await self.LoadOrders(guid);
            }
            finally
            {
                self.Task.SetResult(new[] { guid });
            }
        }
    }
}
