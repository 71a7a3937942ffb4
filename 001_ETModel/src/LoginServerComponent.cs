using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ETModel
{
    /// <summary>
    /// 登录服: the dists accounts register and log in on, restored from and saved to the Dist redis,
    /// and the executor the logins wait on.
    /// </summary>
    public class LoginServerComponent : SingleComponent<LoginServerComponent>
    {
        public readonly Dictionary<int, DistInfo> Dists = new Dictionary<int, DistInfo>();

        /// <summary>
        /// The dists of one save (dist id: its entry), cleared on each save.
        /// </summary>
        public readonly DData Cache = new DData();

        public CorExecutor Executor { get; set; }

        /// <summary>
        /// The dist, or null.
        /// </summary>
        public DistInfo GetDist(int distId)
        {
            this.Dists.TryGetValue(distId, out DistInfo dist);
            return dist;
        }

        /// <summary>
        /// Takes the count of accounts the redis holds for the dist.
        /// </summary>
        public void SetRegister(int distId, int count)
        {
            this.GetDist(distId)?.SetRegister(count);
        }

        /// <summary>
        /// Runs the action after the account's earlier ones; one that takes longer than timeout ms
        /// (when given) is logged.
        /// </summary>
        public async ETTask Dispatch(string account, Func<ETTask> action, string name, int timeout = 0)
        {
            using (await CoroutineLockComponent.Instance.Wait(CoroutineLockType.Account, account.GetHashCode(), name))
            {
                Stopwatch watch = Stopwatch.StartNew();
                await action();
                if (timeout > 0 && watch.ElapsedMilliseconds > timeout)
                {
                    Log.Warning($"account {account} {name} took {watch.ElapsedMilliseconds}ms, over {timeout}ms");
                }
            }
        }
    }
}
