using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 账号缓存: the accounts loaded from the account Redis by their account key; the work on one
    /// account runs one at a time (Dispatch).
    /// </summary>
    public class AccountUserComponent : SingleComponent<AccountUserComponent>
    {
        private readonly Dictionary<string, User> users = new Dictionary<string, User>();

        /// <summary>
        /// The timer of the next scan (AccountUserComponentSystem).
        /// </summary>
        public long ScanTimer;

        public User Get(string account)
        {
            return this.users.TryGetValue(account, out User user) ? user : null;
        }

        public void Add(User user)
        {
            this.users[user.Index] = user;
        }

        public void Remove(string account)
        {
            this.users.Remove(account);
        }

        public User[] GetAll()
        {
            return this.users.Values.ToArray();
        }

        /// <summary>
        /// The cached account, else the one in Redis (not cached by this), else null.
        /// </summary>
        public async ETTask<User> GetOrLoad(string account)
        {
            User user = this.Get(account);
            if (user != null)
            {
                return user;
            }

            DData data = await Redis.ACCOUNT.LoadDDataAsync(account);
            return data == null ? null : new User(account, data);
        }

        public async ETTask FlushAsync(User user)
        {
            await Redis.ACCOUNT.SaveDDataAsync(user.Index, user.Export());
            user.ClearDirty();
        }

        /// <summary>
        /// Runs the action after the account's earlier ones; one that takes longer than timeout ms
        /// (when given) is logged.
        /// </summary>
        public async ETTask Dispatch(string account, Func<ETTask> action, int timeout = 0)
        {
            using (await CoroutineLockComponent.Instance.Wait(CoroutineLockType.Account, account.GetHashCode(), account))
            {
                Stopwatch watch = Stopwatch.StartNew();
                await action();
                if (timeout > 0 && watch.ElapsedMilliseconds > timeout)
                {
                    Log.Warning($"account {account} took {watch.ElapsedMilliseconds}ms, over {timeout}ms");
                }
            }
        }
    }
}
