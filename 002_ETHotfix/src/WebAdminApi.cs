/*
 * Implements the web admin command surface of the server: the constructor scans this class for
 * methods carrying WebAdminApiAttribute and binds each one, by case-insensitive name, to a
 * delegate taking (AdminUser, DData). Execute looks a command up, checks privilege, permission and
 * call frequency, resolves the "_tid" transaction id that drives audit logging, runs the handler
 * and turns the known exception types into AdminResult error payloads. Handlers validate their
 * arguments, then either act locally (admin accounts in Redis, white and black lists, dist
 * aliases, scheduled tasks) or wrap an AdminOper as {oper, args} and forward it to inner servers
 * chosen by role GUID, dist number, login, charge or battle server. Batch handlers fan out through
 * MultiTask and gather per-target failures into one DData. Scheduled tasks re-enter the same
 * dispatch through Invoke and Call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Commands are the methods returned by the constructor's reflection scan that carry
    /// WebAdminApiAttribute; a new handler needs both the attribute and the exact shape (AdminUser,
    /// DData) returning ETTask&lt;DData&gt;, or construction fails when the delegate is bound.
    /// </summary>
    public class WebAdminApi : IWebAdminApi
    {
        /// <summary>
        /// Redis hash that holds one field per admin account, keyed by account name; UserAdd writes
        /// it, UserDelete removes a field from it and UserGetAll reads the whole hash.
        /// </summary>
        public const string HASH_KEY = "admin";
        public const string VERSION_KEY = "admin_version";

        /// <summary>
        /// Read once when the instance is built; blacklist and whitelist handlers fall back to it
        /// whenever a request leaves "channel" empty or absent.
        /// </summary>
        private readonly string m_DefaultChannel = App.Options.Channel;
        /// <summary>
        /// Command name to bound handler. The case-insensitive comparer lets "useradd" or "USERADD"
        /// resolve to UserAdd.
        /// </summary>
        private readonly Dictionary<string, Func<AdminUser, DData, ETTask<DData>>> m_Api;
        /// <summary>
        /// Holds the attribute of every command under the same key as the handler map; Execute with
        /// a user indexes it directly once the handler lookup has succeeded, so the two maps must
        /// always be filled together.
        /// </summary>
        private readonly Dictionary<string, WebAdminApiAttribute> m_Attributes;

        /// <summary>
        /// Static, so all instances share one admission gate for role analysis work; TryEnter
        /// yields null when no slot is granted, and both callers turn that into ErrAnalysisBusy
        /// while disposing a granted slot in a finally block.
        /// </summary>
        private static readonly RoleAnalysisGate AnalysisManagerGate = new RoleAnalysisGate(4);

        #region 公共

        public WebAdminApi()
        {
            // Both maps use the same case-insensitive comparer so a name that finds a handler also
            // finds its attribute.
            m_Api = new Dictionary<string, Func<AdminUser, DData, ETTask<DData>>>(StringComparer.InvariantCultureIgnoreCase);
            m_Attributes = new Dictionary<string, WebAdminApiAttribute>(StringComparer.InvariantCultureIgnoreCase);

            Type funcType = typeof(Func<AdminUser, DData, ETTask<DData>>);
            // Delegate.CreateDelegate throws ArgumentException when a marked method's signature
            // does not match the Func type, and Dictionary.Add throws when two marked methods
            // share a name ignoring case, so either mistake stops the constructor rather than
            // failing at call time.
            var methods = this.GetType().GetMethods(ETModel.Reflection.BindingPublicInvoker);
            foreach (var method in methods)
            {
                WebAdminApiAttribute attrib = method.GetCustomAttribute<WebAdminApiAttribute>();
                if (attrib != null)
                {
                    // The delegate is bound to this instance, so handlers run with this object's
                    // fields such as m_DefaultChannel and the regexes.
                    m_Api.Add(method.Name, Delegate.CreateDelegate(funcType, this, method) as Func<AdminUser, DData, ETTask<DData>>);
                    m_Attributes.Add(method.Name, attrib);
                }
            }
        }

        /// <summary>
        /// Runs a command through Call and returns the response serialized as JSON text; the
        /// scheduled task runners use it and log the returned string as the task result.
        /// </summary>
        public static async ETTask<string> Invoke(string cmd, DData args)
        {
            var response = await Call(cmd, args);
            return Serializer.JsonText.Serialize(response);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<DData> Call(string cmd, DData args)
        {
            // SetTransactionId only adds "_tid" when it is missing, so an id set beforehand by the
            // public overload survives; WebAdminSystem.Execute then receives args that already
            // carry an id, which idempotent commands require.
            SetTransactionId(args);
            return WebAdminSystem.Execute(SingleComponent<WebAdminComponent>.Instance, cmd, args);
        }

        /// <summary>
        /// Runs a command as the component's Root user with no permission, frequency, transaction
        /// or audit steps; only the null check, the name lookup and the exception mapping apply.
        /// Unlike the user overload it does not strip hyphens from the name.
        /// </summary>
        public async ETTask<DData> Execute(string cmd, DData args)
        {
            // A null argument object is rejected before lookup, so handlers can read args without
            // null checks.
            if (args == null)
                return AdminResult.Argument;

            if (!m_Api.TryGetValue(cmd, out var api))
                return AdminResult.NotSupport;

            // Exception mapping shared by both Execute overloads: WebAdminGrantException from
            // Privilege becomes AdminResult.Privilege, a missing-argument exception carries its
            // message (the key name) into ErrAdminMissArgument, a bad-argument exception carries
            // its own code, and anything else is logged and wrapped by AdminResult.Exception.
            try
            {
                return await api(SingleComponent<WebAdminComponent>.Instance.Root, args);
            }
            catch (WebAdminGrantException)
            {
                return AdminResult.Privilege;
            }
            catch (WebAdminMissArgumentException e)
            {
                return AdminResult.Error(ErrType.ErrAdminMissArgument, e.Message);
            }
            catch (WebAdminBadArgumentException e)
            {
                return AdminResult.Error(e.Code);
            }
            catch (Exception e)
            {
                Log.Error(e);
                return AdminResult.Exception(e);
            }
        }

        /// <summary>
        /// Main dispatch for a logged-in admin. Order matters: lookup, permission, frequency, then
        /// inside the try the log line, last-operation stamp, transaction id, audit record and
        /// handler, so any failure in the audit or transaction steps is mapped to an error payload
        /// like a handler failure.
        /// </summary>
        public async ETTask<DData> Execute(AdminUser user, string cmd, DData args)
        {
            if (args == null)
                return AdminResult.Argument;

            // Hyphens are removed only for lookup, e.g. "user-add" becomes "useradd" and matches
            // UserAdd; the original spelling is kept for the log line, LastOper and the audit
            // record.
            string cmdx = cmd.Replace("-", "", StringComparison.InvariantCulture);
            if (!m_Api.TryGetValue(cmdx, out var api))
                return AdminResult.NotSupport;

            // Safe to index here because the constructor adds to both maps together, so a name
            // present in m_Api is present in m_Attributes.
            var attrib = m_Attributes[cmdx];
            // Privilege 99 and above bypasses the permission bitmask check entirely; lower
            // privileges need the command's permission granted via CheckPermission.
            if (user.Privilege < 99 && !user.CheckPermission(attrib.Permission))
                return AdminResult.Privilege;

            // Rejects a repeat call inside the attribute's window: with Frequency 5, LastOperTime
            // 100 and Now 103, 100 + 5 = 105 > 103 so the call returns AdminResult.Frequency; at
            // Now 105 it passes. A Frequency of 0 or less disables the check.
            if (attrib.Frequency > 0 && user.LastOperTime + attrib.Frequency > DateMgr.Game.Now)
                return AdminResult.Frequency;

            DData response = null;
            string transactionId = null;
            try
            {
                // Arguments are written to the log only when they carry neither "password" nor
                // "raw"; UserSetPassword and UserAdd send those keys, so their payloads appear as
                // "[redacted]".
                Log.Info($"{user.Account} execute: {cmd}/{(args.ContainsKey("password") || args.ContainsKey("raw") ? "[redacted]" : args.ToString())}");
                // The last operation and its time are stamped before the handler runs, so a call
                // that later fails still starts a new frequency window.
                user.LastOper = cmd;
                user.LastOperTime = DateMgr.Game.Now;
                // For an idempotent command without "_tid" this throws the missing-argument
                // exception, which the catch below turns into ErrAdminMissArgument naming "_tid";
                // transactionId then stays null and the audit update after the try is skipped.
                transactionId = GetTransactionId(args, attrib.Idempotent);
                if (attrib.Idempotent)
                {
                    // When TryInsertAsync hands back a response, that response is returned at once
                    // and the handler is not run for this call.
                    response = await AdminAuditLog.TryInsertAsync(user, transactionId, cmd, args);
                    if (response != null)
                        return response;
                }
                else
                {
                    // Non-idempotent commands are only logged; their failures are not written back
                    // to the audit record afterwards.
                    AdminAuditLog.Log(user, transactionId, cmd, args);
                }
                response = await api(user, args);
            }
            catch (WebAdminGrantException)
            {
                response = AdminResult.Privilege;
            }
            catch (WebAdminMissArgumentException e)
            {
                response = AdminResult.Error(ErrType.ErrAdminMissArgument, e.Message);
            }
            catch (WebAdminBadArgumentException e)
            {
                response = AdminResult.Error(e.Code);
            }
            catch (Exception e)
            {
                Log.Error(e);
                response = AdminResult.Exception(e);
            }
            // Only failed idempotent calls that obtained a transaction id rewrite their audit
            // entry with the serialized error payload; successful ones leave the entry from
            // TryInsertAsync as it is.
            if (attrib.Idempotent && !string.IsNullOrEmpty(transactionId) && !AdminResult.IsSuccess(response))
                AdminAuditLog.Update(transactionId, Serializer.JsonText.Serialize(response));

            return response;
        }

        /// <summary>
        /// Lets a caller fix the transaction id before Call, overwriting any existing "_tid"; Call
        /// will then keep it because its own setter only fills a missing value.
        /// </summary>
        public static void SetTransactionId(DData data, string transactionId)
        {
            data.Set("_tid", transactionId);
        }

        private static void SetTransactionId(DData data)
        {
            // Generates a fresh id from IdGenerater, text-encoded by RadixHelper.UID, only when
            // none is present.
            if (!data.ContainsKey("_tid"))
                data.Set("_tid", RadixHelper.UID(IdGenerater.GenerateId()));
        }

        /// <summary>
        /// Reads and removes "_tid" in one step, so neither handlers nor the args forwarded to
        /// inner servers see it. An empty id is an error when required; otherwise a new id is
        /// generated so the audit log always gets one.
        /// </summary>
        private static string GetTransactionId(DData args, bool require)
        {
            string tid = args.QueryString("_tid");
            args.Remove("_tid");
            if (string.IsNullOrEmpty(tid))
            {
                if (require)
                    throw new WebAdminMissArgumentException("_tid");
                tid = RadixHelper.UID(IdGenerater.GenerateId());
            }
            return tid;
        }

        #endregion

        #region 公共

        /// <summary>
        /// Envelope understood by the inner servers: the operation as an int under "oper" and the
        /// caller's args nested under "args". Every Send variant below builds its payload with it.
        /// </summary>
        private static DData BuildOperArgs(AdminOper oper, DData args)
        {
            var oas = new DData(2);
            oas.Set("oper", (int)oper);
            oas.Set("args", args);
            return oas;
        }

        /// <summary>
        /// Single-target send: wraps args and sends to the server's inner endpoint, returning the
        /// server's response or an ErrAdminInnerFailure payload from SendOper.
        /// </summary>
        public static async ETTask<DData> Send(AServerConfig config, AdminOper oper, DData args)
        {
            DData oas = BuildOperArgs(oper, args);
            return await SendOper(config.InnerIPPort, oas);
        }

        /// <summary>
        /// Fans the same envelope out to every server in the list concurrently and waits for all.
        /// Only failures are collected; any failure makes the whole call return ErrAdminSendFailure
        /// with the failure map, and an empty list returns success.
        /// </summary>
        public static async ETTask<DData> Send(IEnumerable<AServerConfig> list, AdminOper oper, DData args)
        {
            DData oas = BuildOperArgs(oper, args);

            // Shared by all concurrent sends; each failing server writes its own key, so the map
            // ends up holding one entry per failed server.
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (AServerConfig config in list)
                {
                    task.Add(Send(failure, config, oas));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        /// <summary>
        /// Same fan-out as above but only to servers the selector accepts; if it accepts none,
        /// nothing is sent and the result is success.
        /// </summary>
        public static async ETTask<DData> Send(IEnumerable<AServerConfig> list, AdminOper oper, DData args, Func<AServerConfig, bool> selector)
        {
            DData oas = BuildOperArgs(oper, args);

            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (AServerConfig config in list)
                {
                    if (selector(config))
                        task.Add(Send(failure, config, oas));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        /// <summary>
        /// Variant that reports through handler instead of aggregating: handler is called with
        /// every response, success or failure, and the method itself returns nothing.
        /// </summary>
        private static async ETTask Send(IEnumerable<AServerConfig> list, AdminOper oper, DData args, Func<AServerConfig, bool> selector, Action<DData> handler)
        {
            DData oas = BuildOperArgs(oper, args);
            using (var task = MultiTask.Create())
            {
                foreach (AServerConfig config in list)
                {
                    if (selector(config))
                        task.Add(SendOper(config, oas, handler));
                }
                await task.Run();
            }
        }

        /// <summary>
        /// Failures are keyed by dist id for game servers and by app id for any other server type,
        /// so the failure map reads in the units an operator picks targets by.
        /// </summary>
        private static async ETTask Send(DData result, AServerConfig config, DData args)
        {
            DData response = await SendOper(config.InnerIPPort, args);
            if (!AdminResult.IsSuccess(response))
            {
                if (config is GameServerConfig gameServer)
                    result.Set(gameServer.DistIdStr, response);
                else
                    result.Set(config.AppIdStr, response);
            }
        }

        /// <summary>
        /// Fire-and-forget: posts the envelope with ECommand.AdminOperPost through
        /// InnerCommand.Post and collects no responses, so success here says nothing about
        /// delivery.
        /// </summary>
        public static async ETTask Post(IEnumerable<AServerConfig> list, AdminOper oper, DData args)
        {
            DData oas = BuildOperArgs(oper, args);
            InnerCommand.Post(list, ECommand.AdminOperPost, oas);
        }

        public static async ETTask Post(IEnumerable<AServerConfig> list, AdminOper oper, DData args, Func<AServerConfig, bool> selector)
        {
            DData oas = BuildOperArgs(oper, args);
            InnerCommand.Post(list, ECommand.AdminOperPost, oas, selector);
        }

        /// <summary>
        /// Inner-command failures are rewritten as ErrAdminInnerFailure carrying the error
        /// description, so callers see a uniform admin error code; a successful response is
        /// returned unchanged.
        /// </summary>
        private static async ETTask<DData> SendOper(System.Net.IPEndPoint innerIPPort, DData args)
        {
            DData oper = await InnerCommand.Send(innerIPPort, ECommand.AdminOper, args);
            if (!ErrType.IsSuccess(oper))
                return AdminResult.Error(ErrType.ErrAdminInnerFailure, ErrType.GetErrorDesc(oper));

            return oper;
        }

        /// <summary>
        /// Adapter that lets the handler-based fan-out feed each server's response, including
        /// failure payloads, to the same callback.
        /// </summary>
        private static async ETTask SendOper(AServerConfig config, DData args, Action<DData> handler)
        {
            DData response = await SendOper(config.InnerIPPort, args);
            handler(response);
        }

        /// <summary>
        /// Routes a role-scoped operation. An empty role is rejected first; then the dist number,
        /// when it names a known dist, wins over the role; otherwise the target server is the one
        /// whose app id RadixHelper.AppId derives from the role string.
        /// </summary>
        private static async ETTask<DData> SendRole(string role, AdminOper oper, DData args, int dist = 0)
        {
            if (string.IsNullOrEmpty(role))
                return AdminResult.Error(ErrType.ErrAdminNeedFormation);

            // With dist 0 or an unknown dist, GetDist yields null and routing falls through to the
            // role-derived app id.
            GameServerConfig config = GameServerConfigCategory.Instance.GetDist(dist);
            if (config == null)
            {
                try
                {
                    // A role string that cannot be decoded or maps to no config throws here; the
                    // exception is logged and reported as ErrAdminBadFormation instead of reaching
                    // Execute's generic handler.
                    config = GameServerConfigCategory.Instance.Get(RadixHelper.AppId(role));
                }
                catch (Exception e)
                {
                    Log.Error(e);
                    return AdminResult.Error(ErrType.ErrAdminBadFormation);
                }
            }

            // Reached when the config lookup returned null without throwing.
            if (config == null)
                return AdminResult.Error(ErrType.ErrAdminNotFoundDist);

            return await Send(config, oper, args);
        }

        /// <summary>
        /// Sends to exactly one dist; an unknown dist number returns ErrAdminNotFoundDist without
        /// sending anything.
        /// </summary>
        private static async ETTask<DData> SendSingleDist(int dist, AdminOper oper, DData args)
        {
            GameServerConfig config = GameServerConfigCategory.Instance.GetDist(dist);
            if (config == null)
                return AdminResult.Error(ErrType.ErrAdminNotFoundDist);

            DData oas = BuildOperArgs(oper, args);
            return await SendOper(config.InnerIPPort, oas);
        }

        private static async ETTask SendSingleDist(int dist, AdminOper oper, DData args, Action<DData> handler)
        {
            DData response = await SendSingleDist(dist, oper, args);
            handler(response);
        }

        /// <summary>
        /// Dist 0 means every Manager-type server from ManagerServer config, sent without the
        /// enabled filter; any other value targets that single dist.
        /// </summary>
        private static ETTask<DData> SendDist(int dist, AdminOper oper, DData args)
        {
            if (dist != 0)
                return SendSingleDist(dist, oper, args);

            var list = App.Config.ManagerServer.GetServers(AppType.Manager);
            return Send(list, oper, args);
        }

        /// <summary>
        /// Like SendDist, but for dist 0 it first refreshes the dist table and then sends only to
        /// servers whose DistCfg exists and is not disabled, so disabled or unregistered dists are
        /// skipped silently.
        /// </summary>
        private static async ETTask<DData> SendActivedDist(int dist, AdminOper oper, DData args)
        {
            // 单服
            if (dist != 0)
                return await SendSingleDist(dist, oper, args);

            // 全服
            await ManagerServerSystem.UpdateDists(SingleComponent<ManagerServerComponent>.Instance);
            // The list is read after UpdateDists completes so the selector below judges each
            // server against the refreshed DistCfg entries.
            List<AServerConfig> list = App.Config.ManagerServer.GetServers(AppType.Manager);
            return await Send(list, oper, args, v =>
            {
                DistCfg distCfg = ManagerServerSystem.GetDist(SingleComponent<ManagerServerComponent>.Instance, v.AppIdStr);
                return distCfg != null && !distCfg.Disable;
            });
        }

        /// <summary>
        /// Handler-based twin of SendActivedDist: a single dist reports its one response, while
        /// dist 0 reports each enabled server's response individually with no aggregate result.
        /// </summary>
        private static async ETTask SendActivedDist(int dist, AdminOper oper, DData args, Action<DData> handler)
        {
            // 单服
            if (dist != 0)
            {
                await SendSingleDist(dist, oper, args, handler);
                return;
            }

            // 全服
            await ManagerServerSystem.UpdateDists(SingleComponent<ManagerServerComponent>.Instance);
            List<AServerConfig> list = App.Config.ManagerServer.GetServers(AppType.Manager);
            await Send(list, oper, args, v =>
            {
                DistCfg distCfg = ManagerServerSystem.GetDist(SingleComponent<ManagerServerComponent>.Instance, v.AppIdStr);
                return distCfg != null && !distCfg.Disable;
            }, handler);
        }

        /// <summary>
        /// Routes to the login server attached to the dist rather than the game server; the enable,
        /// register limit and priority commands go this way.
        /// </summary>
        private static async ETTask<DData> SendLoginByDist(int dist, AdminOper oper, DData args)
        {
            GameServerConfig config = GameServerConfigCategory.Instance.GetDist(dist);
            if (config == null)
                return AdminResult.Error(ErrType.ErrAdminNotFoundDist);

            DData oas = BuildOperArgs(oper, args);
            return await SendOper(config.LoginServer.InnerIPPort, oas);
        }

        /// <summary>
        /// Picks one charge server via Select(RandomX.I); if none is returned the call fails with
        /// ErrAdminInnerFailure before building the envelope.
        /// </summary>
        private static async ETTask<DData> SendChargeServer(AdminOper oper, DData args)
        {
            ChargeServerConfig config = ChargeServerConfigCategory.Instance.Select(RandomX.I);
            if (config == null)
                return AdminResult.Error(ErrType.ErrAdminInnerFailure);

            DData oas = BuildOperArgs(oper, args);
            return await SendOper(config.InnerIPPort, oas);
        }

        /// <summary>
        /// Sends to every dist server config with the aggregated failure reporting of the list
        /// overload.
        /// </summary>
        private static ETTask<DData> SendDistServers(AdminOper oper, DData args)
        {
            return Send(DistServerConfigCategory.Instance.Values, oper, args);
        }

        #endregion

        #region 辅助

        /// <summary>
        /// Marked Conditional("DEBUG"), so calls to it are removed by the compiler in builds
        /// without that symbol and the key checks only run in debug builds.
        /// </summary>
        [Conditional("DEBUG")]
        protected void Require(DData data, params string[] keys)
        {
            foreach (string key in keys)
            {
                if (!data.ContainsKey(key))
                    throw new WebAdminMissArgumentException(key);
            }
        }

        [Conditional("DEBUG")]
        protected void Require(bool assert, DData data, params string[] keys)
        {
        }

        /// <summary>
        /// Throws WebAdminGrantException when the caller's privilege is below the threshold;
        /// Execute maps that to AdminResult.Privilege, so handlers can call it inline and stop.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected void Privilege(AdminUser user, int privilege)
        {
            if (user.Privilege < privilege)
                throw new WebAdminGrantException();
        }

        #endregion

        #region 管理员接口

        /// <summary>
        /// Accounts are 3 to 8 characters of letters or digits, case-insensitive: "ab1" passes,
        /// "ab" and "abc_1" fail.
        /// </summary>
        protected Regex m_AccountRegex = new Regex("^[a-z0-9]{3,8}$", RegexOptions.IgnoreCase);
        /// <summary>
        /// Passwords are 8 to 16 characters from digits, letters and non-word characters, and the
        /// two lookaheads reject all-digit and all-letter strings: "abc12345" passes, "12345678"
        /// and "abcdefgh" fail. Underscore is a word character outside the listed ranges, so it is
        /// not accepted.
        /// </summary>
        protected Regex m_PasswordRegex = new Regex(@"^(?![0-9]+$)(?![a-zA-Z]+$)[0-9A-Za-z\W]{8,16}$");

        protected bool IsValidAccount(string account)
        {
            if (string.IsNullOrEmpty(account))
                return false;

            return m_AccountRegex.IsMatch(account);
        }

        protected bool IsValidPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
                return false;

            return m_PasswordRegex.IsMatch(password);
        }

        /// <summary>
        /// Changes a password either for the caller's own account or, with privilege 99 or more,
        /// for a lower-privileged account. The new password arrives base64-encoded; it is decoded
        /// only for validation and passed to SetPassword in the form it was received.
        /// </summary>
        [WebAdminApiAttribute(0)]
        public async ETTask<DData> UserSetPassword(AdminUser user, DData args)
        {
            string account = args.QueryString("account");
            string password = args.QueryString("password");
            // A null or malformed base64 value is handled by FromBase64 and then IsValidPassword;
            // an empty decoded string fails the check.
            if (!IsValidPassword(Security.FromBase64(password)))
                return AdminResult.Error(ErrType.ErrAdminBadPassword);

            if (account == user.Account)
            {
                // Privilege 100 accounts cannot change their own password through this command.
                if (user.Privilege == 100)
                    return AdminResult.Error(ErrType.ErrAdminNotSetSelf);

                // Changing one's own password requires the current one in "raw"; a mismatch
                // returns ErrAdminBadTargetPassword before anything is written.
                string raw = args.QueryString("raw");
                if (!WebAdminSystem.CheckPassword(user, raw))
                    return AdminResult.Error(ErrType.ErrAdminBadTargetPassword);
                await WebAdminSystem.SetPassword(user, password);
            }
            else
            {
                // Acting on someone else's account needs privilege 99 or more; Privilege throws
                // otherwise.
                Privilege(user, 99);

                AdminUser target = await WebAdminSystem.GetOrLoad(SingleComponent<WebAdminComponent>.Instance, account);
                if (target == null)
                    return AdminResult.Error(ErrType.ErrAdminMissTargetUser);

                // The target must rank strictly below the caller, so two privilege 99 accounts
                // cannot reset each other.
                if (target.Privilege >= user.Privilege)
                    return AdminResult.Error(ErrType.ErrAdminNotSetSelf);

                await WebAdminSystem.SetPassword(target, password);
                // Token is refreshed only on this branch, after another admin's password changes.
                WebAdminSystem.UpdateToken(SingleComponent<WebAdminComponent>.Instance, target);
            }

            return AdminResult.Success();
        }

        /// <summary>
        /// Renames an admin with the same self and other-account rules as UserSetPassword; the name
        /// itself is not validated.
        /// </summary>
        [WebAdminApiAttribute(0)]
        public async ETTask<DData> UserSetName(AdminUser user, DData args)
        {
            string account = args.QueryString("account");
            string name = args.QueryString("name");
            if (user.Account == account)
            {
                if (user.Privilege == 100)
                    return AdminResult.Error(ErrType.ErrAdminNotSetSelf);

                await WebAdminSystem.SetName(user, name);
            }
            else
            {
                Privilege(user, 99);

                AdminUser target = await WebAdminSystem.GetOrLoad(SingleComponent<WebAdminComponent>.Instance, account);
                if (target == null)
                    return AdminResult.Error(ErrType.ErrAdminMissTargetUser);

                if (target.Privilege >= user.Privilege)
                    return AdminResult.Error(ErrType.ErrAdminNotSetSelf);

                await WebAdminSystem.SetName(target, name);
            }

            return AdminResult.Success();
        }

        /// <summary>
        /// Creates an admin account. The account and the decoded password must pass their regexes,
        /// and the new privilege must be strictly below the caller's: a caller at 99 can create up
        /// to 98, a caller at 100 up to 99.
        /// </summary>
        [WebAdminApiAttribute(1)]
        public async ETTask<DData> UserAdd(AdminUser user, DData args)
        {
            string account = args.QueryString("account");
            if (!IsValidAccount(account))
                return AdminResult.Error(ErrType.ErrAdminBadAccount);

            string password = args.QueryString("password");
            if (!IsValidPassword(Security.FromBase64(password)))
                return AdminResult.Error(ErrType.ErrAdminBadPassword);

            int privilege = args.QueryInt("privilege");
            if (user.Privilege <= privilege)
                return AdminResult.Error(ErrType.ErrAdminBadPrivilege);

            long permission = args.QueryLong("permission");
            // Bit index 0 is always set on the granted mask; below privilege 99 bit index 1 is
            // also cleared, whatever the request asked for.
            BitsHelper.SetBit(ref permission, 0, true);
            if (privilege < 99)
            {
                BitsHelper.SetBit(ref permission, 1, false);
            }
            else
            {
                // Privilege 99 and above gets long.MaxValue, every bit except the sign bit,
                // replacing the requested mask.
                permission = 0x7fffffffffffffff;
            }

            AdminUser target = AdminUser.Create(account, password, privilege, permission, args.QueryString("name"));
            // Written only if the account field does not already exist in the hash, so a duplicate
            // account yields ErrAdminExistUser and leaves the stored record unchanged.
            bool result = await Redis.GLOBAL.SetHashIfNotExistsAsync(HASH_KEY, account, target.ToRedis());
            if (!result)
                return AdminResult.Error(ErrType.ErrAdminExistUser);

            return AdminResult.Success();
        }

        /// <summary>
        /// Deletes another admin of strictly lower privilege; deleting oneself is refused before
        /// any lookup.
        /// </summary>
        [WebAdminApiAttribute(1)]
        public async ETTask<DData> UserDelete(AdminUser user, DData args)
        {
            string account = args.QueryString("account");
            if (user.Account == account)
                return AdminResult.Error(ErrType.ErrAdminNotSetSelf);

            AdminUser target = await WebAdminSystem.GetOrLoad(SingleComponent<WebAdminComponent>.Instance, account);
            if (target == null)
                return AdminResult.Error(ErrType.ErrAdminMissTargetUser);

            if (user.Privilege <= target.Privilege)
                return AdminResult.Error(ErrType.ErrAdminBadPrivilege);

            // The Redis record is removed before the in-memory session is logged out.
            await Redis.GLOBAL.SafeRemoveHashAsync(HASH_KEY, account);
            WebAdminSystem.Logout(SingleComponent<WebAdminComponent>.Instance, target);
            return AdminResult.Success();
        }

        /// <summary>
        /// Replaces another admin's permission mask; the caller must outrank the target, and the
        /// same forced bits as UserAdd apply.
        /// </summary>
        [WebAdminApiAttribute(1)]
        public async ETTask<DData> UserGrant(AdminUser user, DData args)
        {
            string account = args.QueryString("account");
            if (user.Account == account)
                return AdminResult.Error(ErrType.ErrAdminNotSetSelf);

            AdminUser target = await WebAdminSystem.GetOrLoad(SingleComponent<WebAdminComponent>.Instance, account);
            if (target == null)
                return AdminResult.Error(ErrType.ErrAdminMissTargetUser);

            if (user.Privilege <= target.Privilege)
                return AdminResult.Error(ErrType.ErrAdminBadPrivilege);

            long permission = args.QueryLong("permission");
            BitsHelper.SetBit(ref permission, 0, true);
            // The bit index 1 rule looks at the target's privilege here, not the caller's; unlike
            // UserAdd, a target at 99 or above keeps the requested mask instead of long.MaxValue.
            if (target.Privilege < 99)
                BitsHelper.SetBit(ref permission, 1, false);

            await WebAdminSystem.SetPermission(target, permission);
            WebAdminSystem.UpdateToken(SingleComponent<WebAdminComponent>.Instance, target);
            return AdminResult.Success();
        }

        /// <summary>
        /// Lists admin accounts from the Redis hash, skipping any whose privilege is above the
        /// caller's own.
        /// </summary>
        [WebAdminApiAttribute(1)]
        public async ETTask<DData> UserGetAll(AdminUser user, DData args)
        {
            Dictionary<string, string> all = await Redis.GLOBAL.GetHashAllAsync(HASH_KEY);
            List<DData> users = new List<DData>();
            foreach (var keyValue in all)
            {
                // A user already loaded in the component is preferred over the stored record, so
                // live state such as a refreshed token is what gets exported.
                AdminUser info = WebAdminSystem.GetUser(SingleComponent<WebAdminComponent>.Instance, keyValue.Key);
                if (info == null)
                    info = AdminUser.Restore(keyValue.Value);

                if (user.Privilege >= info.Privilege)
                    users.Add(info.ExportForUser());
            }

            return AdminResult.Success(new DData("users", users));
        }

        #endregion

        #region 服务器

        /// <summary>
        /// Only answers on an AllServer process; elsewhere it returns NotSupport. The timestamp is
        /// UTC in round-trip "o" format.
        /// </summary>
        [WebAdminApiAttribute(0)]
        public ETTask<DData> AdminPing(AdminUser user, DData args)
        {
            if (App.AppType != AppType.AllServer)
                return ETTask.FromResult(AdminResult.NotSupport, false);

            return ETTask.FromResult(AdminResult.Success(new DData("appType", App.AppType.ToString(), "ts", DateTime.UtcNow.ToString("o"))), false);
        }

        /// <summary>
        /// Awaits the reload of ServerStateComponent, so the success result is returned only once
        /// the reload has completed; AllServer only.
        /// </summary>
        [WebAdminApiAttribute(0)]
        public async ETTask<DData> Reload(AdminUser user, DData args)
        {
            if (App.AppType != AppType.AllServer)
                return AdminResult.NotSupport;

            await ServerStateComponentSystem.Reload(SingleComponent<ServerStateComponent>.Instance);
            return AdminResult.Success();
        }

        /// <summary>
        /// Returns success immediately and starts the shutdown sequence in the background with
        /// Coroutine, so the caller gets a reply before the process stops; AllServer only.
        /// </summary>
        [WebAdminApiAttribute(0)]
        public ETTask<DData> Shutdown(AdminUser user, DData args)
        {
            if (App.AppType != AppType.AllServer)
                return ETTask.FromResult(AdminResult.NotSupport, false);

            DoShutdownAsync().Coroutine();
            return ETTask.FromResult(AdminResult.Success(), false);
        }

        /// <summary>
        /// Waits, shuts down server state, waits again, then exits with code 0. The waits swallow
        /// any exception and a shutdown failure is only logged, so the process exits even if a step
        /// fails.
        /// </summary>
        private async ETVoid DoShutdownAsync()
        {
            try
            {
                await TimerComponent.Instance.WaitAsync(1000);
            }
            catch
            {
            }

            try
            {
                await ServerStateComponentSystem.Shutdown(SingleComponent<ServerStateComponent>.Instance);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            try
            {
                await TimerComponent.Instance.WaitAsync(1000);
            }
            catch
            {
            }

            Environment.Exit(0);
        }

        #endregion

        #region 通告

        /// <summary>
        /// Throws a bad-argument exception on empty content, which Execute turns into
        /// ErrAdminHornIllegalContent; the role key is added only when a role is given.
        /// </summary>
        private static DData BuildHorn(string content, string role = null)
        {
            if (string.IsNullOrEmpty(content))
                throw new WebAdminBadArgumentException(ErrType.ErrAdminHornIllegalContent);

            if (!string.IsNullOrEmpty(role))
                return new DData("role", role, "content", content);

            return new DData("content", content);
        }

        /// <summary>
        /// Role-scoped horn goes through SendRole, so dist takes precedence over the role-derived
        /// server.
        /// </summary>
        private static ETTask<DData> SendRoleHorn(string role, DData data, int dist)
        {
            return SendRole(role, AdminOper.SendHornRole, data, dist);
        }

        /// <summary>
        /// Batch helper: records a failed response under the role's name in the shared failure map
        /// and leaves successes out.
        /// </summary>
        private static async ETTask SendRoleHorn(DData result, string role, DData data, int dist)
        {
            DData response = await SendRoleHorn(role, data, dist);
            if (!AdminResult.IsSuccess(response))
                result.Set(role, response);
        }

        /// <summary>
        /// Dist 0 broadcasts through SendDist to all Manager-type servers, enabled or not.
        /// </summary>
        private static ETTask<DData> SendDistHorn(int dist, DData data)
        {
            return SendDist(dist, AdminOper.SendHornDist, data);
        }

        /// <summary>
        /// Failures are keyed by the dist number as text.
        /// </summary>
        private static async ETTask SendDistHorn(DData result, int dist, DData data)
        {
            DData response = await SendDistHorn(dist, data);
            if (!AdminResult.IsSuccess(response))
                result.Set(dist.ToString(), response);
        }

        /// <summary>
        /// Single-role horn; the role value is used both in the payload and for routing.
        /// </summary>
        [WebAdminApiAttribute(12)]
        public ETTask<DData> SendHornRole(AdminUser user, DData args)
        {
            string role = args.QueryString("role");
            DData data = BuildHorn(args.QueryString("content"), role);
            return SendRoleHorn(role, data, args.QueryInt("dist"));
        }

        /// <summary>
        /// Sends one horn per role concurrently. An empty content throws while building the first
        /// role's payload, before any send has been added.
        /// </summary>
        [WebAdminApiAttribute(12)]
        public async ETTask<DData> SendHornRoleBatch(AdminUser user, DData args)
        {
            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                throw new WebAdminBadArgumentException(ErrType.ErrAdminRoleListEmpty);

            int dist = args.QueryInt("dist");

            string content = args.QueryString("content");
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (string role in list)
                {
                    // Each role gets its own payload because BuildHorn embeds the role in the
                    // data.
                    task.Add(SendRoleHorn(failure, role, BuildHorn(content, role), dist));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        /// <summary>
        /// Sends a horn to one dist, or to all Manager-type servers when dist is 0 or absent.
        /// </summary>
        [WebAdminApiAttribute(13)]
        public ETTask<DData> SendHornDist(AdminUser user, DData args)
        {
            return SendDistHorn(args.QueryInt("dist"), BuildHorn(args.QueryString("content")));
        }

        /// <summary>
        /// Content is validated before the list is read. With no list, or an empty one, the horn
        /// goes to every Manager-type server; otherwise to each listed dist concurrently,
        /// collecting per-dist failures.
        /// </summary>
        [WebAdminApiAttribute(13)]
        public async ETTask<DData> SendHornDistBatch(AdminUser user, DData args)
        {
            DData data = BuildHorn(args.QueryString("content"));
            int[] list = args.QueryIntArray("list", false);
            if (list == null || list.Length == 0)
                return await SendDistHorn(0, data);

            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (int dist in list)
                {
                    task.Add(SendDistHorn(failure, dist, data));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        /// <summary>
        /// Schedules a repeating dist horn. Begin, interval and limit are passed to
        /// AdminTask.Create as given; only empty content is rejected here.
        /// </summary>
        [WebAdminApiAttribute(13)]
        public async ETTask<DData> AddHornTask(AdminUser user, DData args)
        {
            string content = args.QueryString("content");
            if (string.IsNullOrEmpty(content))
                return AdminResult.Error(ErrType.ErrAdminHornIllegalContent);

            AdminHornTask task = AdminTask.Create<AdminHornTask>(user.Account, args.QueryInt("begin"), args.QueryInt("interval"), args.QueryInt("limit"));
            // The list is optional; when the stored targets reach SendHornDistBatch as null or
            // empty at run time, the horn is sent to every Manager-type server.
            task.Targets = args.QueryIntArray("list", false);
            task.Content = args.QueryString("content");

            return await WebAdminSystem.AddTaskAsync(SingleComponent<WebAdminComponent>.Instance, task);
        }

        /// <summary>
        /// Removes a scheduled horn task by its "id".
        /// </summary>
        [WebAdminApiAttribute(13)]
        public ETTask<DData> DelHornTask(AdminUser user, DData args)
        {
            return WebAdminSystem.DelTaskAsync<AdminHornTask>(SingleComponent<WebAdminComponent>.Instance, args.QueryLong("id"));
        }

        /// <summary>
        /// Returns the exported horn tasks of the component; the awaited CompletedTask only lets
        /// the method be async.
        /// </summary>
        [WebAdminApiAttribute(13)]
        public async ETTask<DData> GetHornTask(AdminUser user, DData args)
        {
            var list = WebAdminSystem.ExportTasks<AdminHornTask>(SingleComponent<WebAdminComponent>.Instance);
            await ETTask.CompletedTask;
            return AdminResult.Success(new DData("list", list));
        }

        #endregion

        #region 角色存档导出

        /// <summary>
        /// Exports a legion's stored data by its GUID, routing to the game server whose app id is
        /// derived from the GUID.
        /// </summary>
        [WebAdminApiAttribute(17)]
        public async ETTask<DData> QueryLegionLowDataByGuid(AdminUser user, DData args)
        {
            string legion = args.QueryString("legion");
            // The GUID must be non-blank, at most 11 characters, decode to a positive value, and
            // re-encode to exactly the same string, which rejects any text that decodes but is not
            // in canonical form.
            if (string.IsNullOrWhiteSpace(legion) || legion.Length > 11 || !RadixHelper.IsUID(legion) || RadixHelper.UID(legion) <= 0 || RadixHelper.UID(RadixHelper.UID(legion)) != legion)
                return AdminResult.Error(ErrType.ErrAdminMissArgument, "Invalid legion GUID");

            int dist = args.QueryInt("dist");
            // Dist is optional: 0 means no check, a negative value is rejected, and a positive one
            // must exist.
            if (dist < 0 || (dist > 0 && GameServerConfigCategory.Instance.GetDist(dist) == null))
                return AdminResult.Error(ErrType.ErrAdminNotFoundDist);

            // Config.Get on a derived app id is outside a try block, so a lookup that throws goes
            // to Execute's generic exception handler.
            GameServerConfig config = GameServerConfigCategory.Instance.Get(RadixHelper.AppId(legion));
            if (config == null)
                return AdminResult.Error(ErrType.ErrAdminNotFoundDist);

            // A given dist must match the legion's home dist; the request is refused instead of
            // being sent to a different server.
            if (dist > 0 && config.DistId != dist)
                return AdminResult.Error(ErrType.ErrAdminMissArgument, "District does not match the legion GUID");

            return await Send(config, AdminOper.ExportLegionLowData, new DData("legion", legion));
        }

        /// <summary>
        /// Name lookup needs an explicit dist, because a name carries no routing information; the
        /// name is limited to 128 characters and sent with "type" 1.
        /// </summary>
        [WebAdminApiAttribute(17)]
        public async ETTask<DData> QueryLegionLowDataByName(AdminUser user, DData args)
        {
            string legion = args.QueryString("legion");
            if (string.IsNullOrWhiteSpace(legion) || legion.Length > 128)
                return AdminResult.Argument;

            int dist = args.QueryInt("dist");
            GameServerConfig config = dist > 0 ? GameServerConfigCategory.Instance.GetDist(dist) : null;
            if (config == null)
                return AdminResult.Error(ErrType.ErrAdminNotFoundDist);

            return await Send(config, AdminOper.ExportLegionLowData, new DData("legion", legion, "type", 1));
        }

        #endregion

        #region 邮件

        /// <summary>
        /// Fluent builder that collects mail fields into one DData; each setter returns the builder
        /// for chaining and Export produces the payload.
        /// </summary>
        public class MailBuilder
        {
            private DData m_Data;

            public MailBuilder(string title, string content)
            {
                m_Data = new DData("title", title, "content", content);
            }

            public bool HasAttach()
            {
                return m_Data.ContainsKey("attach");
            }

            /// <summary>
            /// Null or empty attachments are ignored, so HasAttach stays false rather than holding
            /// an empty array.
            /// </summary>
            public MailBuilder SetAttach(DData[] data)
            {
                if (data != null && data.Length > 0)
                    m_Data.Set("attach", data);

                return this;
            }

            /// <summary>
            /// Empty bonus lists are ignored, same as the array overload.
            /// </summary>
            public MailBuilder SetAttach(BonusInfos infos)
            {
                if (infos != null && !infos.IsEmpty)
                    m_Data.Set("attach", infos.ToArray());

                return this;
            }

            /// <summary>
            /// A time of 0 or less leaves the time field unset.
            /// </summary>
            public MailBuilder SetSendTime(int time)
            {
                if (time > 0)
                    m_Data.Set("time", time);

                return this;
            }

            public MailBuilder SetKeepMailTime()
            {
                m_Data.Set("keep", true);
                return this;
            }

            public MailBuilder SetRoleCreated()
            {
                m_Data.Set("created", true);
                return this;
            }

            /// <summary>设置收信角色等级最小值</summary>
            public MailBuilder SetRoleLevel(int level)
            {
                m_Data.Set("level", level);
                return this;
            }

            /// <summary>设置收信角色VIP等级最小值</summary>
            public MailBuilder SetVipLevel(int level)
            {
                m_Data.Set("vip", level);
                return this;
            }

            /// <summary>设置收信角色渠道</summary>
            public MailBuilder SetChannel(int channel)
            {
                m_Data.Set("channel", channel);
                return this;
            }

            /// <summary>
            /// Returns a new DData built from the collected fields rather than m_Data itself.
            /// </summary>
            public DData Export()
            {
                return new DData(m_Data);
            }

            /// <summary>
            /// JSON text of the collected fields, for logging.
            /// </summary>
            public override string ToString()
            {
                return Serializer.JsonText.Serialize(m_Data);
            }
        }

        /// <summary>
        /// Plain builder with only title and content.
        /// </summary>
        public static MailBuilder CreateMail(string title, string content)
        {
            return new MailBuilder(title, content);
        }

        /// <summary>
        /// Preset for mails to everyone: flags "created" and "keep" are set before any other
        /// option.
        /// </summary>
        public static MailBuilder CreateEveryoneMail(string title, string content)
        {
            MailBuilder builder = new MailBuilder(title, content);
            builder.SetRoleCreated().SetKeepMailTime();
            return builder;
        }

        /// <summary>
        /// Validates and builds a personal admin mail: the title must not be blank, the content
        /// must not be empty, and when hasAttach is true the "attach" array must be non-empty.
        /// Every rejection is a bad-argument exception, which Execute turns into its error code.
        /// </summary>
        private static DData BuildRoleMail(DData args, bool hasAttach)
        {
            string title = args.QueryString("title");
            if (string.IsNullOrWhiteSpace(title))
                throw new WebAdminBadArgumentException(ErrType.ErrAdminMailBadTitle);

            string content = args.QueryString("content");
            if (string.IsNullOrEmpty(content))
                throw new WebAdminBadArgumentException(ErrType.ErrAdminMailBadContent);

            if (hasAttach)
            {
                DData[] attach = args.QueryDataArray("attach");
                if (attach == null || attach.Length == 0)
                    throw new WebAdminBadArgumentException(ErrType.ErrAdminMailBadAttach);

                // Attached mails are tagged with MailType.Admin and the sender label passed to
                // SetAttach; "time" is forwarded to SetSendTime as read, 0 when absent.
                return Mail.Personal.Create(title, content)
                    .SetType((int)MailType.Admin)
                    .SetAttach(attach, "管理员", false)
                    .SetSendTime(args.QueryInt("time"))
                    .Export();
            }
            else
            {
                return Mail.Personal.Create(title, content)
                    .SetType((int)MailType.Admin)
                    .SetSendTime(args.QueryInt("time"))
                    .Export();
            }
        }

        /// <summary>
        /// The payload nests the built mail under "mail" with the role as "target", and routing
        /// follows SendRole.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static ETTask<DData> SendRoleMail(string role, DData mail, int dist)
        {
            return SendRole(role, AdminOper.SendMailRole, new DData("target", role, "mail", mail), dist);
        }

        /// <summary>
        /// Records a failed response under the role name; used by the personal mail batch handlers.
        /// </summary>
        private static async ETTask SendRoleMail(DData result, string role, DData data, int dist)
        {
            DData response = await SendRoleMail(role, data, dist);
            if (!AdminResult.IsSuccess(response))
                result.Set(role, response);
        }

        /// <summary>
        /// Sends a configured mail to one role with SendMailConfig and records a failure under the
        /// role name.
        /// </summary>
        private static async ETTask SendRoleMailConfig(DData result, string role, DData data, int dist)
        {
            DData response = await SendRole(role, AdminOper.SendMailConfig, data, dist);
            if (!AdminResult.IsSuccess(response))
                result.Set(role, response);
        }

        /// <summary>
        /// Builds an all-players mail with the same title, content and attachment checks as
        /// BuildRoleMail, then applies optional filters read from args.
        /// </summary>
        private static DData BuildEveryoneMail(DData args, bool hasAttach)
        {
            string title = args.QueryString("title");
            if (string.IsNullOrWhiteSpace(title))
                throw new WebAdminBadArgumentException(ErrType.ErrAdminMailBadTitle);

            string content = args.QueryString("content");
            if (string.IsNullOrEmpty(content))
                throw new WebAdminBadArgumentException(ErrType.ErrAdminMailBadContent);

            var mm = Mail.Everyone.Create(title, content).SetType((int)MailType.Admin);
            if (hasAttach)
            {
                DData[] attach = args.QueryDataArray("attach");
                if (attach == null || attach.Length == 0)
                    throw new WebAdminBadArgumentException(ErrType.ErrAdminMailBadAttach);

                mm.SetAttach(attach, "管理员", false);
            }

            // Time is read as a long here, unlike the int read in BuildRoleMail.
            mm.SetSendTime(args.QueryLong("time"));
            // "created" and "keep" default to false when absent.
            if (args.QueryBoolean("created", false))
                mm.CheckRoleCreated();
            if (args.QueryBoolean("keep", false))
                mm.KeepSendTime();

            // VIP level, role level and channel filters apply only when the value is positive, so
            // 0 or an absent key means no filter.
            int vip = args.QueryInt("vip");
            if (vip > 0)
                mm.SetVipLevel(vip);

            int level = args.QueryInt("level");
            if (level > 0)
                mm.SetRoleLevel(level);

            int channel = args.QueryInt("channel");
            if (channel > 0)
                mm.SetChannel(channel);

            return mm.Export();
        }

        /// <summary>
        /// Uses SendActivedDist, so dist 0 reaches only the enabled dists after a refresh, unlike
        /// horns, which use SendDist.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static ETTask<DData> SendDistMail(int dist, DData mail)
        {
            return SendActivedDist(dist, AdminOper.SendMailDist, mail);
        }

        private static async ETTask SendDistMail(DData result, int dist, DData data)
        {
            DData response = await SendDistMail(dist, data);
            if (!AdminResult.IsSuccess(response))
                result.Set(dist.ToString(), response);
        }

        /// <summary>
        /// Sends a configured mail to one dist, or to all enabled dists for 0, and records a
        /// failure under the dist number.
        /// </summary>
        private static async ETTask SendDistMailConfig(DData result, int dist, DData data)
        {
            DData response = await SendActivedDist(dist, AdminOper.SendMailConfig, data);
            if (!AdminResult.IsSuccess(response))
                result.Set(dist.ToString(), response);
        }

        #region 个人邮件

        /// <summary>
        /// Single personal mail without attachments; role routing follows SendRole.
        /// </summary>
        [WebAdminApiAttribute(8)]
        public ETTask<DData> SendMailRoleMessage(AdminUser user, DData args)
        {
            DData data = BuildRoleMail(args, false);
            return SendRoleMail(args.QueryString("role"), data, args.QueryInt("dist"));
        }

        [WebAdminApiAttribute(8)]
        public async ETTask<DData> SendMailRoleMessageBatch(AdminUser user, DData args)
        {
            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                throw new WebAdminBadArgumentException(ErrType.ErrAdminRoleListEmpty);

            // The mail is built and validated once and the same payload object is reused for every
            // role in the list.
            DData data = BuildRoleMail(args, false);

            int dist = args.QueryInt("dist");
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (string role in list)
                {
                    task.Add(SendRoleMail(failure, role, data, dist));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        /// <summary>
        /// Personal mail with attachments; BuildRoleMail rejects it when "attach" is missing or
        /// empty.
        /// </summary>
        [WebAdminApiAttribute(9, true)]
        public ETTask<DData> SendMailRoleAttach(AdminUser user, DData args)
        {
            DData data = BuildRoleMail(args, true);
            return SendRoleMail(args.QueryString("role"), data, args.QueryInt("dist"));
        }

        /// <summary>
        /// Batch of the attached personal mail; the role list is checked before the mail is built,
        /// so an empty list is reported even if the mail is also invalid.
        /// </summary>
        [WebAdminApiAttribute(9, true)]
        public async ETTask<DData> SendMailRoleAttachBatch(AdminUser user, DData args)
        {
            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                throw new WebAdminBadArgumentException(ErrType.ErrAdminRoleListEmpty);

            DData data = BuildRoleMail(args, true);

            int dist = args.QueryInt("dist");
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (string role in list)
                {
                    task.Add(SendRoleMail(failure, role, data, dist));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        /// <summary>
        /// Forwards the whole args object to the role's server with SendMailConfig, so that server
        /// reads whatever keys the request carried.
        /// </summary>
        [WebAdminApiAttribute(9, true)]
        public ETTask<DData> SendMailRoleConfig(AdminUser user, DData args)
        {
            return SendRole(args.QueryString("role"), AdminOper.SendMailConfig, args, args.QueryInt("dist"));
        }

        [WebAdminApiAttribute(9, true)]
        public async ETTask<DData> SendMailRoleConfigBatch(AdminUser user, DData args)
        {
            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                throw new WebAdminBadArgumentException(ErrType.ErrAdminRoleListEmpty);

            int dist = args.QueryInt("dist");
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (string role in list)
                {
                    // Unlike the single form, each role receives a minimal payload of just the
                    // role and the requested config "id".
                    DData data = new DData("role", role, "id", args.Query("id"));
                    task.Add(SendRoleMailConfig(failure, role, data, dist));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        #endregion 个人邮件

        #region 全服邮件

        /// <summary>
        /// Mail to all players of one dist, or of every enabled dist when dist is 0 or absent.
        /// </summary>
        [WebAdminApiAttribute(10, true)]
        public ETTask<DData> SendMailDistMessage(AdminUser user, DData args)
        {
            DData data = BuildEveryoneMail(args, false);
            return SendDistMail(args.QueryInt("dist"), data);
        }

        [WebAdminApiAttribute(10, true)]
        public async ETTask<DData> SendMailDistMessageBatch(AdminUser user, DData args)
        {
            DData data = BuildEveryoneMail(args, false);
            if (!AdminResult.IsSuccess(data))
                return data;

            // No list, or an empty one, sends once to all enabled dists; otherwise each listed
            // dist is sent concurrently and failures are collected by dist number.
            int[] list = args.QueryIntArray("list", false);
            if (list == null || list.Length == 0)
                return await SendDistMail(0, data);

            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (int dist in list)
                {
                    task.Add(SendDistMail(failure, dist, data));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        /// <summary>
        /// All-player mail with attachments; BuildEveryoneMail requires a non-empty "attach" array.
        /// </summary>
        [WebAdminApiAttribute(11, true)]
        public ETTask<DData> SendMailDistAttach(AdminUser user, DData args)
        {
            DData data = BuildEveryoneMail(args, true);
            return SendDistMail(args.QueryInt("dist"), data);
        }

        [WebAdminApiAttribute(11, true)]
        public async ETTask<DData> SendMailDistAttachBatch(AdminUser user, DData args)
        {
            DData data = BuildEveryoneMail(args, true);
            int[] list = args.QueryIntArray("list", false);
            if (list == null || list.Length == 0)
                return await SendDistMail(0, data);

            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (int dist in list)
                {
                    task.Add(SendDistMail(failure, dist, data));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        /// <summary>
        /// Forwards the whole args object with SendMailConfig to one dist or to all enabled dists.
        /// </summary>
        [WebAdminApiAttribute(11, true)]
        public ETTask<DData> SendMailDistConfig(AdminUser user, DData args)
        {
            return SendActivedDist(args.QueryInt("dist"), AdminOper.SendMailConfig, args);
        }

        [WebAdminApiAttribute(11, true)]
        public async ETTask<DData> SendMailDistConfigBatch(AdminUser user, DData args)
        {
            // Batch form sends only the config "id", not the rest of the request.
            DData data = new DData("id", args.Query("id"));
            int[] list = args.QueryIntArray("list", false);
            if (list == null || list.Length == 0)
                return await SendActivedDist(0, AdminOper.SendMailConfig, data);

            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (int dist in list)
                {
                    task.Add(SendDistMailConfig(failure, dist, data));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        #endregion 全服邮件

        #region 定时邮件

        /// <summary>
        /// Schedules a repeating personal mail. The mail fields are nested under "data"; the
        /// presence of attachments decides which batch command runs later.
        /// </summary>
        [WebAdminApiAttribute(9, true)]
        public async ETTask<DData> AddMailRoleTask(AdminUser user, DData args)
        {
            var list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                throw new WebAdminBadArgumentException(ErrType.ErrAdminRoleListEmpty);

            // A missing "data" object is not checked here; reading from it is left to the DData
            // query methods.
            DData content = args.QueryData("data");
            var data = content.QueryDataArray("attach", false);
            bool hasAttach = data != null && data.Length > 0;
            // Called only to validate; the built mail is discarded, and any bad title, content or
            // attachment throws before the task is created.
            BuildRoleMail(content, hasAttach);

            var task = AdminTask.Create<AdminRoleMailTask>(user.Account, args.QueryInt("begin"), args.QueryInt("interval"), args.QueryInt("limit"));
            task.Targets = list;
            // The raw request data is stored as text; DoRoleMailTask restores it and sets "time"
            // and "list" before invoking the batch command.
            task.Content = content.ToString();
            task.HasAttach = hasAttach;

            return await WebAdminSystem.AddTaskAsync(SingleComponent<WebAdminComponent>.Instance, task);
        }

        [WebAdminApiAttribute(9, true)]
        public ETTask<DData> DelMailRoleTask(AdminUser user, DData args)
        {
            return WebAdminSystem.DelTaskAsync<AdminRoleMailTask>(SingleComponent<WebAdminComponent>.Instance, args.QueryLong("id"));
        }

        /// <summary>
        /// Schedules a repeating all-player mail; validation is the same call as for personal
        /// mails, and targets are dist numbers.
        /// </summary>
        [WebAdminApiAttribute(9, true)]
        public async ETTask<DData> AddMailDistTask(AdminUser user, DData args)
        {
            DData content = args.QueryData("data");
            var data = content.QueryDataArray("attach", false);
            bool hasAttach = data != null && data.Length > 0;
            BuildRoleMail(content, hasAttach);

            var task = AdminTask.Create<AdminDistMailTask>(user.Account, args.QueryInt("begin"), args.QueryInt("interval"), args.QueryInt("limit"));
            // Optional: a null or empty list at run time makes the batch command send to all
            // enabled dists.
            task.Targets = args.QueryIntArray("list", false);
            task.Content = content.ToString();
            task.HasAttach = hasAttach;

            return await WebAdminSystem.AddTaskAsync(SingleComponent<WebAdminComponent>.Instance, task);
        }

        [WebAdminApiAttribute(11, true)]
        public ETTask<DData> DelMailDistTask(AdminUser user, DData args)
        {
            return WebAdminSystem.DelTaskAsync<AdminDistMailTask>(SingleComponent<WebAdminComponent>.Instance, args.QueryLong("id"));
        }

        #endregion 定时邮件

        #endregion 邮件

        #region 客服

        /// <summary>
        /// Writes the numeric state into the caller's args, overwriting any "state" the request
        /// sent, then asks one charge server to run the order query.
        /// </summary>
        private ETTask<DData> QueryOrderInternal(int state, DData args)
        {
            args.Set("state", state);
            return SendChargeServer(AdminOper.QueryOrder, args);
        }

        /// <summary>
        /// Each QueryOrder command only fixes the state number passed to the charge server; all
        /// other filters come from the request.
        /// </summary>
        [WebAdminApiAttribute(20)]
        public ETTask<DData> QueryOrderBuild(AdminUser user, DData args)
        {
            return QueryOrderInternal(0, args);
        }

        [WebAdminApiAttribute(20)]
        public ETTask<DData> QueryOrderPaid(AdminUser user, DData args)
        {
            return QueryOrderInternal(1, args);
        }

        [WebAdminApiAttribute(20)]
        public ETTask<DData> QueryOrderShipped(AdminUser user, DData args)
        {
            return QueryOrderInternal(2, args);
        }

        [WebAdminApiAttribute(20)]
        public ETTask<DData> QueryOrderRefund(AdminUser user, DData args)
        {
            return QueryOrderInternal(5, args);
        }

        [WebAdminApiAttribute(20)]
        public ETTask<DData> QueryOrderConsumed(AdminUser user, DData args)
        {
            return QueryOrderInternal(6, args);
        }

        /// <summary>
        /// Either "billNo" or "orderId" must be present; the whole request is then forwarded to the
        /// role's game server.
        /// </summary>
        [WebAdminApiAttribute(20, true)]
        public async ETTask<DData> RefundOrder(AdminUser user, DData args)
        {
            if (string.IsNullOrEmpty(args.QueryString("billNo")) && string.IsNullOrEmpty(args.QueryString("orderId")))
                return AdminResult.Error(ErrType.ErrAdminMissOrderId);

            DData result = await SendRole(args.QueryString("role"), AdminOper.RefundOrder, args, args.QueryInt("dist"));

            return result;
        }

        /// <summary>
        /// Same checks and routing as RefundOrder, with RepayOrder as the operation.
        /// </summary>
        [WebAdminApiAttribute(20, true)]
        public async ETTask<DData> RepayOrder(AdminUser user, DData args)
        {
            if (string.IsNullOrEmpty(args.QueryString("billNo")) && string.IsNullOrEmpty(args.QueryString("orderId")))
                return AdminResult.Error(ErrType.ErrAdminMissOrderId);

            DData result = await SendRole(args.QueryString("role"), AdminOper.RepayOrder, args, args.QueryInt("dist"));

            return result;
        }

        #endregion

        #region 运营

        /// <summary>
        /// Asks the first dist returned by GetAllDists for the gift type names; any dist is taken
        /// to answer the same way.
        /// </summary>
        [WebAdminApiAttribute(0)]
        public async ETTask<DData> GetGiftNames(AdminUser user, DData args)
        {
            GameServerConfig config;
            try
            {
                // An indexing failure, such as an empty dist list, is caught, logged and reported
                // as ErrAdminBadFormation.
                config = App.Config.ManagerServer.GetAllDists()[0];
            }
            catch (Exception e)
            {
                Log.Error(e);
                return AdminResult.Error(ErrType.ErrAdminBadFormation);
            }

            if (config == null)
                return AdminResult.Error(ErrType.ErrAdminNotFoundDist);

            return await Send(config, AdminOper.QueryGiftType, args);
        }

        #endregion 运营

        #region GM

        /// <summary>
        /// The new name must pass the word filter before the request is forwarded to the role's
        /// server.
        /// </summary>
        [WebAdminApiAttribute(7, true)]
        public async ETTask<DData> SetRoleName(AdminUser user, DData args)
        {
            if (!SingleComponent<WordFilterComponent>.Instance.IsLegalName(args.QueryString("name")))
                return AdminResult.Error(ErrType.ErrAdminIllegalName);

            return await SendRole(args.QueryString("role"), AdminOper.SetRoleName, args, args.QueryInt("dist"));
        }

        /// <summary>
        /// The party name is optional here, but a non-empty one must pass the word filter; routing
        /// uses "party" as the role string.
        /// </summary>
        [WebAdminApiAttribute(7, true)]
        public async ETTask<DData> SetPartyProfile(AdminUser user, DData args)
        {
            string name = args.QueryString("name");
            if (!string.IsNullOrEmpty(name) && !SingleComponent<WordFilterComponent>.Instance.IsLegalName(name))
                return AdminResult.Error(ErrType.ErrAdminIllegalName);

            return await SendRole(args.QueryString("party"), AdminOper.SetPartyProfile, args, args.QueryInt("dist"));
        }

        /// <summary>
        /// Ban time, notice and slogan reuse the SetPartyProfile operation with the whole request
        /// and no local checks; the receiving server reads the keys present.
        /// </summary>
        [WebAdminApiAttribute(7, true)]
        public ETTask<DData> SetPartyBanTime(AdminUser user, DData args)
        {
            return SendRole(args.QueryString("party"), AdminOper.SetPartyProfile, args, args.QueryInt("dist"));
        }

        [WebAdminApiAttribute(7, true)]
        public async ETTask<DData> SetPartyName(AdminUser user, DData args)
        {
            if (!SingleComponent<WordFilterComponent>.Instance.IsLegalName(args.QueryString("name")))
                return AdminResult.Error(ErrType.ErrAdminIllegalName);

            return await SendRole(args.QueryString("party"), AdminOper.SetPartyProfile, args, args.QueryInt("dist"));
        }

        [WebAdminApiAttribute(7, true)]
        public ETTask<DData> SetPartyNotice(AdminUser user, DData args)
        {
            return SendRole(args.QueryString("party"), AdminOper.SetPartyProfile, args, args.QueryInt("dist"));
        }

        [WebAdminApiAttribute(7, true)]
        public ETTask<DData> SetPartySlogan(AdminUser user, DData args)
        {
            return SendRole(args.QueryString("party"), AdminOper.SetPartyProfile, args, args.QueryInt("dist"));
        }

        /// <summary>
        /// Checks one fake-money entry, a non-empty "name" and "num" between 1 and 100000
        /// inclusive, e.g. 0 or 100001 is rejected as ErrAdminBadItemAmount, then forwards it to
        /// the role's server.
        /// </summary>
        private static async ETTask<DData> DoSendFakeMoney(DData args, int dist)
        {
            string name = args.QueryString("name");
            if (string.IsNullOrEmpty(name))
                return AdminResult.Error(ErrType.ErrAdminMissGMItem);

            int num = args.QueryInt("num");
            if (num <= 0 || num > 100000)
                return AdminResult.Error(ErrType.ErrAdminBadItemAmount);

            return await SendRole(args.QueryString("role"), AdminOper.SendFakeMoney, args, dist);
        }

        /// <summary>
        /// Batch helper that records a failed entry under its role name; a validation failure is
        /// recorded the same way as a send failure.
        /// </summary>
        private static async ETTask DoSendFakeMoney(DData result, DData data, int dist)
        {
            DData response = await DoSendFakeMoney(data, dist);
            if (!AdminResult.IsSuccess(response))
                result.Set(data.QueryString("role"), response);
        }

        [WebAdminApiAttribute(16, true)]
        public ETTask<DData> SendFakeMoney(AdminUser user, DData args)
        {
            return DoSendFakeMoney(args, args.QueryInt("dist"));
        }

        /// <summary>
        /// Each list element is a full entry with its own role, name and num, but all entries share
        /// the outer "dist".
        /// </summary>
        [WebAdminApiAttribute(16, true)]
        public async ETTask<DData> SendFakeMoneyBatch(AdminUser user, DData args)
        {
            DData[] list = args.QueryDataArray("list", false);
            if (list == null || list.Length == 0)
                return AdminResult.Error(ErrType.ErrAdminGMListEmpty);

            int dist = args.QueryInt("dist");
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (DData data in list)
                {
                    task.Add(DoSendFakeMoney(failure, data, dist));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        #endregion GM

        #region 角色

        /// <summary>
        /// Exports a role's stored data by GUID with "type" 0; routing follows SendRole.
        /// </summary>
        [WebAdminApiAttribute(17)]
        public ETTask<DData> GetRoleFile(AdminUser user, DData args)
        {
            string role = args.QueryString("role");
            DData data = new DData("role", role, "type", 0);
            return SendRole(role, AdminOper.ExportRole, data, args.QueryInt("dist"));
        }

        /// <summary>
        /// Export by role name uses "type" 1 and, because a name gives no route, dist 0 sends to
        /// all Manager-type servers.
        /// </summary>
        [WebAdminApiAttribute(17)]
        public ETTask<DData> GetRoleFileByName(AdminUser user, DData args)
        {
            DData data = new DData("role", args.Query("role"), "type", 1);
            return SendDist(args.QueryInt("dist"), AdminOper.ExportRole, data);
        }

        [WebAdminApiAttribute(17)]
        public ETTask<DData> GetRoleName(AdminUser user, DData args)
        {
            string role = args.QueryString("role");
            return SendRole(role, AdminOper.GetRoleName, args, args.QueryInt("dist"));
        }

        /// <summary>
        /// A successful response is merged into the shared result with Copy, while a failure is
        /// stored under the role name, so one map mixes names and errors.
        /// </summary>
        private static async ETTask GetRoleName(DData result, string role, int dist)
        {
            DData response = await SendRole(role, AdminOper.GetRoleName, new DData("role", role), dist);
            if (AdminResult.IsSuccess(response))
                result.Copy(response);
            else
                result.Set(role, response);
        }

        /// <summary>
        /// Returns the merged map directly, not wrapped in a success payload, and reports per-role
        /// failures inside it rather than as an error code.
        /// </summary>
        [WebAdminApiAttribute(17)]
        public async ETTask<DData> GetRoleNameBatch(AdminUser user, DData args)
        {
            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                return AdminResult.Error(ErrType.ErrAdminGMListEmpty);

            int dist = args.QueryInt("dist");
            DData result = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (string role in list)
                {
                    task.Add(GetRoleName(result, role, dist));
                }
                await task.Run();
            }

            return result;
        }

        /// <summary>
        /// Looks up a role on one dist, or on all enabled dists for 0, and maps each dist that
        /// answered successfully to the role it returned; failed dists are left out and the map is
        /// returned unwrapped.
        /// </summary>
        [WebAdminApiAttribute(17)]
        public async ETTask<DData> GetRoleGuid(AdminUser user, DData args)
        {
            int dist = args.QueryInt("dist");
            DData result = new DData();
            await SendActivedDist(dist, AdminOper.GetRoleGuid, args, response =>
            {
                if (AdminResult.IsSuccess(response))
                {
                    var data = AdminResult.GetSuccess(response);
                    // The key is the dist reported inside the success payload, so results from
                    // several dists do not overwrite one another.
                    result.Set(data.Query("dist").ToString(), data.Query("role"));
                }
            });
            return result;
        }

        [WebAdminApiAttribute(17)]
        public ETTask<DData> QueryItem(AdminUser user, DData args)
        {
            string role = args.QueryString("role");
            DData data = new DData("role", role, "item", args.QueryInt("item"));
            return SendRole(role, AdminOper.QueryItem, data, args.QueryInt("dist"));
        }

        /// <summary>
        /// Forwards item, type and num as integers, with 0 for any missing key.
        /// </summary>
        [WebAdminApiAttribute(18, true)]
        public ETTask<DData> SetItem(AdminUser user, DData args)
        {
            string role = args.QueryString("role");
            DData data = new DData("role", role, "item", args.QueryInt("item"), "type", args.QueryInt("type"), "num", args.QueryInt("num"));
            return SendRole(role, AdminOper.SetItem, data, args.QueryInt("dist"));
        }

        /// <summary>
        /// Kicks a role off its server; routing follows SendRole.
        /// </summary>
        [WebAdminApiAttribute(19)]
        public ETTask<DData> KickoutRole(AdminUser user, DData args)
        {
            string role = args.QueryString("role");
            DData data = new DData("role", role);
            return SendRole(role, AdminOper.KickoutRole, data, args.QueryInt("dist"));
        }

        /// <summary>
        /// Low-data export by GUID uses the role's server; the by-name form below needs SendDist
        /// with "type" 1.
        /// </summary>
        [WebAdminApiAttribute(17)]
        public ETTask<DData> QueryRoleLowDataByGuid(AdminUser user, DData args)
        {
            string role = args.QueryString("role");
            DData data = new DData("role", role);
            return SendRole(role, AdminOper.ExportRoleLowData, data, args.QueryInt("dist"));
        }

        [WebAdminApiAttribute(17)]
        public ETTask<DData> QueryRoleLowDataByName(AdminUser user, DData args)
        {
            DData data = new DData("role", args.Query("role"), "type", 1);
            return SendDist(args.QueryInt("dist"), AdminOper.ExportRoleLowData, data);
        }

        /// <summary>
        /// Created on first access; the job store lives in an "Analysis" directory next to the
        /// location returned for a probe role file, uses AdminApi.ValidAnalysisGuid for guids and
        /// logs errors.
        /// </summary>
        private static RoleAnalysisJobs AnalysisJobs => analysisJobs ??= new RoleAnalysisJobs(
            Path.Combine(Path.GetDirectoryName(App.Options.GetRoleFile("analysis-probe.txt", ".txt")), "Analysis"),
            AdminApi.ValidAnalysisGuid,
            e => Log.Error(e));
        private static RoleAnalysisJobs analysisJobs;

        /// <summary>
        /// Exports one role's analysis data while holding a slot from the shared gate for that
        /// GUID; order history is attached only when requested and permitted.
        /// </summary>
        [WebAdminApiAttribute(17)]
        public async ETTask<DData> GetRoleAnalysisFile(AdminUser user, DData args)
        {
            string guid = args.QueryString("role");
            if (!AdminApi.ValidAnalysisGuid(guid))
                return AdminResult.Error(ErrType.ErrAdminBadFormation);

            // Taken before the try so the finally can release it; a null admission is disposed
            // safely through the null-conditional call.
            var admission = AnalysisManagerGate.TryEnter(guid);
            try
            {
                if (admission == null)
                    return AdminResult.Error(ErrType.ErrAnalysisBusy);

                // The game server is asked for charge history only when the request wants orders
                // and the caller has privilege 99 or permission 20.
                DData result = await SendRole(guid, AdminOper.ExportRoleAnalysis, new DData("role", guid, "includeChargeHistory", args.QueryBoolean("includeOrders", false) && (user.Privilege >= 99 || user.CheckPermission(20))), args.QueryInt("dist"));
                if (!AdminResult.IsSuccess(result))
                    return result;

                DData data = result.QueryData("data");
                // The orders slot starts as "not_requested" and is replaced below by the order
                // data or by a status of "permission_denied" or "failed".
                data.Set("orders", new DData("status", "not_requested"));
                if (args.QueryBoolean("includeOrders", false))
                {
                    if (user.Privilege < 99 && !user.CheckPermission(20))
                        data.Set("orders", new DData("status", "permission_denied"));
                    else
                        try
                        {
                            // Up to 1000 orders with ledger data are read from a charge server; a
                            // failed response only marks the slot "failed" and the role export
                            // still succeeds.
                            var orderResult = await SendChargeServer(AdminOper.ExportRoleAnalysisOrders, new DData("role", guid, "limit", 1000, "ledger", true));
                            data.Set("orders", AdminResult.IsSuccess(orderResult) ? orderResult.QueryData("data") : new DData("status", "failed"));
                        }
                        catch (Exception e)
                        {
                            // Only the exception type name is stored, so no message text from the
                            // charge server reaches the caller.
                            data.Set("orders", new DData("status", "failed", "error", e.GetType().Name));
                        }
                }

                return result;
            }
            finally
            {
                admission?.Dispose();
            }
        }

        /// <summary>
        /// Static capability description for clients; nothing is queried. 8 &lt;&lt; 20 is
        /// 8,388,608 bytes and 300L &lt;&lt; 20 is 314,572,800 bytes.
        /// </summary>
        [WebAdminApiAttribute(17)]
        public async ETTask<DData> GetRoleAnalysisCapabilities(AdminUser user, DData args)
        {
            return AdminResult.Success(new DData(
                    "protocolVersion", 2, "schemaVersion", 1,
                    "scope", "manager; verify target services with a test export", "maxRoles", 100, "maxJobs", 2, "maxWorkers", 4,
                    "gameReadConcurrency", 2, "orderReadConcurrency", 2,
                    "maxRoleBytes", 8 << 20, "maxBatchBytes", 300L << 20,
                    "rankTopMax", 256, "rankTopClampedByShowNum", true, "rankReadConcurrency", 2,
                    "databaseReads", "role-archive-only（与 ExportRole 相同的一次角色存档读取）", "offlineRoles", true,
                    "orders", "not-collected", "retainedHistory", "not-collected",
                    "features", new[] { "batch", "request-id", "status", "cancel", "resume", "sha256", "player-lock", "runtime-currency", "rank-top", "rank-top-200", "server-version", "online-duration", "offline-roles", "role-charge-totals", "no-order-reads", "no-retained-history" }));
        }

        /// <summary>
        /// Reads up to "count" rank entries, default 200 and allowed 1 to 256, for a dist that must
        /// be given and exist.
        /// </summary>
        [WebAdminApiAttribute(17)]
        public async ETTask<DData> GetRoleAnalysisRankTop(AdminUser user, DData args)
        {
            int dist = args.QueryInt("dist");
            int count = args.QueryInt("count", 200);
            if (dist <= 0 || count < 1 || count > 256)
                return AdminResult.Error(ErrType.ErrAdminMissArgument);
            int type = args.QueryInt("type");
            long rankDate = args.QueryLong("rankDate");
            GameServerConfig config = GameServerConfigCategory.Instance.GetDist(dist);
            if (config == null)
                return AdminResult.Error(ErrType.ErrAdminNotFoundDist);
            AServerConfig routed = config;
            // Area ranks go to the dist's region server, zone ranks to the zone server for a given
            // rankDate or else the cross server, and every other type to the dist's game server.
            if (RankConfig.IsAreaRank(type))
                routed = config.RegionServer;
            else if (RankConfig.IsZoneRank(type))
                routed = rankDate > 0 ? config.GetZoneServer(rankDate) : config.CrossServer;
            if (routed == null)
                return AdminResult.Error(ErrType.ErrAdminInnerFailure);
            return await Send(routed, AdminOper.ExportRoleAnalysisRankTop, new DData("type", type, "subType", args.QueryInt("subType"), "count", count, "rankDate", rankDate));
        }

        /// <summary>
        /// Adapter for the job store: runs GetRoleAnalysisFile directly, bypassing Execute's
        /// permission, frequency and audit steps, and turns a busy result into BusyException so the
        /// job runner can retry or report it.
        /// </summary>
        private async Task<string> FetchAnalysis(AdminUser user, string guid, int dist, bool orders)
        {
            DData response = await GetRoleAnalysisFile(user, new DData("role", guid, "dist", dist, "includeOrders", orders));
            if (response.QueryInt("code") == ErrType.ErrAnalysisBusy)
                throw new RoleAnalysisJobs.BusyException();
            // Any other failure throws with the numeric code in the message; success returns only
            // the "data" section as JSON.
            if (!AdminResult.IsSuccess(response))
                throw new InvalidOperationException("ExportRoleAnalysis failed: " + response.QueryInt("code"));
            return Serializer.JsonText.Serialize(response.QueryData("data"), true);
        }

        /// <summary>
        /// Starts a batch analysis export; BusyException from the job store maps to ErrAnalysisBusy
        /// and the job store's JSON reply is returned inside a success payload.
        /// </summary>
        [WebAdminApiAttribute(17)]
        public async ETTask<DData> StartRoleAnalysisExport(AdminUser user, DData args)
        {
            try
            {
                // Workers default to 2; each role is fetched through FetchAnalysis with this
                // caller's identity, so the order permission is evaluated per caller.
                string json = AnalysisJobs.Start(args.QueryString("requestId"), args.QueryStringArray("roles", false),
                    user.Account, args.QueryInt("dist"), args.QueryBoolean("includeOrders", false), args.QueryInt("workers", 2),
                    (guid, dist, orders) => FetchAnalysis(user, guid, dist, orders), false, false);
                return AdminResult.Success(DData.RestoreJson(json, 0));
            }
            catch (RoleAnalysisJobs.BusyException)
            {
                return AdminResult.Error(ErrType.ErrAnalysisBusy);
            }
        }

        /// <summary>
        /// Status, cancel and resume pass the caller's account and whether the caller has privilege
        /// 99 or more along with the request id.
        /// </summary>
        [WebAdminApiAttribute(17)]
        public async ETTask<DData> GetRoleAnalysisExportStatus(AdminUser user, DData args)
        {
            return AdminResult.Success(DData.RestoreJson(AnalysisJobs.Status(args.QueryString("requestId"), user.Account, user.Privilege >= 99), 0));
        }

        [WebAdminApiAttribute(17)]
        public async ETTask<DData> CancelRoleAnalysisExport(AdminUser user, DData args)
        {
            return AdminResult.Success(DData.RestoreJson(AnalysisJobs.Cancel(args.QueryString("requestId"), user.Account, user.Privilege >= 99), 0));
        }

        /// <summary>
        /// Resume reuses the same fetch adapter as Start and maps BusyException the same way.
        /// </summary>
        [WebAdminApiAttribute(17)]
        public async ETTask<DData> ResumeRoleAnalysisExport(AdminUser user, DData args)
        {
            try
            {
                string json = AnalysisJobs.Resume(args.QueryString("requestId"), user.Account,
                    (guid, dist, orders) => FetchAnalysis(user, guid, dist, orders), user.Privilege >= 99);
                return AdminResult.Success(DData.RestoreJson(json, 0));
            }
            catch (RoleAnalysisJobs.BusyException)
            {
                return AdminResult.Error(ErrType.ErrAnalysisBusy);
            }
        }

        /// <summary>
        /// Pages through a role's charge orders. Besides the command's own permission, a caller
        /// below 99 must also hold permission 17.
        /// </summary>
        [WebAdminApiAttribute(20)]
        public async ETTask<DData> GetRoleAnalysisOrderPage(AdminUser user, DData args)
        {
            if (user.Privilege < 99 && !user.CheckPermission(17))
                return AdminResult.Privilege;
            string guid = args.QueryString("role");
            if (!AdminApi.ValidAnalysisGuid(guid))
                return AdminResult.Error(ErrType.ErrAdminBadFormation);
            var admission = AnalysisManagerGate.TryEnter(guid);
            try
            {
                if (admission == null)
                    return AdminResult.Error(ErrType.ErrAnalysisBusy);
                // Cursor keys "beforeId" and "upperId" are forwarded as text, the limit defaults
                // to 200 and "events" to false; the charge server's response is returned
                // unchanged.
                DData result = await SendChargeServer(AdminOper.ExportRoleAnalysisOrders, new DData("role", guid,
                    "beforeId", args.QueryString("beforeId"), "upperId", args.QueryString("upperId"), "limit", args.QueryInt("limit", 200), "events", args.QueryBoolean("events", false)));
                return result;
            }
            finally
            {
                admission?.Dispose();
            }
        }

        #endregion 角色

        #region 区服

        /// <summary>
        /// Enabling or disabling a dist goes to the dist's login server.
        /// </summary>
        private static ETTask<DData> SetEnableDist(int dist, DData args)
        {
            return SendLoginByDist(dist, AdminOper.EnableDist, args);
        }

        /// <summary>
        /// Batch helper: builds a per-dist payload and records failures by dist number.
        /// </summary>
        private static async ETTask SetEnableDist(DData result, int dist, bool active)
        {
            DData response = await SetEnableDist(dist, new DData("dist", dist, "active", active));
            if (!AdminResult.IsSuccess(response))
                result.Set(dist.ToString(), response);
        }

        private static ETTask<DData> SetMaxRegister(int dist, DData args)
        {
            return SendLoginByDist(dist, AdminOper.SetMaxRegister, args);
        }

        private static async ETTask SetMaxRegister(DData result, int dist, int num)
        {
            DData response = await SetMaxRegister(dist, new DData("dist", dist, "num", num));
            if (!AdminResult.IsSuccess(response))
                result.Set(dist.ToString(), response);
        }

        private static ETTask<DData> SetDistPriority(int dist, DData args)
        {
            return SendLoginByDist(dist, AdminOper.SetDistPriority, args);
        }

        private static async ETTask SetDistPriority(DData result, int dist, int value)
        {
            DData response = await SetDistPriority(dist, new DData("dist", dist, "value", value));
            if (!AdminResult.IsSuccess(response))
                result.Set(dist.ToString(), response);
        }

        /// <summary>
        /// Battle priority goes straight to each battle server with its own ECommand rather than an
        /// AdminOper envelope; failures are keyed by config id via SetData.
        /// </summary>
        private static async ETTask SetBattlePriority(DData result, BattleServerConfig config, DData data)
        {
            DData response = await InnerCommand.Send(config.InnerIPPort, ECommand.SetBattlePriority, data);
            if (!AdminResult.IsSuccess(response))
                result.SetData(config.Id.ToString(), response);
        }

        private static async ETTask SetBattlePriorityAging(DData result, BattleServerConfig config, DData data)
        {
            DData response = await InnerCommand.Send(config.InnerIPPort, ECommand.SetBattlePriorityAging, data);
            if (!AdminResult.IsSuccess(response))
                result.SetData(config.Id.ToString(), response);
        }

        /// <summary>
        /// Server and dist lists come from ManagerServerSystem and are wrapped in a success
        /// payload.
        /// </summary>
        [WebAdminApiAttribute(0)]
        public async ETTask<DData> GetServers(AdminUser user, DData args)
        {
            var list = await ManagerServerSystem.GetServers(SingleComponent<ManagerServerComponent>.Instance);
            return AdminResult.Success(new DData("list", list));
        }

        [WebAdminApiAttribute(0)]
        public async ETTask<DData> GetDists(AdminUser user, DData args)
        {
            var list = await ManagerServerSystem.GetDists(SingleComponent<ManagerServerComponent>.Instance);
            return AdminResult.Success(new DData("list", list));
        }

        /// <summary>
        /// Single form forwards the whole request to the dist's login server.
        /// </summary>
        [WebAdminApiAttribute(14)]
        public ETTask<DData> SetEnableDist(AdminUser user, DData args)
        {
            return SetEnableDist(args.QueryInt("dist"), args);
        }

        /// <summary>
        /// Every listed dist gets the same "active" flag; an empty list is a bad-argument error.
        /// </summary>
        [WebAdminApiAttribute(14)]
        public async ETTask<DData> SetEnableDistBatch(AdminUser user, DData args)
        {
            int[] list = args.QueryIntArray("list", false);
            if (list == null || list.Length == 0)
                throw new WebAdminBadArgumentException(ErrType.ErrAdminBadDistList);

            bool active = args.QueryBoolean("active");
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (int dist in list)
                {
                    task.Add(SetEnableDist(failure, dist, active));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        /// <summary>
        /// Single form forwards the whole request to the dist's login server; the batch form sends
        /// one "num" to every listed dist.
        /// </summary>
        [WebAdminApiAttribute(15)]
        public ETTask<DData> SetMaxRegister(AdminUser user, DData args)
        {
            return SetMaxRegister(args.QueryInt("dist"), args);
        }

        [WebAdminApiAttribute(15)]
        public async ETTask<DData> SetMaxRegisterBatch(AdminUser user, DData args)
        {
            int[] list = args.QueryIntArray("list", false);
            if (list == null || list.Length == 0)
                throw new WebAdminBadArgumentException(ErrType.ErrAdminBadDistList);

            int num = args.QueryInt("num");
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (int dist in list)
                {
                    task.Add(SetMaxRegister(failure, dist, num));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        /// <summary>
        /// Sends the request unchanged to every configured battle server concurrently and reports
        /// the servers that failed.
        /// </summary>
        [WebAdminApiAttribute(15)]
        public async ETTask<DData> SetBattlePriority(AdminUser user, DData args)
        {
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (BattleServerConfig config in BattleServerConfigCategory.Instance.Values)
                {
                    task.Add(SetBattlePriority(failure, config, args));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        [WebAdminApiAttribute(15)]
        public async ETTask<DData> SetBattlePriorityAging(AdminUser user, DData args)
        {
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (BattleServerConfig config in BattleServerConfigCategory.Instance.Values)
                {
                    task.Add(SetBattlePriorityAging(failure, config, args));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        /// <summary>
        /// Dist priority follows the same single and batch pattern through the login server with a
        /// "value" field.
        /// </summary>
        [WebAdminApiAttribute(15)]
        public ETTask<DData> SetDistPriority(AdminUser user, DData args)
        {
            return SetDistPriority(args.QueryInt("dist"), args);
        }

        [WebAdminApiAttribute(15)]
        public async ETTask<DData> SetDistPriorityBatch(AdminUser user, DData args)
        {
            int[] list = args.QueryIntArray("list", false);
            if (list == null || list.Length == 0)
                throw new WebAdminBadArgumentException(ErrType.ErrAdminBadDistList);

            int value = args.QueryInt("value");
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (int dist in list)
                {
                    task.Add(SetDistPriority(failure, dist, value));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        /// <summary>
        /// Dist alias commands delegate to DistAliasSystem, which produces the result payload.
        /// </summary>
        [WebAdminApiAttribute(15)]
        public ETTask<DData> AddDistAlias(AdminUser user, DData args)
        {
            return DistAliasSystem.AddDistAliasAsync(SingleComponent<DistAliasComponent>.Instance, args.QueryInt("id"), args.QueryString("name"));
        }

        [WebAdminApiAttribute(15)]
        public ETTask<DData> DelDistAlias(AdminUser user, DData args)
        {
            return DistAliasSystem.DelDistAliasAsync(SingleComponent<DistAliasComponent>.Instance, args.QueryInt("id"));
        }

        [WebAdminApiAttribute(15)]
        public ETTask<DData> ClearDistAlias(AdminUser user, DData args)
        {
            return DistAliasSystem.ClearDistAliasAsync(SingleComponent<DistAliasComponent>.Instance);
        }

        [WebAdminApiAttribute(15)]
        public async ETTask<DData> GetDistAliasList(AdminUser user, DData args)
        {
            return AdminResult.Success(new DData("list", DistAliasSystem.GetDistAliasList(SingleComponent<DistAliasComponent>.Instance)));
        }

        #endregion 区服

        #region AdminTask
        /// <summary>
        /// Entry point for the task scheduler: starts the run as a coroutine and returns at once,
        /// so the caller never sees the outcome.
        /// </summary>
        public void Execute(AdminTask task)
        {
            DoExecute(task).Coroutine();
        }

        private async ETVoid DoExecute(AdminTask task)
        {
            // The run counter increases before the work, so the logged count includes this run.
            task.Times++;
            string result = null;
            switch (task)
            {
                case AdminHornTask t:
                    result = await DoHornTask(t);
                    break;
                case AdminRoleMailTask t:
                    result = await DoRoleMailTask(t);
                    break;
                case AdminDistMailTask t:
                    result = await DoDistMailTask(t);
                    break;
                default:
                    // An unknown task type throws before logging and saving, so its incremented
                    // counter is not persisted.
                    throw new NotSupportedException($"未支持的定时任务{task.GetType().Name}");
            }
            Log.Event($"第{task.Times}次执行定时任务{task.GetType().Name}({task.Id})，执行结果为：{result}");
            // The task is saved after every run, whatever the result text says.
            await WebAdminSystem.UpdateTaskAsync(SingleComponent<WebAdminComponent>.Instance, task);
        }

        /// <summary>
        /// Goes through Invoke, so the horn takes the full Call path with a generated transaction
        /// id.
        /// </summary>
        private async ETTask<string> DoHornTask(AdminHornTask task)
        {
            return await Invoke("SendHornDistBatch", new DData("list", task.Targets, "content", task.Content));
        }

        /// <summary>
        /// The stored mail JSON gets "time" from the task's NextTime and "list" from its targets,
        /// then runs the attach or message batch depending on the flag set when the task was
        /// created.
        /// </summary>
        private async ETTask<string> DoRoleMailTask(AdminRoleMailTask task)
        {
            DData data = DData.RestoreJson(task.Content);
            data.Set("time", task.NextTime);
            data.Set("list", task.Targets);
            if (task.HasAttach)
                return await Invoke("SendMailRoleAttachBatch", data);
            else
                return await Invoke("SendMailRoleMessageBatch", data);
        }

        /// <summary>
        /// Same rebuilding as the role mail task, but sending through the dist mail batch commands.
        /// </summary>
        private async ETTask<string> DoDistMailTask(AdminDistMailTask task)
        {
            DData data = DData.RestoreJson(task.Content);
            data.Set("time", task.NextTime);
            data.Set("list", task.Targets);
            if (task.HasAttach)
                return await Invoke("SendMailDistAttachBatch", data);
            else
                return await Invoke("SendMailDistMessageBatch", data);
        }
        #endregion

        #region 角色封禁

        /// <summary>
        /// Bans a role; a "time" of 0 is rejected, any other value, negative ones included, is
        /// forwarded with the whole request.
        /// </summary>
        [WebAdminApiAttribute(2)]
        public async ETTask<DData> AddBlackRole(AdminUser user, DData args)
        {
            int time = args.QueryInt("time");
            if (time == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgument);

            return await SendRole(args.QueryString("role"), AdminOper.AddBlackRole, args, args.QueryInt("dist"));
        }

        /// <summary>
        /// Batch helper building the role, time and reason payload; failures are recorded under the
        /// role name.
        /// </summary>
        private static async ETTask AddBlackRole(DData result, string role, int time, string reason, int dist)
        {
            DData data = new DData("role", role, "time", time, "reason", reason);
            DData response = await SendRole(role, AdminOper.AddBlackRole, data, dist);
            if (!AdminResult.IsSuccess(response))
                result.Set(role, response);
        }

        /// <summary>
        /// All roles share one time, reason and dist; each is sent concurrently.
        /// </summary>
        [WebAdminApiAttribute(2)]
        public async ETTask<DData> AddBlackRoleBatch(AdminUser user, DData args)
        {
            int time = args.QueryInt("time");
            if (time == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgument);

            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                return AdminResult.Error(ErrType.ErrAdminRoleListEmpty);

            int dist = args.QueryInt("dist");
            string reason = args.QueryString("reason");
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (string role in list)
                {
                    task.Add(AddBlackRole(failure, role, time, reason, dist));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        /// <summary>
        /// Unbans a role by forwarding the whole request to its server.
        /// </summary>
        [WebAdminApiAttribute(2)]
        public ETTask<DData> DelBlackRole(AdminUser user, DData args)
        {
            return SendRole(args.QueryString("role"), AdminOper.DelBlackRole, args, args.QueryInt("dist"));
        }

        private static async ETTask DelBlackRole(DData result, string role, int dist)
        {
            DData data = new DData("role", role);
            DData response = await SendRole(role, AdminOper.DelBlackRole, data, dist);
            if (!AdminResult.IsSuccess(response))
                result.Set(role, response);
        }

        [WebAdminApiAttribute(2)]
        public async ETTask<DData> DelBlackRoleBatch(AdminUser user, DData args)
        {
            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                return AdminResult.Error(ErrType.ErrAdminRoleListEmpty);

            int dist = args.QueryInt("dist");
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (string role in list)
                {
                    task.Add(DelBlackRole(failure, role, dist));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        /// <summary>
        /// Chat ban follows the same rules as the role ban, with its own operation.
        /// </summary>
        [WebAdminApiAttribute(2)]
        public async ETTask<DData> AddBlackRoleChat(AdminUser user, DData args)
        {
            int time = args.QueryInt("time");
            if (time == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgument);

            return await SendRole(args.QueryString("role"), AdminOper.AddBlackRoleChat, args, args.QueryInt("dist"));
        }

        private static async ETTask AddBlackRoleChat(DData result, string role, int time, string reason, int dist)
        {
            DData data = new DData("role", role, "time", time, "reason", reason);
            DData response = await SendRole(role, AdminOper.AddBlackRoleChat, data, dist);
            if (!AdminResult.IsSuccess(response))
                result.Set(role, response);
        }

        [WebAdminApiAttribute(2)]
        public async ETTask<DData> AddBlackRoleChatBatch(AdminUser user, DData args)
        {
            int time = args.QueryInt("time");
            if (time == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgument);

            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                return AdminResult.Error(ErrType.ErrAdminRoleListEmpty);

            int dist = args.QueryInt("dist");
            string reason = args.QueryString("reason");
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (string role in list)
                {
                    task.Add(AddBlackRoleChat(failure, role, time, reason, dist));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        [WebAdminApiAttribute(2)]
        public ETTask<DData> DelBlackRoleChat(AdminUser user, DData args)
        {
            return SendRole(args.QueryString("role"), AdminOper.DelBlackRoleChat, args, args.QueryInt("dist"));
        }

        private static async ETTask DelBlackRoleChat(DData result, string role, int dist)
        {
            DData data = new DData("role", role);
            DData response = await SendRole(role, AdminOper.DelBlackRoleChat, data, dist);
            if (!AdminResult.IsSuccess(response))
                result.Set(role, response);
        }

        [WebAdminApiAttribute(2)]
        public async ETTask<DData> DelBlackRoleChatBatch(AdminUser user, DData args)
        {
            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                return AdminResult.Error(ErrType.ErrAdminRoleListEmpty);

            int dist = args.QueryInt("dist");
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (string role in list)
                {
                    task.Add(DelBlackRoleChat(failure, role, dist));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        /// <summary>
        /// Account-level ban resolved from a role; the batch helpers below also put "dist" into the
        /// payload.
        /// </summary>
        [WebAdminApiAttribute(3)]
        public async ETTask<DData> AddBlackUserByRole(AdminUser user, DData args)
        {
            int time = args.QueryInt("time");
            if (time == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgument);

            return await SendRole(args.QueryString("role"), AdminOper.AddBlackUserByRole, args, args.QueryInt("dist"));
        }

        private static async ETTask AddBlackUserByRole(DData result, string role, int time, string reason, int dist)
        {
            // Unlike the role-level bans, the payload carries "dist" so the receiving server knows
            // which dist the role came from.
            DData data = new DData("role", role, "time", time, "reason", reason, "dist", dist);
            DData response = await SendRole(role, AdminOper.AddBlackUserByRole, data, dist);
            if (!AdminResult.IsSuccess(response))
                result.Set(role, response);
        }

        [WebAdminApiAttribute(3)]
        public async ETTask<DData> AddBlackUserByRoleBatch(AdminUser user, DData args)
        {
            int time = args.QueryInt("time");
            if (time == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgument);

            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                return AdminResult.Error(ErrType.ErrAdminRoleListEmpty);

            int dist = args.QueryInt("dist");
            string reason = args.QueryString("reason");
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (string role in list)
                {
                    task.Add(AddBlackUserByRole(failure, role, time, reason, dist));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        [WebAdminApiAttribute(3)]
        public ETTask<DData> DelBlackUserByRole(AdminUser user, DData args)
        {
            return SendRole(args.QueryString("role"), AdminOper.DelBlackUserByRole, args, args.QueryInt("dist"));
        }

        private static async ETTask DelBlackUserByRole(DData result, string role, int dist)
        {
            DData data = new DData("role", role, "dist", dist);
            DData response = await SendRole(role, AdminOper.DelBlackUserByRole, data, dist);
            if (!AdminResult.IsSuccess(response))
                result.Set(role, response);
        }

        [WebAdminApiAttribute(3)]
        public async ETTask<DData> DelBlackUserByRoleBatch(AdminUser user, DData args)
        {
            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                return AdminResult.Error(ErrType.ErrAdminRoleListEmpty);

            int dist = args.QueryInt("dist");
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (string role in list)
                {
                    task.Add(DelBlackUserByRole(failure, role, dist));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        /// <summary>
        /// Account-level chat ban resolved from a role, same rules as AddBlackUserByRole.
        /// </summary>
        [WebAdminApiAttribute(3)]
        public async ETTask<DData> AddBlackChatByRole(AdminUser user, DData args)
        {
            int time = args.QueryInt("time");
            if (time == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgument);

            return await SendRole(args.QueryString("role"), AdminOper.AddBlackChatByRole, args, args.QueryInt("dist"));
        }

        private static async ETTask AddBlackChatByRole(DData result, string role, int time, string reason, int dist)
        {
            DData data = new DData("role", role, "time", time, "reason", reason, "dist", dist);
            DData response = await SendRole(role, AdminOper.AddBlackChatByRole, data, dist);
            if (!AdminResult.IsSuccess(response))
                result.Set(role, response);
        }

        [WebAdminApiAttribute(3)]
        public async ETTask<DData> AddBlackChatByRoleBatch(AdminUser user, DData args)
        {
            int time = args.QueryInt("time");
            if (time == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgument);

            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                return AdminResult.Error(ErrType.ErrAdminRoleListEmpty);

            int dist = args.QueryInt("dist");
            string reason = args.QueryString("reason");
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (string role in list)
                {
                    task.Add(AddBlackChatByRole(failure, role, time, reason, dist));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        [WebAdminApiAttribute(3)]
        public ETTask<DData> DelBlackChatByRole(AdminUser user, DData args)
        {
            return SendRole(args.QueryString("role"), AdminOper.DelBlackChatByRole, args, args.QueryInt("dist"));
        }

        private static async ETTask DelBlackChatByRole(DData result, string role, int dist)
        {
            DData data = new DData("role", role, "dist", dist);
            DData response = await SendRole(role, AdminOper.DelBlackChatByRole, data, dist);
            if (!AdminResult.IsSuccess(response))
                result.Set(role, response);
        }

        [WebAdminApiAttribute(3)]
        public async ETTask<DData> DelBlackChatByRoleBatch(AdminUser user, DData args)
        {
            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                return AdminResult.Error(ErrType.ErrAdminRoleListEmpty);

            int dist = args.QueryInt("dist");
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (string role in list)
                {
                    task.Add(DelBlackChatByRole(failure, role, dist));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        #endregion 角色封禁

        #region 面板接口

        /// <summary>
        /// IP bans are kept by WhiteListComponent on this process rather than forwarded; a "time"
        /// of 0 is rejected.
        /// </summary>
        [WebAdminApiAttribute(4)]
        public async ETTask<DData> AddBlackIp(AdminUser user, DData args)
        {
            int time = args.QueryInt("time");
            if (time == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgument);

            return await SingleComponent<WhiteListComponent>.Instance.AddBlackIpAsync(args.QueryString("ip"), time, args.QueryString("reason"));
        }

        private static async ETTask AddBlackIp(DData result, string ip, int time, string reason)
        {
            DData response = await SingleComponent<WhiteListComponent>.Instance.AddBlackIpAsync(ip, time, reason);
            if (!AdminResult.IsSuccess(response))
                result.Set(ip, response);
        }

        /// <summary>
        /// Bans every listed IP with the same time and reason, recording failures by IP.
        /// </summary>
        [WebAdminApiAttribute(4)]
        public async ETTask<DData> AddBlackIpBatch(AdminUser user, DData args)
        {
            int time = args.QueryInt("time");
            if (time == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgument);

            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgumentCount);

            string reason = args.QueryString("reason");
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (var ip in list)
                {
                    task.Add(AddBlackIp(failure, ip, time, reason));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        /// <summary>
        /// Single and batch removal pass the IP straight to the component.
        /// </summary>
        [WebAdminApiAttribute(4)]
        public ETTask<DData> DelBlackIp(AdminUser user, DData args)
        {
            return SingleComponent<WhiteListComponent>.Instance.DelBlackIpAsync(args.QueryString("ip"));
        }

        private static async ETTask DelBlackIp(DData result, string ip)
        {
            DData response = await SingleComponent<WhiteListComponent>.Instance.DelBlackIpAsync(ip);
            if (!AdminResult.IsSuccess(response))
                result.Set(ip, response);
        }

        [WebAdminApiAttribute(4)]
        public async ETTask<DData> DelBlackIpBatch(AdminUser user, DData args)
        {
            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgumentCount);

            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (var ip in list)
                {
                    task.Add(DelBlackIp(failure, ip));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        /// <summary>
        /// Clearing takes no arguments and empties the whole IP blacklist through the component.
        /// </summary>
        [WebAdminApiAttribute(4)]
        public ETTask<DData> ClearBlackIp(AdminUser user, DData args)
        {
            return SingleComponent<WhiteListComponent>.Instance.ClearBlackIpAsync();
        }

        [WebAdminApiAttribute(4)]
        public async ETTask<DData> GetBlackIpList(AdminUser user, DData args)
        {
            return AdminResult.Success(new DData("list", SingleComponent<WhiteListComponent>.Instance.GetBlackIpList()));
        }

        /// <summary>
        /// Whitelisted IPs carry a free-text memo; no time is involved.
        /// </summary>
        [WebAdminApiAttribute(5)]
        public ETTask<DData> AddWhiteIp(AdminUser user, DData args)
        {
            return SingleComponent<WhiteListComponent>.Instance.AddWhiteIpAsync(args.QueryString("ip"), args.QueryString("memo"));
        }

        private static async ETTask AddWhiteIp(DData result, string ip, string memo)
        {
            DData response = await SingleComponent<WhiteListComponent>.Instance.AddWhiteIpAsync(ip, memo);
            if (!AdminResult.IsSuccess(response))
                result.Set(ip, response);
        }

        [WebAdminApiAttribute(5)]
        public async ETTask<DData> AddWhiteIpBatch(AdminUser user, DData args)
        {
            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgumentCount);

            string memo = args.QueryString("memo");
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (var ip in list)
                {
                    task.Add(AddWhiteIp(failure, ip, memo));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        [WebAdminApiAttribute(5)]
        public ETTask<DData> DelWhiteIp(AdminUser user, DData args)
        {
            return SingleComponent<WhiteListComponent>.Instance.DelWhiteIpAsync(args.QueryString("ip"));
        }

        private static async ETTask DelWhiteIp(DData result, string ip)
        {
            DData response = await SingleComponent<WhiteListComponent>.Instance.DelWhiteIpAsync(ip);
            if (!AdminResult.IsSuccess(response))
                result.Set(ip, response);
        }

        [WebAdminApiAttribute(5)]
        public async ETTask<DData> DelWhiteIpBatch(AdminUser user, DData args)
        {
            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgumentCount);

            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (var ip in list)
                {
                    task.Add(DelWhiteIp(failure, ip));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        [WebAdminApiAttribute(5)]
        public ETTask<DData> ClearWhiteIp(AdminUser user, DData args)
        {
            return SingleComponent<WhiteListComponent>.Instance.ClearWhiteIpAsync();
        }

        [WebAdminApiAttribute(5)]
        public async ETTask<DData> GetWhiteIpList(AdminUser user, DData args)
        {
            return AdminResult.Success(new DData("list", SingleComponent<WhiteListComponent>.Instance.GetWhiteIpList()));
        }

        /// <summary>
        /// Account ban by account name and channel; an empty channel falls back to the default
        /// captured at construction.
        /// </summary>
        [WebAdminApiAttribute(3)]
        public async ETTask<DData> AddBlackUser(AdminUser user, DData args)
        {
            int time = args.QueryInt("time");
            if (time == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgument);

            string channel = args.QueryString("channel");
            if (string.IsNullOrEmpty(channel))
                channel = m_DefaultChannel;

            return await SingleComponent<WhiteListComponent>.Instance.AddBlackUserAsync(args.QueryString("account"), time, args.QueryString("reason"), channel);
        }

        private static async ETTask AddBlackUser(DData result, string account, int time, string reason, string channel)
        {
            DData response = await SingleComponent<WhiteListComponent>.Instance.AddBlackUserAsync(account, time, reason, channel);
            if (!AdminResult.IsSuccess(response))
                result.Set(account, response);
        }

        /// <summary>
        /// Batch account ban sharing one time, reason and channel across all accounts.
        /// </summary>
        [WebAdminApiAttribute(3)]
        public async ETTask<DData> AddBlackUserBatch(AdminUser user, DData args)
        {
            int time = args.QueryInt("time");
            if (time == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgument);

            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                return AdminResult.Error(ErrType.ErrAdminRoleListEmpty);

            string reason = args.QueryString("reason");
            string channel = args.QueryString("channel");
            if (string.IsNullOrEmpty(channel))
                channel = m_DefaultChannel;

            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (var account in list)
                {
                    task.Add(AddBlackUser(failure, account, time, reason, channel));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        /// <summary>
        /// Account unban by account and channel, with the same channel fallback.
        /// </summary>
        [WebAdminApiAttribute(3)]
        public ETTask<DData> DelBlackUser(AdminUser user, DData args)
        {
            string channel = args.QueryString("channel");
            if (string.IsNullOrEmpty(channel))
                channel = m_DefaultChannel;

            return SingleComponent<WhiteListComponent>.Instance.DelBlackUserAsync(args.QueryString("account"), channel);
        }

        private static async ETTask DelBlackUser(DData result, string account, string channel)
        {
            DData response = await SingleComponent<WhiteListComponent>.Instance.DelBlackUserAsync(account, channel);
            if (!AdminResult.IsSuccess(response))
                result.Set(account, response);
        }

        [WebAdminApiAttribute(3)]
        public async ETTask<DData> DelBlackUserBatch(AdminUser user, DData args)
        {
            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgumentCount);

            string channel = args.QueryString("channel");
            if (string.IsNullOrEmpty(channel))
                channel = m_DefaultChannel;

            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (var account in list)
                {
                    task.Add(DelBlackUser(failure, account, channel));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        [WebAdminApiAttribute(3)]
        public ETTask<DData> ClearBlackUser(AdminUser user, DData args)
        {
            return SingleComponent<WhiteListComponent>.Instance.ClearBlackUserAsync();
        }

        [WebAdminApiAttribute(3)]
        public async ETTask<DData> GetBlackUserList(AdminUser user, DData args)
        {
            return AdminResult.Success(new DData("list", SingleComponent<WhiteListComponent>.Instance.GetBlackUserList()));
        }

        /// <summary>
        /// Account chat ban; same time and channel rules as AddBlackUser.
        /// </summary>
        [WebAdminApiAttribute(3)]
        public async ETTask<DData> AddBlackChat(AdminUser user, DData args)
        {
            int time = args.QueryInt("time");
            if (time == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgument);

            string channel = args.QueryString("channel");
            if (string.IsNullOrEmpty(channel))
                channel = m_DefaultChannel;

            return await SingleComponent<WhiteListComponent>.Instance.AddBlackChatAsync(args.QueryString("account"), time, args.QueryString("reason"), channel);
        }

        private static async ETTask AddBlackChat(DData result, string account, int time, string reason, string channel)
        {
            DData response = await SingleComponent<WhiteListComponent>.Instance.AddBlackChatAsync(account, time, reason, channel);
            if (!AdminResult.IsSuccess(response))
                result.Set(account, response);
        }

        [WebAdminApiAttribute(3)]
        public async ETTask<DData> AddBlackChatBatch(AdminUser user, DData args)
        {
            int time = args.QueryInt("time");
            if (time == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgument);

            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgumentCount);

            string reason = args.QueryString("reason");
            string channel = args.QueryString("channel");
            if (string.IsNullOrEmpty(channel))
                channel = m_DefaultChannel;

            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (var account in list)
                {
                    task.Add(AddBlackChat(failure, account, time, reason, channel));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        [WebAdminApiAttribute(3)]
        public ETTask<DData> DelBlackChat(AdminUser user, DData args)
        {
            string channel = args.QueryString("channel");
            if (string.IsNullOrEmpty(channel))
                channel = m_DefaultChannel;

            return SingleComponent<WhiteListComponent>.Instance.DelBlackChatAsync(args.QueryString("account"), channel);
        }

        private static async ETTask DelBlackChat(DData result, string account, string channel)
        {
            DData response = await SingleComponent<WhiteListComponent>.Instance.DelBlackChatAsync(account, channel);
            if (!AdminResult.IsSuccess(response))
                result.Set(account, response);
        }

        [WebAdminApiAttribute(3)]
        public async ETTask<DData> DelBlackChatBatch(AdminUser user, DData args)
        {
            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                return AdminResult.Error(ErrType.ErrAdminRoleListEmpty);

            string channel = args.QueryString("channel");
            if (string.IsNullOrEmpty(channel))
                channel = m_DefaultChannel;

            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (var account in list)
                {
                    task.Add(DelBlackChat(failure, account, channel));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        [WebAdminApiAttribute(3)]
        public ETTask<DData> ClearBlackChat(AdminUser user, DData args)
        {
            return SingleComponent<WhiteListComponent>.Instance.ClearBlackChatAsync();
        }

        [WebAdminApiAttribute(3)]
        public async ETTask<DData> GetBlackChatList(AdminUser user, DData args)
        {
            return AdminResult.Success(new DData("list", SingleComponent<WhiteListComponent>.Instance.GetBlackChatList()));
        }

        /// <summary>
        /// Account whitelist entry with memo and channel; the channel falls back to the default
        /// when empty.
        /// </summary>
        [WebAdminApiAttribute(5)]
        public ETTask<DData> AddWhiteUser(AdminUser user, DData args)
        {
            string channel = args.QueryString("channel");
            if (string.IsNullOrEmpty(channel))
                channel = m_DefaultChannel;
            return SingleComponent<WhiteListComponent>.Instance.AddWhiteUserAsync(args.QueryString("account"), args.QueryString("memo"), channel);
        }

        private static async ETTask AddWhiteUser(DData result, string account, string memo, string channel)
        {
            DData response = await SingleComponent<WhiteListComponent>.Instance.AddWhiteUserAsync(account, memo, channel);
            if (!AdminResult.IsSuccess(response))
                result.Set(account, response);
        }

        [WebAdminApiAttribute(5)]
        public async ETTask<DData> AddWhiteUserBatch(AdminUser user, DData args)
        {
            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgumentCount);

            string channel = args.QueryString("channel");
            if (string.IsNullOrEmpty(channel))
                channel = m_DefaultChannel;

            string memo = args.QueryString("memo");
            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (var account in list)
                {
                    task.Add(AddWhiteUser(failure, account, memo, channel));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        [WebAdminApiAttribute(5)]
        public ETTask<DData> DelWhiteUser(AdminUser user, DData args)
        {
            string channel = args.QueryString("channel");
            if (string.IsNullOrEmpty(channel))
                channel = m_DefaultChannel;

            return SingleComponent<WhiteListComponent>.Instance.DelWhiteUserAsync(args.QueryString("account"), channel);
        }

        private static async ETTask DelWhiteUser(DData result, string account, string channel)
        {
            DData response = await SingleComponent<WhiteListComponent>.Instance.DelWhiteUserAsync(account, channel);
            if (!AdminResult.IsSuccess(response))
                result.Set(account, response);
        }

        [WebAdminApiAttribute(5)]
        public async ETTask<DData> DelWhiteUserBatch(AdminUser user, DData args)
        {
            string[] list = args.QueryStringArray("list", false);
            if (list == null || list.Length == 0)
                return AdminResult.Error(ErrType.ErrAdminBadArgumentCount);

            string channel = args.QueryString("channel");
            if (string.IsNullOrEmpty(channel))
                channel = m_DefaultChannel;

            DData failure = new DData();
            using (var task = MultiTask.Create())
            {
                foreach (var account in list)
                {
                    task.Add(DelWhiteUser(failure, account, channel));
                }
                await task.Run();
            }

            if (failure.Count > 0)
                return AdminResult.Error(ErrType.ErrAdminSendFailure, failure);

            return AdminResult.Success();
        }

        [WebAdminApiAttribute(5)]
        public ETTask<DData> ClearWhiteUser(AdminUser user, DData args)
        {
            return SingleComponent<WhiteListComponent>.Instance.ClearWhiteUserAsync();
        }

        [WebAdminApiAttribute(5)]
        public async ETTask<DData> GetWhiteUserList(AdminUser user, DData args)
        {
            return AdminResult.Success(new DData("list", SingleComponent<WhiteListComponent>.Instance.GetWhiteUserList()));
        }

        /// <summary>
        /// Maintenance tips go to every dist server config, reporting failures by server.
        /// </summary>
        [WebAdminApiAttribute(5)]
        public ETTask<DData> SetMaintainTips(AdminUser user, DData args)
        {
            return SendDistServers(AdminOper.SetMaintainTips, args);
        }

        /// <summary>
        /// Filter words are updated by the local word filter component with the request's type and
        /// content.
        /// </summary>
        [WebAdminApiAttribute(6, true)]
        public ETTask<DData> SetFilterWord(AdminUser user, DData args)
        {
            return SingleComponent<WordFilterComponent>.Instance.SetFilterWordAsync(args.QueryString("type"), args.QueryString("content"));
        }

        #endregion
    }
}
