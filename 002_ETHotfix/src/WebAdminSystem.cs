using System;
using System.Security.Cryptography;
using ETModel;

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

    /// <summary>
    /// Web admin accounts (stored in the global Redis hash WebAdminApi.HASH_KEY), their login
    /// tokens, and the running of admin commands through the loaded IWebAdminApi.
    /// </summary>
    public static class WebAdminSystem
    {
        private const string HASH_KEY = "admin";

        public static void Awake(this WebAdminComponent self)
        {
            self.Root = AdminUser.Create("root", null, 100, long.MaxValue, "root");
            self.Agent = AdminUser.Create("agent", null, 99, long.MaxValue, "agent");
            self.Load();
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
    }
}
