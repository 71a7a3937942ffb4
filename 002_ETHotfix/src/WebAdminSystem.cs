using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using ETModel;
using Newtonsoft.Json;

namespace ETHotfix
{
    [ObjectSystem]
    public class WebAdminAwakeSystem : AwakeSystem<WebAdminComponent>
    {
        public override void Awake(WebAdminComponent self)
        {
            WebAdminSystem.Awake(self);
        }
    }

    [ObjectSystem]
    public class WebAdminLoadSystem : LoadSystem<WebAdminComponent>
    {
        public override void Load(WebAdminComponent self)
        {
            WebAdminSystem.Load(self);
        }
    }

    [ObjectSystem]
    public class WebAdminUpdateSystem : UpdateSystem<WebAdminComponent>
    {
        public override void Update(WebAdminComponent self)
        {
            WebAdminSystem.Update(self);
        }
    }

    /// <summary>
    /// Web admin accounts (stored in the global Redis hash WebAdminApi.HASH_KEY), their login
    /// tokens, the running of admin commands through the loaded IWebAdminApi, and the timed tasks
    /// (kept in the global Redis hash TASK_KEY + their class name, run when due).
    /// </summary>
    public static class WebAdminSystem
    {
        private const string HASH_KEY = "admin";
        private const string TASK_KEY = "admin_task:";

        public static void Awake(this WebAdminComponent self)
        {
            self.Root = AdminUser.Create("root", null, 100, long.MaxValue, "root");
            self.Agent = AdminUser.Create("agent", null, 99, long.MaxValue, "agent");
            self.Load();
            self.LoadTasksAsync().Coroutine();
        }

        /// <summary>
        /// The API is the IWebAdminApi class of the loaded code, built anew on each load.
        /// </summary>
        public static void Load(this WebAdminComponent self)
        {
            foreach (Type type in Game.EventSystem.GetSubclass(typeof (IWebAdminApi)))
            {
                self.Api = (IWebAdminApi) Activator.CreateInstance(type);
            }
        }

        public static ETTask<DData> Execute(this WebAdminComponent self, string cmd, DData args)
        {
            return self.Api.Execute(cmd, args);
        }

        public static ETTask<DData> Execute(this WebAdminComponent self, AdminUser user, string cmd, DData args)
        {
            return self.Api.Execute(user, cmd, args);
        }

        /// <summary>
        /// A command of the audit platform: run as Root with the user checks and the audit log,
        /// under a new transaction id.
        /// </summary>
        public static ETTask<DData> Audit(this WebAdminComponent self, string cmd, DData args)
        {
            if (!args.ContainsKey("_tid"))
                args.Set("_tid", RadixHelper.UID(IdGenerater.GenerateId()));
            return self.Api.Execute(self.Root, cmd, args);
        }

        public static async ETTask<DData> Login(this WebAdminComponent self, string account, string password, string clientIP)
        {
            if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(password))
                return AdminResult.Argument;

            AdminUser user = await self.GetOrLoad(account);
            if (user == null)
                return AdminResult.Error(AdminResult.Code.UserNotFound);
            if (!CheckPassword(user, password))
                return AdminResult.Error(AdminResult.Code.UserWrongPassword);

            self.Logout(user);
            self.Users[account] = user;
            user.Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            self.Tokens[user.Token] = user;
            Log.Info($"{account} login from {clientIP}");
            return AdminResult.Success(new DData("token", user.Token, "user", user.ExportForUser()));
        }

        public static void Logout(this WebAdminComponent self, AdminUser user)
        {
            if (user.Token != null)
                self.Tokens.Remove(user.Token);
            user.Token = null;
            self.Users.Remove(user.Account);
        }

        public static AdminUser GetUserByToken(this WebAdminComponent self, string token)
        {
            return self.Tokens.TryGetValue(token, out AdminUser user) ? user : null;
        }

        public static AdminUser GetUser(this WebAdminComponent self, string account)
        {
            return self.Users.TryGetValue(account, out AdminUser user) ? user : null;
        }

        /// <summary>
        /// The loaded account, else the stored one (then kept loaded); null when there is none.
        /// </summary>
        public static async ETTask<AdminUser> GetOrLoad(this WebAdminComponent self, string account)
        {
            AdminUser user = self.GetUser(account);
            if (user != null)
                return user;

            string text = await Redis.GLOBAL.GetHashAsync(HASH_KEY, account);
            if (string.IsNullOrEmpty(text))
                return null;
            user = AdminUser.Restore(text);
            self.Users[account] = user;
            return user;
        }

        /// <summary>
        /// A logged-in user gets a new token; the old one stops working.
        /// </summary>
        public static void UpdateToken(this WebAdminComponent self, AdminUser user)
        {
            if (user.Token == null)
                return;
            self.Tokens.Remove(user.Token);
            user.Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            self.Tokens[user.Token] = user;
        }

        public static bool CheckPassword(AdminUser user, string password)
        {
            return user.Password != null && user.Password == AdminUser.Hash(password);
        }

        public static ETTask SetPassword(AdminUser user, string password)
        {
            user.Password = AdminUser.Hash(password);
            return Save(user);
        }

        public static ETTask SetName(AdminUser user, string name)
        {
            user.Name = name;
            return Save(user);
        }

        public static ETTask SetPermission(AdminUser user, long permission)
        {
            user.Permission = permission;
            return Save(user);
        }

        private static ETTask Save(AdminUser user)
        {
            return Redis.GLOBAL.SetHashAsync(HASH_KEY, user.Account, user.ToRedis());
        }

        private static async ETTask LoadTasksAsync(this WebAdminComponent self)
        {
            foreach (Type type in Game.EventSystem.GetSubclass(typeof (AdminTask)))
            {
                foreach (string text in (await Redis.GLOBAL.GetHashAllAsync(TASK_KEY + type.Name)).Values)
                {
                    AdminTask task = (AdminTask) JsonConvert.DeserializeObject(text, type);
                    self.Tasks[task.Id] = task;
                }
            }
        }

        /// <summary>
        /// Hands each due task to the API, its NextTime moved on first (so a run saves and reads the
        /// next scheduled time).
        /// </summary>
        public static void Update(this WebAdminComponent self)
        {
            if (self.Tasks.Count == 0 || self.Api == null)
                return;

            int now = DateMgr.Game.Now;
            foreach (AdminTask task in self.Tasks.Values.Where(t => t.Times < t.Limit && t.NextTime <= now).ToList())
            {
                task.NextTime = Math.Max(task.NextTime + task.Interval, now + 1);
                self.Api.Execute(task);
            }
        }

        /// <summary>
        /// A task runs at least once; one that runs more often needs an interval.
        /// </summary>
        public static async ETTask<DData> AddTaskAsync(this WebAdminComponent self, AdminTask task)
        {
            if (task.Limit <= 0)
                return AdminResult.Error(AdminResult.Code.BadTaskLimit);
            if (task.Limit > 1 && task.Interval <= 0)
                return AdminResult.Error(AdminResult.Code.BadTaskInterval);

            await SaveTask(task);
            self.Tasks[task.Id] = task;
            return AdminResult.Success(new DData("id", task.Id));
        }

        public static async ETTask<DData> DelTaskAsync<T>(this WebAdminComponent self, long id) where T : AdminTask
        {
            if (!self.Tasks.TryGetValue(id, out AdminTask task) || !(task is T))
                return AdminResult.Argument;

            self.Tasks.Remove(id);
            await Redis.GLOBAL.RemoveHashAsync(TASK_KEY + typeof (T).Name, id.ToString());
            return AdminResult.Success();
        }

        public static List<T> ExportTasks<T>(this WebAdminComponent self) where T : AdminTask
        {
            return self.Tasks.Values.OfType<T>().ToList();
        }

        /// <summary>
        /// After a run: a task that has run Limit times is dropped, any other saved as it is now.
        /// </summary>
        public static async ETTask UpdateTaskAsync(this WebAdminComponent self, AdminTask task)
        {
            if (task.Times < task.Limit)
            {
                await SaveTask(task);
                return;
            }

            self.Tasks.Remove(task.Id);
            await Redis.GLOBAL.RemoveHashAsync(TASK_KEY + task.GetType().Name, task.Id.ToString());
        }

        private static ETTask SaveTask(AdminTask task)
        {
            return Redis.GLOBAL.SetHashAsync(TASK_KEY + task.GetType().Name, task.Id.ToString(), Serializer.JsonText.Serialize(task));
        }
    }
}
