using System.Linq;
using ETModel;

namespace ETHotfix
{
    public static partial class LoginServerComponentSystem
    {
        /// <summary>
        /// Writes every changed dist (that is restored) to the Dist redis and waits for it (unload).
        /// </summary>
        public static async ETTask SaveAll(this LoginServerComponent self)
        {
            DData cache = new DData();
            foreach (DistInfo dist in self.Dists.Values)
            {
                if (dist.IsDirty && dist.IsSyncable())
                {
                    cache.Set(dist.Index, dist.Export());
                }
            }
            if (cache.Count > 0)
            {
                await Redis.SaveDists(cache);
            }
        }

        /// <summary>
        /// 热更重载: the dists known in memory are read again from the Dist redis (and their game
        /// servers told to refresh); at awake there are none yet, Init restores them.
        /// </summary>
        public static void Load(this LoginServerComponent self, bool awake)
        {
            if (awake)
            {
                return;
            }
            self.LoadDists(App.Config.LoginServer.Servers2.Keys.ToArray()).Coroutine();
        }

        /// <summary>
        /// The admins open (active) or close a dist to new accounts; saved at once.
        /// </summary>
        public static void SetEnable(this LoginServerComponent self, int distId, bool active)
        {
            DistInfo dist = self.GetDist(distId);
            if (dist == null)
            {
                return;
            }
            dist.SetDisable(!active);
            self.Save();
        }

        /// <summary>
        /// The admins set how many accounts a dist takes; saved at once.
        /// </summary>
        public static void SetMaxRegister(this LoginServerComponent self, int distId, int num)
        {
            DistInfo dist = self.GetDist(distId);
            if (dist == null)
            {
                return;
            }
            dist.SetLimit(num);
            self.Save();
        }

        /// <summary>
        /// The admins set a dist's place in the dist list; saved at once.
        /// </summary>
        public static void SetPriority(this LoginServerComponent self, int distId, int value)
        {
            DistInfo dist = self.GetDist(distId);
            if (dist == null)
            {
                return;
            }
            dist.SetPriority(value);
            self.Save();
        }
    }
}
