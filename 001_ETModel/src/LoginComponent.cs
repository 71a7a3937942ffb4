using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The game server's side of logins: the parameters the login server sent, by their key (the
    /// cookie), until they expire; and the executor that serialises work by account.
    /// </summary>
    public class LoginComponent : SingleComponent<LoginComponent>
    {
        private readonly Dictionary<long, (LoginParameter Parameter, long ExpireTime)> parameters = new Dictionary<long, (LoginParameter, long)>();

        public CorExecutor Executor { get; set; }

        /// <summary>
        /// Keeps the parameter for timeout milliseconds (real time).
        /// </summary>
        public void Add(LoginParameter parameter, long timeout)
        {
            this.RemoveExpired();
            this.parameters[parameter.Key] = (parameter, DateMgr.Game.GetRealMillisecond() + timeout);
        }

        /// <summary>
        /// The parameter under the key, null when there is none or it expired.
        /// </summary>
        public LoginParameter Get(long key)
        {
            this.RemoveExpired();
            return this.parameters.TryGetValue(key, out var entry) ? entry.Parameter : null;
        }

        private void RemoveExpired()
        {
            long now = DateMgr.Game.GetRealMillisecond();
            List<long> expired = null;
            foreach (var kv in this.parameters)
            {
                if (kv.Value.ExpireTime <= now)
                {
                    (expired ??= new List<long>()).Add(kv.Key);
                }
            }

            if (expired == null)
            {
                return;
            }

            foreach (long key in expired)
            {
                this.parameters.Remove(key);
            }
        }
    }
}
