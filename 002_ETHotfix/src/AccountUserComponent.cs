/*
 * Tracks cached account users. Unloading flushes a user and drops it from the component. Scan
 * either unloads every user, or, when anti-addiction is enabled, unloads offline users and runs
 * the anti-addiction check on online ones. Work on one account goes through Dispatch keyed by that
 * account, and each callback re-reads the current entry, so a user that was replaced or removed in
 * the meantime is left alone. UpdateOnline accumulates play time and runs before charges and
 * checks.
 */
using System;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class AccountUserLoadSystem : LoadSystem<AccountUserComponent>
    {
        /// <summary>
        /// Forwards the framework's load callback to AccountUserComponentSystem.Load.
        /// </summary>
        public override void Load(AccountUserComponent self)
        {
            AccountUserComponentSystem.Load(self);
        }
    }
    
    public static partial class AccountUserComponentSystem
    {
        /// <summary>
        /// Starts an unload for every user and completes once all of them have finished.
        /// </summary>
        public static async ETTask Unload(this AccountUserComponent self)
        {
            using (var task = MultiTask.Create())
            {
                var users = self.GetAll();
                foreach (var user in users)
                {
                    task.Add(self.Unload(user));
                }

                await task.Run();
            }
        }

        public static async ETTask Unload(this AccountUserComponent self, User user)
        {
            var account = user.Index;
            await self.Dispatch(account, async () =>
            {
                var actualUser = self.Get(account);
                // Only this exact instance is unloaded, and while anti-addiction is on an online
                // user stays loaded.
                if (actualUser == user && (!App.EnableAntiAddiction || !actualUser.IsOnline))
                {
                    await self.FlushAsync(actualUser);
                    // Checked again because the flush awaits, and the account may have been
                    // reloaded with a new instance meanwhile.
                    if (self.Get(account) == actualUser)
                    {
                        self.Remove(account);
                    }
                }
            }, 60000);
        }

        /// <summary>
        /// While the user is online, adds now minus LastUpdateTime to DailyOnline; for example,
        /// going from 1000 to 1600 adds 600, and a gap of zero or less adds nothing.
        /// </summary>
        public static void UpdateOnline(this AccountUserComponent self, User user, long now)
        {
            user.Update(now);
            if (user.IsOnline)
            {
                var online = (int) (now - user.LastUpdateTime);
                if (online > 0)
                {
                    user.DailyOnline += online;
                }
            }

            // Advanced even when the user is offline, so offline time is never counted later.
            user.LastUpdateTime = now;
        }

        public static void UpdateCharge(this AccountUserComponent self, User user, int amount)
        {
            // Settles online time against the game clock before the charge is added.
            var now = DateMgr.Game.Now;
            self.UpdateOnline(user, now);
            user.MonthlyCharge += amount;
        }

        public static void Logout(this AccountUserComponent self, string account)
        {
            self.Remove(account);
        }

        private static void Scan(this AccountUserComponent self)
        {
            if (!App.EnableAntiAddiction)
            {
                self.Unload().Coroutine();
                return;
            }
            
            var now = DateMgr.Game.Now;
            var dayStartTime = DateMgr.Game.GetDayStartTime(now);
            var users = self.GetAll();
            foreach (var user in users)
            {
                if (!user.IsOnline)
                {
                    self.Unload(user).Coroutine();
                    continue;
                }
                
                self.AntiAddiction(user, now, dayStartTime).Coroutine();
            }
        }

        private static async ETTask AntiAddiction(this AccountUserComponent self, User user, long now, long dayStartTime)
        {
            var account = user.Index;
            await self.Dispatch(account, async () =>
            {
                var actualUser = self.Get(account);
                if (actualUser == user && actualUser.IsOnline)
                {
                    self.UpdateOnline(actualUser, now);
                    await self.FlushAsync(actualUser);
                    var tips = AntiAddictionSystem.CheckAntiAddiction(SingleComponent<AntiAddictionComponent>.Instance, actualUser, dayStartTime);
                    if (tips != null)
                    {
                        // A non-null tips means a kick: the command goes to LoginDist, and the
                        // entry is then removed without a second flush.
                        InnerCommand.Post(actualUser.LoginDist, (ushort) UserOperType.Kick, new DData("uid", actualUser.LoginPlayer, "msg", tips));
                        self.Logout(account);
                    }
                }
            }, 60000);
        }
    }
}
