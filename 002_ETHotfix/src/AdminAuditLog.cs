using ETModel;
using MongoDB.Bson.Serialization.Attributes;

namespace ETHotfix
{
    /// <summary>
    /// One web admin command in the audit log (the Admin database), under its transaction id: who
    /// ran it, when, with what (hidden when it carries a password), and for an idempotent command
    /// that failed, its error reply.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class AdminAuditLog
    {
        [BsonId]
        public string Id;
        public string Account;
        public string Cmd;
        public string Args;
        public long Time;
        public string Response;

        private static AdminAuditLog Create(AdminUser user, string transactionId, string cmd, DData args)
        {
            return new AdminAuditLog
            {
                Id = transactionId, Account = user.Account, Cmd = cmd, Time = DateMgr.Game.Now,
                Args = args.ContainsKey("password") || args.ContainsKey("raw") ? "[redacted]" : args.ToString(),
            };
        }

        /// <summary>
        /// Records the command; null when the id is new, else the answer its first run left: the
        /// stored error, or Duplicate when that run did not fail.
        /// </summary>
        public static async ETTask<DData> TryInsertAsync(AdminUser user, string transactionId, string cmd, DData args)
        {
            AdminAuditLog old = await Mongo.Admin.FindAsync<AdminAuditLog>(l => l.Id == transactionId);
            if (old != null)
                return old.Response != null ? DData.RestoreJson(old.Response) : AdminResult.Duplicate;

            await Mongo.Admin.InsertAsync(Create(user, transactionId, cmd, args));
            return null;
        }

        public static void Log(AdminUser user, string transactionId, string cmd, DData args)
        {
            Mongo.Admin.InsertAsync(Create(user, transactionId, cmd, args)).Coroutine();
        }

        public static void Update(string transactionId, string response)
        {
            Mongo.Admin.UpdateAsync<AdminAuditLog>(l => l.Id == transactionId, MongoDB.Driver.Builders<AdminAuditLog>.Update.Set(l => l.Response, response)).Coroutine();
        }
    }
}
