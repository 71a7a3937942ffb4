/*
 * Exposes server administration commands as a table of handlers keyed by the integer value of
 * AdminOper, each taking a DData argument bag and returning a DData result. The constructor fills
 * the table once by reflection. It keeps only methods whose AdminApiAttribute application type
 * matches the running App.AppType, so gate, login, HTTP, charge and rank processes each get their
 * own command set from the same class. Execute looks up and awaits a handler, and most handlers
 * read named arguments, call a component system and wrap the outcome with AdminResult. The
 * role-analysis exports share static admission gates and a configuration block cached for 60
 * seconds together with its SHA-256 digest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using ETModel;

namespace ETHotfix
{
    /// <summary>
	/// AdminApi实现类
	/// </summary>
	public class AdminApi : IAdminApi
    {
        /// <summary>
        /// Upper bound for the count argument of ExportRoleAnalysisRankTop; a larger request is
        /// rejected with 1001 rather than clamped.
        /// </summary>
        private const int MaxAnalysisRankTop = 256;
        /// <summary>
        /// Lifetime in seconds of the cached analysis configuration block built by
        /// BuildAnalysisConfigs.
        /// </summary>
        private const int AnalysisConfigCacheSeconds = 60;
        /// <summary>
        /// Static admission gates, one separate instance per analysis endpoint, shared by every
        /// AdminApi instance; their TryEnter returns null when admission is refused, which each
        /// handler answers with 1004.
        /// </summary>
        private static readonly RoleAnalysisGate AnalysisGameGate = new RoleAnalysisGate(2);
        private static readonly RoleAnalysisGate AnalysisGodGate = new RoleAnalysisGate(4);
        private static readonly RoleAnalysisGate AnalysisRankGate = new RoleAnalysisGate(2);

        /// <summary>
        /// Cache of the last built analysis configs, its hex digest and the Unix second it was
        /// built; the three are written together at the end of BuildAnalysisConfigs and read
        /// together at its start.
        /// </summary>
        private static DData s_AnalysisConfigs;
        private static string s_AnalysisConfigHash;
        private static long s_AnalysisConfigBuiltAt;

        /// <summary>
        /// Handler table keyed by (int)AdminOper; filled only in the constructor and read by
        /// Execute.
        /// </summary>
        private readonly Dictionary<int, Func<DData, ETTask<DData>>> m_Api = new Dictionary<int, Func<DData, ETTask<DData>>>();

        public AdminApi()
        {
            // Every registered method is bound as this exact delegate type, so a handler must take
            // one DData and return ETTask<DData>; Delegate.CreateDelegate throws for a tagged
            // method whose signature differs, which would fail construction.
            Type apiType = typeof(Func<DData, ETTask<DData>>);
            // Methods without an AdminApiAttribute, such as FillData and fnn, are skipped in the
            // loop below whatever these binding flags include.
            MethodInfo[] methods = this.GetType().GetMethods(Reflection.BindingPublicInvoker);

            foreach (MethodInfo method in methods)
            {
                AdminApiAttribute api = (AdminApiAttribute)method.GetCustomAttribute(typeof(AdminApiAttribute));
                // AppTypeHelper.Is compares the attribute's type mask with this process's
                // App.AppType; for example AddBlackIp, tagged Login | Http, registers on a login
                // or HTTP process but not on a gate. Attributes given no AppType, such as those on
                // SetState, Reload and Shutdown, use whatever default the attribute constructor
                // supplies.
                if (api != null && AppTypeHelper.Is(api.AppType, App.AppType))
                {
                    // Dictionary.Add throws if two methods that both pass the filter carry the
                    // same AdminOper, so each operation may be registered at most once per process
                    // type.
                    m_Api.Add((int)api.Oper, Delegate.CreateDelegate(apiType, this, method) as Func<DData, ETTask<DData>>);
                }
            }
        }

        /// <summary>
        /// Static entry point for callers that hold no AdminApi instance; it routes the command
        /// through the Proxy held by the AdminComponent singleton instead of calling a handler
        /// directly.
        /// </summary>
        public static ETTask<DData> Invoke(AdminOper oper, DData args)
        {
            return SingleComponent<AdminComponent>.Instance.Proxy.Execute((int)oper, args);
        }

        public async ETTask<DData> Execute(int oper, DData args)
		{
            // An operation that is unknown, or was filtered out for this process type, produces a
            // common error naming the numeric operation rather than an exception.
            if (!m_Api.TryGetValue(oper, out Func<DData, ETTask<DData>> api))
            {
                return ResponseUtil.CommonError($"无效的指令:{oper}");
            }

            // Exceptions thrown inside a handler propagate to the caller; only the
            // unknown-operation case is turned into an error result here.
            DData result = await api(args);
            return result;
        }

        [AdminApi(AdminOper.SetState)]
        public async ETTask<DData> SetState(DData args)
        {
            // The requested state is read as an integer and handed to ServerStateComponent
            // unchanged.
            await SingleComponent<ServerStateComponent>.Instance.SetState(args.QueryInt("state"));
            return ResponseUtil.Success;
        }

        [AdminApi(AdminOper.Reload)]
        public async ETTask<DData> Reload(DData args)
        {
            await ServerStateComponentSystem.Reload(SingleComponent<ServerStateComponent>.Instance);
            return ResponseUtil.Success;
        }

        [AdminApi(AdminOper.Shutdown)]
        public async ETTask<DData> Shutdown(DData args)
        {
            await ServerStateComponentSystem.Shutdown(SingleComponent<ServerStateComponent>.Instance);
            return ResponseUtil.Success;
        }

        [AdminApi(AdminOper.AddBlackRole, AppType.Gate)]
        public ETTask<DData> AddBlackRole(DData args)
        {
            // Blocking and unblocking share AdminSystem.BlockRole; DelBlackRole below reuses it
            // with time 0 and a null reason.
            return AdminSystem.BlockRole(SingleComponent<AdminComponent>.Instance, args.QueryString("role"), args.QueryInt("time"), args.QueryString("reason"));
        }

        [AdminApi(AdminOper.DelBlackRole, AppType.Gate)]
        public ETTask<DData> DelBlackRole(DData args)
        {
            // Same call as AddBlackRole with time 0 and no reason; any "time" or "reason" argument
            // sent with this command is ignored.
            return AdminSystem.BlockRole(SingleComponent<AdminComponent>.Instance, args.QueryString("role"), 0, null);
        }

        [AdminApi(AdminOper.AddBlackRoleChat, AppType.Gate)]
        public ETTask<DData> AddBlackRoleChat(DData args)
        {
            // Chat bans follow the same pairing as role blocks: the add handler passes the
            // requested duration and reason, the matching Del handler passes 0 and null.
            return AdminSystem.BanRoleChat(SingleComponent<AdminComponent>.Instance, args.QueryString("role"), args.QueryInt("time"), args.QueryString("reason"));
        }

        [AdminApi(AdminOper.DelBlackRoleChat, AppType.Gate)]
        public ETTask<DData> DelBlackRoleChat(DData args)
        {
            return AdminSystem.BanRoleChat(SingleComponent<AdminComponent>.Instance, args.QueryString("role"), 0, null);
        }

        [AdminApi(AdminOper.AddBlackUserByRole, AppType.Gate)]
        public ETTask<DData> AddBlackUserByRole(DData args)
        {
            // Same add and remove pairing as above, applied through AdminSystem.BlockUserByRole;
            // the Del handler passes 0 and null.
            return AdminSystem.BlockUserByRole(SingleComponent<AdminComponent>.Instance, args.QueryString("role"), args.QueryInt("time"), args.QueryString("reason"));
        }

        [AdminApi(AdminOper.DelBlackUserByRole, AppType.Gate)]
        public ETTask<DData> DelBlackUserByRole(DData args)
        {
            return AdminSystem.BlockUserByRole(SingleComponent<AdminComponent>.Instance, args.QueryString("role"), 0, null);
        }

        [AdminApi(AdminOper.AddBlackChatByRole, AppType.Gate)]
        public ETTask<DData> AddBlackChatByRole(DData args)
        {
            // Same pairing again through AdminSystem.BanChatByRole, with 0 and null used by
            // DelBlackChatByRole.
            return AdminSystem.BanChatByRole(SingleComponent<AdminComponent>.Instance, args.QueryString("role"), args.QueryInt("time"), args.QueryString("reason"));
        }

        [AdminApi(AdminOper.DelBlackChatByRole, AppType.Gate)]
        public ETTask<DData> DelBlackChatByRole(DData args)
        {
            return AdminSystem.BanChatByRole(SingleComponent<AdminComponent>.Instance, args.QueryString("role"), 0, null);
        }

        [AdminApi(AdminOper.AddBlackIp, AppType.Login | AppType.Http)]
        public async ETTask<DData> AddBlackIp(DData args)
        {
            // The "value" argument is deserialized as a whole BlackIp record when adding, while
            // DelBlackIp reads only a string; entries are added by record and removed by string.
            var ip = args.Query<BlackIp>("value");
            WhiteListSystem.AddBlackIp(SingleComponent<WhiteListComponent>.Instance, ip);
            // Awaiting a completed task keeps the method async without suspending; the list change
            // above runs synchronously.
            await ETTask.CompletedTask;
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.DelBlackIp, AppType.Login | AppType.Http)]
        public async ETTask<DData> DelBlackIp(DData args)
        {
            var ip = args.QueryString("value");
            WhiteListSystem.DelBlackIp(SingleComponent<WhiteListComponent>.Instance, ip);
            await ETTask.CompletedTask;
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.ClearBlackIp, AppType.Login | AppType.Http)]
        public async ETTask<DData> ClearBlackIp(DData args)
        {
            // Clears the whole black IP list; no arguments are read.
            WhiteListSystem.ClearBlackIp(SingleComponent<WhiteListComponent>.Instance);
            await ETTask.CompletedTask;
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.AddWhiteIp, AppType.Login | AppType.Http)]
        public async ETTask<DData> AddWhiteIp(DData args)
        {
            var ip = args.Query<WhiteIp>("value");
            WhiteListSystem.AddWhiteIp(SingleComponent<WhiteListComponent>.Instance, ip);
            await ETTask.CompletedTask;
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.DelWhiteIp, AppType.Login | AppType.Http)]
        public async ETTask<DData> DelWhiteIp(DData args)
        {
            var ip = args.QueryString("value");
            WhiteListSystem.DelWhiteIp(SingleComponent<WhiteListComponent>.Instance, ip);
            await ETTask.CompletedTask;
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.ClearWhiteIp, AppType.Login | AppType.Http)]
        public async ETTask<DData> ClearWhiteIp(DData args)
        {
            WhiteListSystem.ClearWhiteIp(SingleComponent<WhiteListComponent>.Instance);
            await ETTask.CompletedTask;
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.AddBlackUser, AppType.Login | AppType.Http)]
        public async ETTask<DData> AddBlackUser(DData args)
        {
            var user = args.Query<BlackUser>("value");
            WhiteListSystem.AddBlackUser(SingleComponent<WhiteListComponent>.Instance, user);
            // The black-list entry is recorded on both login and HTTP processes, but only a login
            // process also applies the block through LoginServerComponentSystem; an HTTP process
            // stops after updating the list.
            if (AppTypeHelper.Is(App.AppType, AppType.Login))
            {
                await LoginServerComponentSystem.BlockUser(SingleComponent<LoginServerComponent>.Instance, user);
            }
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.DelBlackUser, AppType.Login | AppType.Http)]
        public async ETTask<DData> DelBlackUser(DData args)
        {
            var user = args.QueryString("value");
            // Removal only edits the list; unlike AddBlackUser there is no matching call to
            // LoginServerComponentSystem.
            WhiteListSystem.DelBlackUser(SingleComponent<WhiteListComponent>.Instance, user);
            await ETTask.CompletedTask;
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.ClearBlackUser, AppType.Login | AppType.Http)]
        public async ETTask<DData> ClearBlackUser(DData args)
        {
            WhiteListSystem.ClearBlackUser(SingleComponent<WhiteListComponent>.Instance);
            await ETTask.CompletedTask;
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.AddWhiteUser, AppType.Login | AppType.Http)]
        public async ETTask<DData> AddWhiteUser(DData args)
        {
            var user = args.Query<WhiteUser>("value");
            WhiteListSystem.AddWhiteUser(SingleComponent<WhiteListComponent>.Instance, user);
            await ETTask.CompletedTask;
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.DelWhiteUser, AppType.Login | AppType.Http)]
        public async ETTask<DData> DelWhiteUser(DData args)
        {
            var user = args.QueryString("value");
            WhiteListSystem.DelWhiteUser(SingleComponent<WhiteListComponent>.Instance, user);
            await ETTask.CompletedTask;
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.ClearWhiteUser, AppType.Login | AppType.Http)]
        public async ETTask<DData> ClearWhiteUser(DData args)
        {
            WhiteListSystem.ClearWhiteUser(SingleComponent<WhiteListComponent>.Instance);
            await ETTask.CompletedTask;
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.AddBlackChat, AppType.Login)]
        public async ETTask<DData> AddBlackChat(DData args)
        {
            var chat = args.Query<BlackChat>("value");
            WhiteListSystem.AddBlackChat(SingleComponent<WhiteListComponent>.Instance, chat);
            // Login only: the chat ban is first recorded in the list and then applied through
            // LoginServerComponentSystem.BanChat; DelBlackChat mirrors this with UnBanChat.
            await LoginServerComponentSystem.BanChat(SingleComponent<LoginServerComponent>.Instance, chat);
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.DelBlackChat, AppType.Login)]
        public async ETTask<DData> DelBlackChat(DData args)
        {
            var chat = args.QueryString("value");
            WhiteListSystem.DelBlackChat(SingleComponent<WhiteListComponent>.Instance, chat);
            await LoginServerComponentSystem.UnBanChat(SingleComponent<LoginServerComponent>.Instance, chat);
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.ClearBlackChat, AppType.Login)]
        public async ETTask<DData> ClearBlackChat(DData args)
        {
            // Clearing the chat black list touches only the list, with no UnBanChat call for the
            // entries it removes.
            WhiteListSystem.ClearBlackChat(SingleComponent<WhiteListComponent>.Instance);
            await ETTask.CompletedTask;
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.AddDistAlias, AppType.Gate | AppType.Http)]
        public async ETTask<DData> AddDistAlias(DData args)
        {
            // Alias records are added whole from "value" and removed by the integer "value" key in
            // DelDistAlias.
            var dist = args.Query<DistAlias>("value");
            DistAliasSystem.AddDistAlias(SingleComponent<DistAliasComponent>.Instance, dist);
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.DelDistAlias, AppType.Gate | AppType.Http)]
        public async ETTask<DData> DelDistAlias(DData args)
        {
            var dist = args.QueryInt("value");
            DistAliasSystem.DelDistAlias(SingleComponent<DistAliasComponent>.Instance, dist);
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.ClearDistAlias, AppType.Gate | AppType.Http)]
        public async ETTask<DData> ClearDistAlias(DData args)
        {
            DistAliasSystem.ClearDistAlias(SingleComponent<DistAliasComponent>.Instance);
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.SetFilterWord, AppType.Gate)]
        public async ETTask<DData> SetFilterWord(DData args)
        {
            // Sets one filter entry from the "key" and "value" strings.
            WordFilterSystem.SetFilterWord(SingleComponent<WordFilterComponent>.Instance, args.QueryString("key"), args.QueryString("value"));
            await ETTask.CompletedTask;
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.SetRoleName, AppType.Gate)]
        public ETTask<DData> SetRoleName(DData args)
        {
            // Renames the role identified by "role" to "name" through AdminSystem.
            return AdminSystem.SetRoleName(SingleComponent<AdminComponent>.Instance, args.QueryString("role"), args.QueryString("name"));
        }

        [AdminApi(AdminOper.SetPartyProfile, AppType.Gate)]
        public ETTask<DData> SetPartyProfile(DData args)
        {
            // Edits a party's profile; "time" is passed along with the name, notice and slogan
            // text fields.
            return AdminSystem.SetPartyProfile(SingleComponent<AdminComponent>.Instance, args.QueryString("party"), args.QueryInt("time"), args.QueryString("name"), args.QueryString("notice"), args.QueryString("slogan"));
        }

        [AdminApi(AdminOper.PartyQuit, AppType.Gate)]
        public ETTask<DData> PartyQuit(DData args)
        {
            // Removes "target" from "party" through AdminSystem.
            return AdminSystem.PartyQuit(SingleComponent<AdminComponent>.Instance, args.QueryString("party"), args.QueryString("target"));
        }

        [AdminApi(AdminOper.PartySetPost, AppType.Gate)]
        public ETTask<DData> PartySetPost(DData args)
        {
            // Sets the "post" of "target" within "party".
            return AdminSystem.PartySetPost(SingleComponent<AdminComponent>.Instance, args.QueryString("party"), args.QueryString("target"), args.QueryInt("post"));
        }

        [AdminApi(AdminOper.SendFakeMoney, AppType.Gate)]
        public async ETTask<DData> SendFakeMoney(DData args)
        {
            // The caller must supply the role's current name as well as its guid, and the request
            // is refused unless both agree, so a mistyped guid cannot credit a different role.
            string name = args.QueryString("name");
            if (string.IsNullOrEmpty(name))
            {
                // A missing name gives 5005 before any lookup is made.
                return AdminResult.Error(5005);
            }

            string role = args.QueryString("role");
            string actualName = await NameComponentSystem.GetNameByGuid(SingleComponent<NameComponent>.Instance, role);

            // 5004 when the guid has no name on record, 5006 when it has one but it differs from
            // the supplied name.
            if (string.IsNullOrEmpty(actualName))
            {
                return AdminResult.Error(5004);
            }
            else if (name != actualName)
            {
                return AdminResult.Error(5006);
            }

            // Only a push message carrying "num" is sent to the role; nothing is written to the
            // role's stored data by this handler.
            SingleComponent<PlayerComponent>.Instance.Push(role, "PushFakeMoney", new DData("num", args.QueryInt("num")));
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.ExportRole, AppType.Gate)]
        public async ETTask<DData> ExportRole(DData args)
        {
            string role = args.QueryString("role");

            // With type 1 the "role" argument is a role name and is resolved to a guid first; any
            // other type treats it as the guid itself.
            if (args.QueryInt("type") == 1)
            {
                role = await NameComponentSystem.GetGuidByName(SingleComponent<NameComponent>.Instance, role);
                if (string.IsNullOrEmpty(role))
                {
                    return AdminResult.Error(5004);
                }
            }

            // Returns the stored role data as loaded from the database; a null load gives 5004.
            DData data = await Database.Instance.LoadRoleDataAsync(role);
            return data != null ? AdminResult.Success(data) : AdminResult.Error(5004);
        }

        [AdminApi(AdminOper.GetRoleName, AppType.Gate)]
        public async ETTask<DData> GetRoleName(DData args)
        {
            string role = args.QueryString("role");
            // On success the response data maps the guid itself to the role's name; an empty name
            // gives 5004.
            string name = await NameComponentSystem.GetNameByGuid(SingleComponent<NameComponent>.Instance, role);

            return string.IsNullOrEmpty(name) ? AdminResult.Error(5004) : AdminResult.Success(new DData(role, name));
        }

        [AdminApi(AdminOper.GetRoleGuid, AppType.Gate)]
        public async ETTask<DData> GetRoleGuid(DData args)
        {
            // The "role" argument here carries a role name, not a guid; the reply adds this
            // process's App.AppId as "dist".
            string name = args.QueryString("role");
            string guid = await NameComponentSystem.GetGuidByName(SingleComponent<NameComponent>.Instance, name);

            return string.IsNullOrEmpty(guid) ? AdminResult.Error(5004) : AdminResult.Success(new DData("dist", App.AppId, "role", guid));
        }

        [AdminApi(AdminOper.SendMailRole, AppType.Gate)]
        public async ETTask<DData> SendMailRole(DData args)
        {
            // Writes the nested "mail" data to the single "target" role without awaiting anything.
            MailComponentSystem.WriteMail(SingleEntity<MailComponent>.Instance, args.QueryString("target"), args.QueryData("mail"));
            await ETTask.CompletedTask;
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.SendMailDist, AppType.Gate)]
        public async ETTask<DData> SendMailDist(DData args)
        {
            // The whole argument bag, not a nested field, is passed as the mail for everyone,
            // unlike SendMailRole.
            await MailComponentSystem.WriteEveryoneAsync(SingleEntity<MailComponent>.Instance, args);
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.SendMailConfig, AppType.Gate)]
        public async ETTask<DData> SendMailConfig(DData args)
        {
            int id = args.QueryInt("id");
            // Looks up a mail template by "id"; an unknown id gives 2108 and nothing is sent.
            MailConfig config = MailConfigCategory.Instance.Get(id);

            if (config == null)
            {
                return AdminResult.Error(2108);
            }

            string role = args.QueryString("role");
            // A non-empty "role" sends the exported template to that role only; an empty or
            // missing one sends it to everyone.
            if (!string.IsNullOrEmpty(role))
            {
                MailComponentSystem.WriteMail(SingleEntity<MailComponent>.Instance, role, config.Export());
            }
            else
            {
                await MailComponentSystem.WriteEveryoneAsync(SingleEntity<MailComponent>.Instance, config.Export());
            }

            return AdminResult.Success();
        }

        [AdminApi(AdminOper.SendHornRole, AppType.Gate)]
        public async ETTask<DData> SendHornRole(DData args)
        {
            // Sends a notice horn to one role; SendHornDist below sends the same kind of notice to
            // the whole district.
            Api.Horn.Send(HornType.Notice, args.QueryString("role"), args.QueryString("content"));
            await ETTask.CompletedTask;
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.SendHornDist, AppType.Gate)]
        public async ETTask<DData> SendHornDist(DData args)
        {
            Api.Horn.SendDist(HornType.Notice, args.QueryString("content"));
            await ETTask.CompletedTask;
            return AdminResult.Success();
        }

        [AdminApiAttribute(AdminOper.EnableDist, AppType.Login)]
        public async ETTask<DData> EnableDist(DData args)
        {
            // Turns the given "dist" on or off from the boolean "active".
            SingleComponent<LoginServerComponent>.Instance.SetEnable(args.QueryInt("dist"), args.QueryBoolean("active"));
            await ETTask.CompletedTask;
            return AdminResult.Success();
        }

        [AdminApiAttribute(AdminOper.SetMaxRegister, AppType.Login)]
        public async ETTask<DData> SetMaxRegister(DData args)
        {
            // Sets the registration cap "num" for "dist" on the login server component.
            SingleComponent<LoginServerComponent>.Instance.SetMaxRegister(args.QueryInt("dist"), args.QueryInt("num"));
            await ETTask.CompletedTask;
            return AdminResult.Success();
        }

        [AdminApiAttribute(AdminOper.SetDistPriority, AppType.Login)]
        public async ETTask<DData> SetDistPriority(DData args)
        {
            // Sets the priority "value" for "dist" on the login server component.
            SingleComponent<LoginServerComponent>.Instance.SetPriority(args.QueryInt("dist"), args.QueryInt("value"));
            await ETTask.CompletedTask;
            return AdminResult.Success();
        }

        [AdminApiAttribute(AdminOper.SetMaintainTips, AppType.Http)]
        public async ETTask<DData> SetMaintainTips(DData args)
        {
            // Stored in a static on App, so it affects only this process and is not saved anywhere
            // by this handler.
            App.MaintainTips = args.QueryString("content");
            await ETTask.CompletedTask;
            return AdminResult.Success();
        }

        [AdminApi(AdminOper.QueryOrder, AppType.ChargeServer)]
        public async ETTask<DData> QueryOrder(DData args)
        {
            string guid = args.QueryString("role");
            List<OrderLog> logs = null;
            // Maps the numeric order state to a query: 0 build, 1 paid, 2 shipped, 5 refund, 6
            // consumed; any other value, such as 3 or 4, returns all orders for the role.
            int state = args.QueryInt("state");

			switch (state)
            {
                case 1:
                    logs = await SingleComponent<ChargeServerComponent>.Instance.QueryRolePaidAsync(guid);
                    break;
                case 2:
                    logs = await SingleComponent<ChargeServerComponent>.Instance.QueryRoleShippedAsync(guid);
                    break;
                case 5:
                    logs = await SingleComponent<ChargeServerComponent>.Instance.QueryRoleRefundAsync(guid);
                    break;
                case 6:
                    logs = await SingleComponent<ChargeServerComponent>.Instance.QueryRoleConsumedAsync(guid);
                    break;
                case 0:
                    logs = await SingleComponent<ChargeServerComponent>.Instance.QueryRoleBuildAsync(guid);
                    break;
                default:
                    logs = await SingleComponent<ChargeServerComponent>.Instance.QueryRoleAllAsync(guid);
                    break;
            }

            // An empty result is still a success, but the reply then carries no "orders" field at
            // all rather than an empty array.
            if (logs == null || logs.Count == 0) { return AdminResult.Success(); }

            // One DData per order log, kept in the order the query returned them.
            var erray = new List<DData>(logs.Count);
            for (int i = 0; i < logs.Count; i++)
            {
                var log = logs[i];
                var data = new DData(9);
                data.Set("billNo", log.BillNo);
                data.Set("orderId", log.OrderId);
                data.Set("product", log.Product);
                data.Set("giftt", log.GiftType);
                data.Set("gifti", log.GiftId);
                data.Set("price", log.Price);
                data.Set("paymode", log.PayMode);
                data.Set("state", log.State);
                data.Set("time", log.Time);
                erray.Add(data);
            }

            return AdminResult.Success(new DData("orders", erray));
        }

        [AdminApi(AdminOper.RefundOrder, AppType.Gate)]
        public async ETTask<DData> RefundOrder(DData args)
        {
            // Known failure descriptions from the refund command are translated to numeric admin
            // error codes; any other failure returns the original response unchanged, so callers
            // can receive either shape.
            DData resp = await ChargeComponentSystem.CMD_P2G_STORE_REFUND(SingleComponent<ChargeComponent>.Instance, args);
            if (!ErrType.IsSuccess(resp))
            {
                string desc = ErrType.GetErrorDesc(resp);
                switch (desc)
                {
                    case "Charge_Confirm_Receipt":
                        return AdminResult.Error(6003);
                    case "Charge_OrderNoExist":
                        return AdminResult.Error(6002);
                    case "Charge_OrderBadState":
                        return AdminResult.Error(6004);
                    case "Server_Mongo_Error":
                        return AdminResult.Error(6005);
                }

                return resp;
            }

            return AdminResult.Success();
        }

        [AdminApi(AdminOper.RepayOrder, AppType.Gate)]
        public async ETTask<DData> RepayOrder(DData args)
        {
            DData resp = await ChargeComponentSystem.CMD_P2G_STORE_REPAY(SingleComponent<ChargeComponent>.Instance, args);
            if (!ErrType.IsSuccess(resp))
            {
                // Same translation as RefundOrder, without the receipt-confirmation case.
                string desc = ErrType.GetErrorDesc(resp);
                switch (desc)
                {
                    case "Charge_OrderNoExist":
                        return AdminResult.Error(6002);
                    case "Charge_OrderBadState":
                        return AdminResult.Error(6004);
                    case "Server_Mongo_Error":
                        return AdminResult.Error(6005);
                }

                return resp;
            }

            return AdminResult.Success();
        }

        [AdminApi(AdminOper.GetRoleBag, AppType.Gate)]
        public async ETTask<DData> GetRoleBag(DData args)
        {
            string guid = args.QueryString("role");

            // GetOrLoad takes the numeric uid decoded from the guid string; no player for it gives
            // 5004.
            Player player = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(RadixHelper.UID(guid));
            if (player == null)
            {
                return AdminResult.Error(5004);
            }

            DData bags = new DData();
            List<DData> useKinds = new List<DData>();
            List<DData> chipKinds = new List<DData>();
            List<DData> props = new List<DData>();
            List<DData> materias = new List<DData>();

            // Items are bucketed by the first branch that matches, in this order, so a type
            // matching several masks lands only in the earliest; items with no config, or whose
            // type matches none of the masks, are left out.
            foreach (ItemEns ens in player.ItemContainer.Values)
            {
                DData data = new DData();
                ItemConfig config = ItemConfigCategory.Instance.Get(ens.ClassId);
                if (config != null)
                {
                    data.Set("classId", ens.ClassId);
                    data.Set("amount", ens.Amount);

                    // 道具类型归类
                    ItemType type = config.ItemType;
                    if (CompareUtil.Is(type, ItemType.Consume | ItemType.Equip | ItemType.Furnishing | ItemType.Package | ItemType.Quest | ItemType.Avatar))
                    {
                        // 可使用 
                        useKinds.Add(data);
                    }
                    else if (CompareUtil.Is(type, ItemType.Subsidiary))
                    {
                        materias.Add(data);
                    }
                    else if (CompareUtil.Is(type, ItemType.Gem | ItemType.PetSkill))
                    {
                        // 碎片
                        chipKinds.Add(data);
                    }
                    else if (CompareUtil.Is(type, ItemType.Chip))
                    {
                        props.Add(data);
                    }
                }
            }

            // Worn equipment is appended to the same list as the Chip items, and that list is
            // published under "equip"; null slots and entries without config are skipped.
            foreach (EquipEns ens in player.Equips.Values)
            {
                DData data = new DData();
                if (ens != null)
                {
                    ItemConfig config = ItemConfigCategory.Instance.Get(ens.ClassId);
                    if (config != null)
                    {
                        data.Set("classId", ens.ClassId);
                        data.Set("amount", ens.Amount);

                        props.Add(data);
                    }
                }
            }

            bags.Set("useKind", useKinds);
            bags.Set("equip", props);
            bags.Set("chipKind", chipKinds);
            bags.Set("materia", materias);

            return AdminResult.Success(new DData("dist", App.AppId, "role", guid, "bag", bags));
        }

        [AdminApi(AdminOper.QueryItem, AppType.Gate)]
        public async ETTask<DData> QueryItem(DData args)
        {
            string guid = args.QueryString("role");

            Player player = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(RadixHelper.UID(guid));
            if (player == null)
            {
                return AdminResult.Error(5004);
            }

            // Counts one item class by the "item" id; the id is passed straight to GetItemNum
            // without a config check.
            long num = player.GetItemNum(args.QueryInt("item"));
            return AdminResult.Success(new DData("dist", App.AppId, "role", guid, "num", num));
        }

        [AdminApi(AdminOper.SetItem, AppType.Gate)]
        public async ETTask<DData> SetItem(DData args)
        {
            string guid = args.QueryString("role");

            Player player = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(RadixHelper.UID(guid));
            if (player == null)
            {
                return AdminResult.Error(5004);
            }

            // The item id is checked against ItemConfigCategory before the role is touched, so an
            // unknown id changes nothing.
            ItemConfig config = ItemConfigCategory.Instance.Get(args.QueryInt("item"));
            if (config == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // The change runs inside PlayerSystem.Run under the label "SetItem", and the callback
            // reports through the result DData it is given rather than a return value.
            return await PlayerSystem.Run(player, (Role role, DData result) =>
            {
                long num = role.GetItemNum(config.Id);

                // Type 1 grants and type 2 consumes "num" of the item with the source "GM"; any
                // other type sets 1001 and returns before the count is read again.
                int type = args.QueryInt("type");
                switch (type)
                {
                    case 1:
                        {
                            role.GiveBonus(config.Id, args.QueryInt("num"), "GM");
                            break;
                        }

                    case 2:
                        {
                            role.CostItem(config.Id, args.QueryInt("num"), "GM");
                            break;
                        }

                    default:
                        {
                            AdminResult.SetError(result, 1001);
                            return;
                        }
                }

                long newNum = player.GetItemNum(config.Id);

                // oldNum is taken before the change and newNum after, so the reply shows the
                // effect, for example 10 then 15 after granting 5.
                AdminResult.SetSuccess(result, new DData("dist", App.AppId, "role", guid, "oldNum", num, "newNum", newNum));
            }, "SetItem");
        }

        [AdminApi(AdminOper.KickoutRole, AppType.Gate)]
        public async ETTask<DData> KickoutRole(DData args)
        {
            string guid = args.QueryString("role");

            // The "prompt" text and a false flag are forwarded to Kickout; the reply echoes the
            // guid and this process's AppId.
            await LoginComponentSystem.Kickout(SingleComponent<LoginComponent>.Instance, RadixHelper.UID(guid), args.QueryString("prompt"), false);
            return AdminResult.Success(new DData("dist", App.AppId, "role", guid));
        }

        [AdminApi(AdminOper.ExportRoleLowData, AppType.Gate)]
        public async ETTask<DData> ExportRoleLowData(DData args)
        {
            string guid = args.QueryString("role");
            int type = args.QueryInt("type");
            
            // Type 1 means the "role" argument is a name; otherwise it is used as the guid
            // directly.
            if (type == 1)
            {
                guid = await NameComponentSystem.GetGuidByName(SingleComponent<NameComponent>.Instance, guid);
                if (string.IsNullOrEmpty(guid))
                {
                    return AdminResult.Error(5004);
                }
            }

            Player role = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(RadixHelper.UID(guid));
            if (role == null)
            {
                // A role that cannot be loaded gives a common "Data_Error" here instead of the
                // 5004 used by ExportRole.
                return ResponseUtil.CommonError("Data_Error");
            }

            DData data = new DData();
            data.Set("guid", role.Guid);
            data.Set("name", role.Name);
            data.Set("dist", App.DistId);

            // The legion name is added only when the role has joined one and
            // LegionSystem.GetZoneLegion finds it; otherwise the field is absent.
            if (role.Legion != null && role.Legion.IsJoin)
            {
                Legion legion = LegionSystem.GetZoneLegion(SingleComponent<LegionComponent>.Instance, role.Legion.Guid);
                if (legion != null)
                {
                    data.Set("legionName", legion.Name);
                }
            }

            // Times are formatted in local time with milliseconds.
            data.Set("createTime", DateMgr.Local.GetTimeDesc(role.Figure.CreateTime, "yyyy-MM-dd HH:mm:ss.fff"));
            data.Set("lastOnlineTime", DateMgr.Local.GetTimeDesc(role.Figure.LastOnlineTime, "yyyy-MM-dd HH:mm:ss.fff"));
            data.Set("level", role.Level);
            data.Set("exp", role.Exp);
            data.Set("chargeLevel", role.Charge.Level);
            data.Set("totalCharged", role.Charge.RealCharged);
            data.Set("blockTime", role.Role.SerProfile.BlockTime);
            data.Set("blockReason", role.Role.SerProfile.BlockReason);
            data.Set("banChatTime", role.Role.SerProfile.BanChatTime);
            data.Set("banChatReason", role.Role.SerProfile.BanChatReason);

            DData bags = new DData();
            List<DData> useKinds = new List<DData>();
            List<DData> chipKinds = new List<DData>();
            List<DData> equips = new List<DData>();
            List<DData> materias = new List<DData>();
            List<DData> others = new List<DData>();

            // The "other" bucket starts with two pseudo-items built from the profile's gold and
            // diamond counters under the fixed class ids 1001 and 1002, before any real items of
            // type Other are appended.
            others.Add(new DData() { { "classId", 1001 }, { "amount", role.Profile.Gold } });
            others.Add(new DData() { { "classId", 1002 }, { "amount", role.Profile.Diamond } });

            // Same bucketing as GetRoleBag plus an Other branch; Chip items and worn equipment
            // again share the "equip" list.
            foreach (ItemEns ens in role.ItemContainer.Values)
            {
                DData ele = new DData();
                ItemConfig config = ItemConfigCategory.Instance.Get(ens.ClassId);
                if (config != null)
                {
                    ele.Set("classId", ens.ClassId);
                    ele.Set("amount", ens.Amount);

                    // 道具类型归类
                    ItemType type1 = config.ItemType;
                    if (CompareUtil.Is(type1, ItemType.Consume | ItemType.Equip | ItemType.Furnishing | ItemType.Package | ItemType.Quest | ItemType.Avatar))
                    {
                        // 可使用 
                        useKinds.Add(ele);
                    }
                    else if (CompareUtil.Is(type1, ItemType.Subsidiary))
                    {
                        materias.Add(ele);
                    }
                    else if (CompareUtil.Is(type1, ItemType.Gem | ItemType.PetSkill))
                    {
                        // 碎片
                        chipKinds.Add(ele);
                    }
                    else if (CompareUtil.Is(type1, ItemType.Chip))
                    {
                        equips.Add(ele);
                    }
                    else if (CompareUtil.Is(type1, ItemType.Other))
                    {
                        others.Add(ele);
                    }
                }
            }

            foreach (EquipEns ens in role.Equips.Values)
            {
                DData ele = new DData();
                if (ens != null)
                {
                    ItemConfig config = ItemConfigCategory.Instance.Get(ens.ClassId);
                    if (config != null)
                    {
                        ele.Set("classId", ens.ClassId);
                        ele.Set("amount", ens.Amount);
                        equips.Add(ele);
                    }
                }
            }

            bags.Set("useKind", useKinds);
            bags.Set("equip", equips);
            bags.Set("chipKind", chipKinds);
            bags.Set("materia", materias);
            bags.Set("other", others);

            data.Set("bag", bags);

            return AdminResult.Success(data);
        }

        [AdminApi(AdminOper.ExportLegionLowData, AppType.Gate)]
        public async ETTask<DData> ExportLegionLowData(DData args)
        {
            string guid = args.QueryString("legion");
            // Blank input is rejected before any name lookup.
            if (string.IsNullOrWhiteSpace(guid))
            {
                return AdminResult.Argument;
            }

            // With type 1 the argument is a legion name resolved to a guid, and 2307 is returned
            // if no legion has that name.
            if (args.QueryInt("type") == 1)
            {
                guid = await NameComponentSystem.GetGuidByLegion(SingleComponent<NameComponent>.Instance, guid);
                if (string.IsNullOrEmpty(guid))
                {
                    return AdminResult.Error(2307);
                }
            }

            // A guid is accepted only if it has at most 11 characters, parses as a uid, decodes to
            // a positive value and re-encodes to exactly the same string; the round trip rejects
            // other spellings of the same number.
            if (guid.Length > 11 || !RadixHelper.IsUID(guid) || RadixHelper.UID(guid) <= 0 || RadixHelper.UID(RadixHelper.UID(guid)) != guid)
            {
                return AdminResult.Error(1001, "Invalid legion GUID");
            }

            // The local legion component is consulted first; only when that misses and the guid's
            // encoded AppId belongs to another process is the zone service asked, so a missing
            // legion that belongs here gives 2307 without a remote call.
            Legion legion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, guid);
            if (legion == null && RadixHelper.AppId(guid) != App.AppId)
            {
                // 从战盟服务器获取数据
                legion = await LegionSystem.GetZoneLegionAsync(SingleComponent<LegionComponent>.Instance, guid);
            }

            if (legion == null)
            {
                return AdminResult.Error(2307);
            }

            DData data = new DData();
            data.Set("guid", legion.Guid);
            data.Set("actorId", legion.ActorId);
            data.Set("name", legion.Name);
            data.Set("dist", App.DistId);
            data.Set("legionDist", legion.Dist);
            // fnn turns unset times, zero or below, into empty strings.
            data.Set("createTime", fnn(legion.Profile.CreateTime));
            data.Set("level", legion.Level);
            data.Set("exp", (long)legion.Exp);

            List<DData> members = new List<DData>(legion.Members.Count);
            foreach (LegionMember ele in legion.Members.Values)
            {
                // Each member is exported with its full field set, with power converted to a
                // string.
                members.Add(new DData(new object[]
                {
                    "guid", ele.Guid, "name", ele.Name, "dist", ele.Dist, "level", ele.Level, "post", ele.Post,
                    "power", ele.Power.ToString(), "joinTime", fnn(ele.JoinTime), "lastOnlineTime", fnn(ele.LastOnlineTime),
                    "lastOfflineTime", fnn(ele.LastOfflineTime)
                }));

                data.Set("member_id",    ele.Guid);
                data.Set("member_name",  ele.Name);
                data.Set("member_level", ele.Level);
                data.Set("member_post",  ele.Post);
            }

            // Members are stored as an array built from the list.
            data.Set("members", members.ToArray());
            return AdminResult.Success(data);
        }

        [AdminApi(AdminOper.QueryGiftType, AppType.Gate)]
        public async ETTask<DData> QueryGiftType(DData args)
        {
            // The result maps a gift type, pack name or product key to an entry with a "name" and,
            // for themes and activities, item tables filled by FillData.
            DData data = new DData();

            // 付费主题
            foreach (ThemesConfig config in ThemesConfigCategory.Instance.Values)
            {
                // Disabled themes and those lacking a gift type or a name are skipped.
                if (config.Disable || string.IsNullOrEmpty(config.GiftType) || string.IsNullOrEmpty(config.Name))
                {
                    continue;
                }

                // A second theme with an already used gift type is logged and ignored, so the
                // first one read wins; the sections below assign with the indexer and overwrite
                // silently instead.
                if (data.ContainsKey(config.GiftType))
                {
                    Log.Error($"exist repeat config : {config.GiftType}");
                    continue;
                }

                // The group's main theme name prefixes every item name; it is an empty string when
                // the group or its main entry is missing.
                string mainName = ThemesConfigCategory.Instance.GetGroup(config.GroupId)?.Main?.Name ?? string.Empty;

                DData theme = new DData();
                theme.Set("name", config.Name);

                // Each of the three item tables is filled only when the theme's own config path,
                // or failing that its base Theme's, is non-empty; they go under "items", "items2"
                // and "items3".
                if (!string.IsNullOrEmpty(config.Config ?? config.Theme.Config))
					FillData(config.GetCategory(), theme, mainName: mainName);

                if (!string.IsNullOrEmpty(config.Config2 ?? config.Theme.Config2))
					FillData(config.GetCategory2<ThemeConfigCategory>(), theme, "items2", mainName);

                if (!string.IsNullOrEmpty(config.Config3 ?? config.Theme.Config3))
					FillData(config.GetCategory3<ThemeConfigCategory>(), theme, "items3", mainName);

                data[config.GiftType] = theme;
            }

            // 限时活动
            foreach (ActivitiesConfig config in ActivitiesConfigCategory.Instance.Values)
            {
                // Same skip rule for limited-time activities, which have a single item table.
                if (config.Disable || string.IsNullOrEmpty(config.GiftType) || string.IsNullOrEmpty(config.Name))
                {
                    continue;
                }

                DData activity = new DData();
                activity.Set("name", config.Name);

                if (!string.IsNullOrEmpty(config.Config))
                    FillData(config.GetCategory(), activity);

                data[config.GiftType] = activity;
            }

            // 礼包
            foreach (GiftPacksConfig config in GiftPacksConfigCategory.Instance.Values)
            {
                // Gift packs are filtered on Type and LocalName but keyed by Name.
                if (config.Disable || string.IsNullOrEmpty(config.Type) || string.IsNullOrEmpty(config.LocalName))
                {
                    continue;
                }

                DData pack = new DData();
                pack.Set("name", config.LocalName);
                data[config.Name] = pack;
            }

            // Mall entries are keyed by ProductId, and only disabled ones are skipped.
            foreach (EmallConfig config in EmallZKConfigCategory.Instance.Values)
            {
                if (config.Disable)
                {
                    continue;
                }

                DData mall = new DData();
                mall.Set("name", config.Name);
                data[config.ProductId] = mall;
            }

            return AdminResult.Success(data);

        }


        /// <summary>
        /// Builds id-to-name pairs from a theme category; a null category leaves the key unset
        /// rather than writing an empty table.
        /// </summary>
        private static void FillData(ThemeConfigCategory category, DData data, string key = "items", string mainName = "")
        {
            if (category == null)
            {
                return;
            }

            System.Collections.Generic.ICollection<ThemeConfig> configs = category.Values;

            DData items = new DData();
            foreach (ThemeConfig config in configs)
            {
                // Entries without a product or a name are skipped.
                if (string.IsNullOrEmpty(config.Product) || string.IsNullOrEmpty(config.Name))
                {
                    continue;
                }

                // With mainName "A" and a config named "B" whose Id is 7, the entry is "7": "A_B";
                // with no mainName it is just "B".
                items.Set(config.Id.ToString(), string.IsNullOrEmpty(mainName) ? config.Name : mainName + "_" + config.Name);
            }

            data.Set(key, items);
        }

        /// <summary>
        /// Activity counterpart of the theme overload, with the same skip rule but no name prefix.
        /// </summary>
        private static void FillData(ActivityConfigCategory category, DData data, string key = "items")
        {
            if (category == null)
            {
                return;
            }
            System.Collections.Generic.ICollection<ActivityConfig> configs = category.Values;

            DData items = new DData();
            foreach (ActivityConfig config in configs)
            {
                if (string.IsNullOrEmpty(config.Product) || string.IsNullOrEmpty(config.Name))
                {
                    continue;
                }
                items.Set(config.Id.ToString(), config.Name);
            }

            data.Set(key, items);
        }

        /// <summary>
        /// Builds the configuration block attached to each role analysis export plus a digest of
        /// its serialized JSON, reusing the cached pair while it is younger than
        /// AnalysisConfigCacheSeconds.
        /// </summary>
        private static void BuildAnalysisConfigs(out DData configs, out string configHash)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // Example: built at second 1000, a call at 1059 reuses the cache because 59 < 60, and
            // a call at 1060 rebuilds.
            if (s_AnalysisConfigs != null && now - s_AnalysisConfigBuiltAt < AnalysisConfigCacheSeconds)
            {
                configs = s_AnalysisConfigs;
                configHash = s_AnalysisConfigHash;
                return;
            }

            configs = new DData();
            configs.Set("chapters", ChapterConfigCategory.Instance.Values.Select(c => new DData("id", c.Id, "pre", c.PreLevelNum, "levels", c.LevelNum)).ToArray());
            configs.Set("vault", HolyVaultConfigCategory.Instance.Values.Select(c => new DData("group", c.Group, "level", c.Level)).ToArray());
            // Tohno level sub-ids are grouped by chapter and sorted ascending; a Tohno config with
            // no levels gets an empty array.
            Dictionary<int, int[]> tohnoLevels = TohnoLevelConfigCategory.Instance.Values
                .GroupBy(l => l.Chapter)
                .ToDictionary(g => g.Key, g => g.Select(l => l.SubId).OrderBy(i => i).ToArray());
            configs.Set("tohno", TohnoConfigCategory.Instance.Values.Select(c => new DData("id", c.Id, "needStar", c.NeedStar, "needLevel", c.NeedLevel, "levels", tohnoLevels.TryGetValue(c.Id, out var levels) ? levels : Array.Empty<int>())).ToArray());
            configs.Set("units", UnitConfigCategory.Instance.Values.Select(c => new DData("id", c.Id, "quality", c.Quality)).ToArray());
            configs.Set("tohnoLevelStars", 3);
            // A fixed list of unlock ids, each reported with whether its config exists and whether
            // it is disabled; a missing config reports exists false and disabled false.
            int[] traceUnlockIds = { 20, 88, 98, 120, 146, 148, 150, 160 };
            configs.Set("unlocks", traceUnlockIds.Select(id =>
            {
                UnlockConfig config = SingleComponent<UnlockHelper>.Instance.GetConfig(id, false);
                return new DData("id", id, "exists", config != null, "disabled", config != null && config.Disable);
            }).ToArray());
            // Voucher, price and cents are each computed in the product's own currency; the
            // currencies list below holds the distinct currencies across all products.
            DData[] charges = ChargeConfigCategory.Instance.Values.Select(c => new DData("product", c.ProductId, "currency", c.Currency, "voucher", c.GetVoucher(c.Currency), "price", c.GetPrice(c.Currency), "priceCents", c.GetPriceCents(c.Currency))).ToArray();
            configs.Set("charge", new DData("cents", 100, "voucherEqualsMajorUnit", true, "currencies", charges.Select(p => p.QueryString("currency")).Distinct().ToArray(), "products", charges));
            // The digest is the lower-case hex SHA-256 of the UTF-8 JSON of configs, so two
            // exports with equal digests carried identical config blocks.
            configHash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(Serializer.JsonText.Serialize(configs, false)))).ToLowerInvariant();
            // The three statics are set only after a full build; an exception above leaves the
            // previous cache in place.
            s_AnalysisConfigs = configs;
            s_AnalysisConfigHash = configHash;
            s_AnalysisConfigBuiltAt = now;
        }

        internal static bool ValidAnalysisGuid(string guid)
        {
            // Accepts 1 to 11 characters drawn from the digits 2-9 and ASCII letters, then
            // requires a positive uid that encodes back to the same string; for example "0abc"
            // fails the pattern before any decoding.
            if (guid == null || !Regex.IsMatch(guid, "^[2-9A-Za-z]{1,11}$")) return false;
            // Any exception from decoding counts as invalid rather than propagating.
            try
            {
                long uid = RadixHelper.UID(guid);
                return uid > 0 && RadixHelper.UID(uid) == guid;
            }
            catch
            {
                return false;
            }
        }

        private static DData AnalysisCopy(DData data)
        {
            // A deep copy made by a JSON round trip, so the returned tree shares no objects with
            // the source; null stays null.
            return data == null ? null : DData.RestoreJson(Serializer.JsonText.Serialize(data, false));
        }

        [AdminApi(AdminOper.ExportRoleAnalysis, AppType.Gate)]
        public async ETTask<DData> ExportRoleAnalysis(DData args)
        {
            string guid = args.QueryString("role");
            // An invalid guid is rejected with 5007 before the gate is entered, so it never takes
            // admission.
            if (!ValidAnalysisGuid(guid)) return AdminResult.Error(5007);
            // Admission is per guid through the game gate; a refused entry (null) returns 1004,
            // and the using block disposes the handle on every return path.
            using (IDisposable admission = AnalysisGameGate.TryEnter(guid))
            {
                if (admission == null) return AdminResult.Error(1004);
                var watch = System.Diagnostics.Stopwatch.StartNew();
                long started = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), startedMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                long uid = RadixHelper.UID(guid);
                CoroutineLockQueueType roleQueue = SingleEntity<CoroutineLockComponent>.Instance.Get(CoroutineLockType.Player);
                // If the player lock already has an entry for this uid, the export refuses with
                // 1004 instead of queueing behind it.
                if (roleQueue.ContainsKey(uid)) return AdminResult.Error(1004);
                DData live = null, persisted = null;
                long roleAt;
                // The snapshot is taken inside the player lock so it cannot interleave with other
                // locked work on this uid; the lock is released before the rank, zone and config
                // work.
                using (await SingleEntity<CoroutineLockComponent>.Instance.Wait(CoroutineLockType.Player, uid, nameof(ExportRoleAnalysis)))
                {
                    Player player = SingleComponent<PlayerComponent>.Instance?.Get(guid);
                    // An in-memory role is copied key by key over RoleAutoLoadKeys and then
                    // detached with AnalysisCopy; otherwise the stored role is loaded once.
                    if (player?.Role != null)
                    {
                        live = new DData();
                        foreach (string key in RedisConst.RoleAutoLoadKeys) live.Set(key, player.Role.GetDObject<DObject>(key)?.GetReadOnlyData());
                        live = AnalysisCopy(live);
                    }
                    else persisted = await Database.Instance.LoadRoleDataAsync(guid);
                    // roleAt marks when the snapshot was taken; persistedAt below reuses it.
                    roleAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                }
                if (live == null && persisted == null) return AdminResult.Error(5004);
                long persistedAt = roleAt;
                DData snapshot = live ?? persisted;
                // The config block comes from the cache when it is under 60 seconds old.
                BuildAnalysisConfigs(out DData configs, out string configHash);
                DData queries = new DData();
                // Each external query is wrapped separately; a failure records status "failed"
                // with only the exception type name, and the export still succeeds.
                try
                {
                    if (SingleComponent<RankComponent>.Instance != null && SingleComponent<RankComponent>.Instance.Handlers.TryGetValue((int)RankType.Job, out var jobRank))
                    {
                        // A null entry means the role is not on the job rank, and rank and score
                        // then default to 0.
                        var entry = await jobRank.QueryAsync(0, guid, 0, false);
                        queries.Set("jobRank", new DData("status", entry == null ? "not_ranked" : "ok", "rank", entry?.Rank ?? 0, "score", entry?.Score ?? 0L, "at", DateTimeOffset.UtcNow.ToUnixTimeSeconds()));
                    }
                    else queries.Set("jobRank", new DData("status", "unavailable"));
                }
                catch (Exception exception) { queries.Set("jobRank", new DData("status", "failed", "error", exception.GetType().Name)); }
                try
                {
                    if (SingleComponent<CastlePeakComponent>.Instance?.GodTimer != null)
                    {
                        // The zone request carries the QueryFightCamp operation for this role; the
                        // reply's data is used only when both the transport and admin results are
                        // success and the data is present.
                        var resp = await Api.Zone.SendZone(SingleComponent<CastlePeakComponent>.Instance.GodTimer.StartTime, 1005, new DData("oper", (int)AdminOper.QueryFightCamp, "args", new DData("role", guid)));
                        queries.Set("god", ErrType.IsSuccess(resp) && AdminResult.IsSuccess(resp) && resp.QueryData("data") != null ? resp.QueryData("data") : new DData("status", "failed"));
                    } else queries.Set("god", new DData("status", "unavailable"));
                }
                catch (Exception exception) { queries.Set("god", new DData("status", "failed", "error", exception.GetType().Name)); }
                // History is not collected; the section records that as a fixed status and reason.
                var history = new DData();
                history.Set("status", "skipped_no_db");
                history.Set("reason", "滚动保留日志存放在 Redis，分析导号已停用数据库直读，本项未采集");
                // capture describes where the snapshot came from: source "memory" when the role
                // was online, otherwise "redis", plus timings, the config digest, the build module
                // id and version strings.
                return AdminResult.Success(new DData("history", history, "format", "td-role-analysis", "schemaVersion", 1, "guid", guid, "role", snapshot, "configs", configs, "queries", queries,
                    "capture", new DData("source", live == null ? "redis" : "memory", "startedAt", started, "roleAt", roleAt, "persistedAt", persistedAt, "startedAtMs", startedMs,
                        "durationMs", watch.ElapsedMilliseconds, "consistency", live == null ? "离线角色：玩家锁内一次存档读取，与 ExportRole 相同" : "在线角色：玩家锁内读内存 Role，不读数据库",
                        "configSha256", configHash, "finishedAt", DateTimeOffset.UtcNow.ToUnixTimeSeconds(), "appId", App.AppId.ToString(), "build", typeof(AdminApi).Assembly.ManifestModule.ModuleVersionId.ToString(),
                        "serverVersion", SingleComponent<VersionComponent>.Instance?.ServerVersion?.Version, "clientVersion", SingleComponent<VersionComponent>.Instance?.ClientVersion?.Version,
                        "pushVersion", SingleComponent<VersionComponent>.Instance?.Config?.QueryString("PushVersion"), "gameNow", DateMgr.Game.Now, "localNow", DateMgr.Local.Now, "dayStart", DateMgr.Local.GetDayStartTime(),
                        "online", live != null, "databaseReads", live == null ? "仅一次角色存档读取（与 ExportRole 相同）" : "无", "persistedRoleOmitted", "离线时快照即存档本身，在线时只读内存，故不再另存一份",
                        "history", "只是当前快照；没有进度不等于从未挑战")));
            }
        }

        [AdminApi(AdminOper.ExportRoleAnalysisRankTop, AppType.Gate | AppType.GameRank | AppType.GameQuery)]
        public async ETTask<DData> ExportRoleAnalysisRankTop(DData args)
        {
            // count defaults to 200 and must lie in 1..MaxAnalysisRankTop; legion and faction
            // ranks, an unknown type, a negative subType and a negative rankDate are all rejected
            // with 1001.
            int type = args.QueryInt("type"), subType = args.QueryInt("subType"), count = args.QueryInt("count", 200);
            long rankDate = args.QueryLong("rankDate");
            RankConfig config = RankConfigCategory.Instance.Get(type);
            if (config == null || config.IsLegion || config.IsFaction || count < 1 || count > MaxAnalysisRankTop || subType < 0 || rankDate < 0) return AdminResult.Error(1001);
            // Admission is keyed by type, subType and rankDate, so concurrent requests for the
            // same board and date compete for the same gate key.
            using (IDisposable admission = AnalysisRankGate.TryEnter($"{type}:{subType}:{rankDate}"))
            {
                if (admission == null) return AdminResult.Error(1004);
                long capturedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                // A positive ShowNum caps the limit: count 200 with ShowNum 100 gives 100, while
                // ShowNum 0 leaves 200.
                int limit = config.ShowNum > 0 ? Math.Min(count, config.ShowNum) : count;
                RankMember[] members = await Api.Rank.QueryTopMembersAsync(type, subType, limit, rankDate);
                // A null member array is treated as empty; members whose guid fails
                // ValidAnalysisGuid are dropped before Take, so fewer than limit items can come
                // back, each keeping its own reported rank.
                var items = (members ?? Array.Empty<RankMember>()).Where(r => ValidAnalysisGuid(r.Guid)).Take(limit).Select(
                    r => new DData("rank", r.Rank, "guid", r.Guid, "name", r.Name, "score", r.Score, "dist", r.Dist, "power", r.Power, "payload", r.Payload)).ToArray();
                return AdminResult.Success(new DData("format", "td-rank-analysis", "schemaVersion", 1, "type", type, "subType", subType, "name", config.Name,
                    "isDist", config.IsDist, "rankDate", rankDate, "requested", count, "limit", limit, "showNum", config.ShowNum, "capturedAt", capturedAt, "gameNow", DateMgr.Game.Now,
                    "appId", App.AppId.ToString(), "serverVersion", SingleComponent<VersionComponent>.Instance?.ServerVersion?.Version, "clientVersion", SingleComponent<VersionComponent>.Instance?.ClientVersion?.Version,
                    "pushVersion", SingleComponent<VersionComponent>.Instance?.Config?.QueryString("PushVersion"), "build", typeof(AdminApi).Assembly.ManifestModule.ModuleVersionId.ToString(), "items", items));
            }
        }

        [AdminApi(AdminOper.ExportRoleAnalysisGod, AppType.GameRank)]
        public async ETTask<DData> ExportRoleAnalysisGod(DData args)
        {
            string guid = args.QueryString("role");
            if (!ValidAnalysisGuid(guid)) return AdminResult.Error(5007);
            using (IDisposable admission = AnalysisGodGate.TryEnter(guid))
            {
                if (admission == null) return AdminResult.Error(1004);
                // Missing region data is reported as a success with status "unavailable", not as
                // an error.
                ZoneGodRegions regions = SingleComponent<ZoneGodRegionComponent>.Instance?.Data?.Regions;
                if (regions == null) return AdminResult.Success(new DData("status", "unavailable"));
                // A positive rank is reported as "ok" and zero or below as "not_ranked", with the
                // score from ZoneGodConfig for that rank either way.
                int rank = regions.GetRank(guid);
                return AdminResult.Success(new DData("status", rank > 0 ? "ok" : "not_ranked", "rank", rank, "score", ZoneGodConfig.GetRankScore(rank), "at", DateTimeOffset.UtcNow.ToUnixTimeSeconds()));
            }
        }

        [AdminApi(AdminOper.ExportRoleAnalysisOrders, AppType.ChargeServer)]
        public async ETTask<DData> ExportRoleAnalysisOrders(DData args)
        {
            string guid = args.QueryString("role");
            if (!ValidAnalysisGuid(guid)) return AdminResult.Error(5007);
            await ETTask.CompletedTask;
            // Only the guid is validated; orders are never read here, and the reply is a fixed
            // skipped record with an empty items array.
            return AdminResult.Success(new DData("status", "skipped_no_db", "kind", "orders", "guid", guid, "schemaVersion", 1, "items", Array.Empty<object>(), "at", DateTimeOffset.UtcNow.ToUnixTimeSeconds(), "reason", "订单存放在 MongoDB，分析导号已停用数据库直读，本项未采集"));
        }

        /// <summary>
        /// Formats a time in local time with milliseconds; zero or negative means unset and yields
        /// an empty string.
        /// </summary>
        internal static string fnn(long time)
        {
            if (time <= 0) return string.Empty;
            return DateMgr.Local.GetTimeDesc(time, "yyyy-MM-dd HH:mm:ss.fff");
        }
    }
}
