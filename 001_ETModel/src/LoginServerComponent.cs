using System.Collections.Generic;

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
    }
}
