/*
 * Exposes operator commands for a partial ReplCommandProvider. The chat, role and IP blacklists,
 * the IP whitelist, guild edits, payment orders and district aliases each run AssertM and then
 * forward a named operation, with its arguments packed into a DData, to WebAdminApi.Invoke; the
 * task's string result is returned unchanged. The rank commands run here instead: each looks up
 * the rank type in RankConfigCategory, prints a refusal and stops when the type is missing or the
 * app type does not fit, then calls Api.Rank and prints through the ExecutionContext. Most rank
 * commands have overloads that default subType to 0 or convert a string date with Time, and all of
 * them end in the long-date version that holds the logic.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public partial class ReplCommandProvider : AReplCommandProvider
    {
        #region 黑名单

        /// <summary>
        /// Arguments go into DData as alternating name/value pairs, and the second parameter
        /// travels under the key "time". The defaults of -1 seconds and dist 0 are sent as they are
        /// rather than left out.
        /// </summary>
        public ETTask<string> AddBlackChatByRole(string role, string reason = "", int second = -1, int dist = 0)
        {
            // AssertM runs before the DData is built, so if it throws, no request reaches
            // WebAdminApi.
            AssertM();
            // The first argument names the remote operation and matches this method's name. The
            // task is returned without being awaited, so any failure shows up at the caller's
            // await.
            return WebAdminApi.Invoke("AddBlackChatByRole", new DData("role", role, "reason", reason, "time", second, "dist", dist));
        }
        /// <summary>
        /// Batch form: the whole roles array goes under the key "list" instead of "role", so all
        /// roles travel in one request with a shared reason, time and dist.
        /// </summary>
        public ETTask<string> AddBlackChatByRoleBatch(string[] roles, string reason = "", int second = -1, int dist = 0)
        {
            AssertM();
            return WebAdminApi.Invoke("AddBlackChatByRoleBatch", new DData("list", roles, "reason", reason, "time", second, "dist", dist));
        }
        /// <summary>
        /// Removal sends only the role and dist; no reason or time field is included.
        /// </summary>
        public ETTask<string> DelBlackChatByRole(string role, int dist = 0)
        {
            AssertM();
            return WebAdminApi.Invoke("DelBlackChatByRole", new DData("role", role, "dist", dist));
        }
        /// <summary>
        /// Same key convention as the add batch: the array goes under "list", paired only with
        /// dist.
        /// </summary>
        public ETTask<string> DelBlackChatByRoleBatch(string[] roles, int dist = 0)
        {
            AssertM();
            return WebAdminApi.Invoke("DelBlackChatByRoleBatch", new DData("list", roles, "dist", dist));
        }
        /// <summary>
        /// Same payload shape as AddBlackChatByRole (role, reason, time, dist); only the operation
        /// name differs.
        /// </summary>
        public ETTask<string> AddBlackRole(string role, string reason = "", int second = -1, int dist = 0)
        {
            AssertM();
            return WebAdminApi.Invoke("AddBlackRole", new DData("role", role, "reason", reason, "time", second, "dist", dist));
        }
        /// <summary>
        /// Batch counterpart of AddBlackRole, with the roles array under "list".
        /// </summary>
        public ETTask<string> AddBlackRoleBatch(string[] roles, string reason = "", int second = -1, int dist = 0)
        {
            AssertM();
            return WebAdminApi.Invoke("AddBlackRoleBatch", new DData("list", roles, "reason", reason, "time", second, "dist", dist));
        }
        /// <summary>
        /// Sends role and dist only, mirroring DelBlackChatByRole under a different operation name.
        /// </summary>
        public ETTask<string> DelBlackRole(string role, int dist = 0)
        {
            AssertM();
            return WebAdminApi.Invoke("DelBlackRole", new DData("role", role, "dist", dist));
        }
        /// <summary>
        /// Array under "list" plus dist, as in the other role-removal batches.
        /// </summary>
        public ETTask<string> DelBlackRoleBatch(string[] roles, int dist = 0)
        {
            AssertM();
            return WebAdminApi.Invoke("DelBlackRoleBatch", new DData("list", roles, "dist", dist));
        }
        /// <summary>
        /// Third role list, with the same role/reason/time/dist payload as the two above.
        /// </summary>
        public ETTask<string> AddBlackRoleChat(string role, string reason = "", int second = -1, int dist = 0)
        {
            AssertM();
            return WebAdminApi.Invoke("AddBlackRoleChat", new DData("role", role, "reason", reason, "time", second, "dist", dist));
        }
        /// <summary>
        /// Batch form, with roles under "list" and the shared reason, time and dist.
        /// </summary>
        public ETTask<string> AddBlackRoleChatBatch(string[] roles, string reason = "", int second = -1, int dist = 0)
        {
            AssertM();
            return WebAdminApi.Invoke("AddBlackRoleChatBatch", new DData("list", roles, "reason", reason, "time", second, "dist", dist));
        }
        /// <summary>
        /// Removal by role and dist only.
        /// </summary>
        public ETTask<string> DelBlackRoleChat(string role, int dist = 0)
        {
            AssertM();
            return WebAdminApi.Invoke("DelBlackRoleChat", new DData("role", role, "dist", dist));
        }
        /// <summary>
        /// Batch removal: the roles array under "list" plus dist.
        /// </summary>
        public ETTask<string> DelBlackRoleChatBatch(string[] roles, int dist = 0)
        {
            AssertM();
            return WebAdminApi.Invoke("DelBlackRoleChatBatch", new DData("list", roles, "dist", dist));
        }

        #endregion

        #region 白名单

        /// <summary>
        /// 添加IP到白名单
        /// </summary>
        public ETTask<string> AddWhiteIp(string ip, string memo = "")
        {
            AssertM();
            // memo defaults to an empty string and is always placed in the payload. Unlike the
            // role commands, the whitelist calls carry no dist field.
            return WebAdminApi.Invoke("AddWhiteIp", new DData("ip", ip, "memo", memo));
        }
        /// <summary>
        /// 批量添加IP到白名单
        /// </summary>
        public ETTask<string> AddWhiteIpBatch(string[] ips, string memo = "")
        {
            AssertM();
            // Every IP in the array shares the single memo; the array goes under "list".
            return WebAdminApi.Invoke("AddWhiteIpBatch", new DData("list", ips, "memo", memo));
        }
        /// <summary>
        /// 从白名单移除IP
        /// </summary>
        public ETTask<string> DelWhiteIp(string ip)
        {
            AssertM();
            // Only the ip key is sent.
            return WebAdminApi.Invoke("DelWhiteIp", new DData("ip", ip));
        }
        /// <summary>
        /// 批量移除IP
        /// </summary>
        public ETTask<string> DelWhiteIpBatch(string[] ips)
        {
            AssertM();
            // The array goes under "list" with no other fields.
            return WebAdminApi.Invoke("DelWhiteIpBatch", new DData("list", ips));
        }
        /// <summary>
        /// 清空白名单
        /// </summary>
        public ETTask<string> ClearWhiteIp()
        {
            AssertM();
            // The call has no parameters, so an empty DData is passed as its payload.
            return WebAdminApi.Invoke("ClearWhiteIp", new DData { });
        }
        /// <summary>
        /// 查询白名单列表
        /// </summary>
        public ETTask<string> GetWhiteIpList()
        {
            AssertM();
            // Read-only query with an empty payload; the list comes back as the task's string
            // result.
            return WebAdminApi.Invoke("GetWhiteIpList", new DData { });
        }
        /// <summary>
        /// 设置游服的维护提示(进入游服后得到提示)
        /// </summary>
        public ETTask<string> SetMaintainTips(string content)
        {
            AssertM();
            // The tip text travels under "content" and is forwarded unchanged.
            return WebAdminApi.Invoke("SetMaintainTips", new DData("content", content));
        }

        #endregion

        #region 封禁

        /// <summary>
        /// 添加IP到黑名单(禁止登陆网关的黑名单)
        /// </summary>
        public ETTask<string> AddBlackIp(string ip, string reason = "", int second = -1)
        {
            AssertM();
            // Same reason/time convention as the role blacklists, but with no dist field; second
            // is sent under "time" with a default of -1.
            return WebAdminApi.Invoke("AddBlackIp", new DData("ip", ip, "reason", reason, "time", second));
        }
        /// <summary>
        /// 批量添加IP到黑名单(禁止登陆网关的黑名单)
        /// </summary>
        public ETTask<string> AddBlackIpBatch(string[] ips, string reason = "", int second = -1)
        {
            AssertM();
            // Batch add, with the array under "list" and one shared reason and time.
            return WebAdminApi.Invoke("AddBlackIpBatch", new DData("list", ips, "reason", reason, "time", second));
        }
        /// <summary>
        /// 从黑名单移除IP(禁止登陆网关的黑名单)
        /// </summary>
        public ETTask<string> DelBlackIp(string ip)
        {
            AssertM();
            // Removal sends just the ip.
            return WebAdminApi.Invoke("DelBlackIp", new DData("ip", ip));
        }
        /// <summary>
        /// 批量移除IP(禁止登陆网关的黑名单)
        /// </summary>
        public ETTask<string> DelBlackIpBatch(string[] ips)
        {
            AssertM();
            // Batch removal: the array under "list" only.
            return WebAdminApi.Invoke("DelBlackIpBatch", new DData("list", ips));
        }
        /// <summary>
        /// 清空黑名单(禁止登陆网关的黑名单)
        /// </summary>
        public ETTask<string> ClearBlackIp()
        {
            AssertM();
            // No parameters, so the payload is an empty DData.
            return WebAdminApi.Invoke("ClearBlackIp", new DData { });
        }
        /// <summary>
        /// 查询黑名单列表(禁止登陆网关的黑名单)
        /// </summary>
        public ETTask<string> GetBlackIpList()
        {
            AssertM();
            // Query with an empty payload; the result string is returned unchanged.
            return WebAdminApi.Invoke("GetBlackIpList", new DData { });
        }

        #endregion

        #region 公会

        /// <summary>
        /// 更新指定公会名称
        /// </summary>
        public ETTask<string> SetPartyName(string party, string name, int dist = 0)
        {
            AssertM();
            // Guild edits identify the guild by the party string and carry dist, defaulting to 0.
            return WebAdminApi.Invoke("SetPartyName", new DData("party", party, "name", name, "dist", dist));
        }
        /// <summary>
        /// 更新指定公会公告
        /// </summary>
        public ETTask<string> SetPartyNotice(string party, string notice, int dist = 0)
        {
            AssertM();
            // Same shape as SetPartyName, with the text under "notice".
            return WebAdminApi.Invoke("SetPartyNotice", new DData("party", party, "notice", notice, "dist", dist));
        }
        /// <summary>
        /// 更新指定公会口号
        /// </summary>
        public ETTask<string> SetPartySlogan(string party, string slogan, int dist = 0)
        {
            AssertM();
            // Same shape again, with the text under "slogan".
            return WebAdminApi.Invoke("SetPartySlogan", new DData("party", party, "slogan", slogan, "dist", dist));
        }

        #endregion

        #region 支付

        /// <summary>
        /// Refund and repay each take a role and bill number. orderId defaults to null.
        /// </summary>
        public ETTask<string> RefundOrder(string role, string billNo, string orderId = null)
        {
            AssertM();
            // orderId is placed in the DData under "orderId" even when it is null.
            return WebAdminApi.Invoke("RefundOrder", new DData("role", role, "billNo", billNo, "orderId", orderId));
        }
        public ETTask<string> RepayOrder(string role, string billNo, string orderId = null)
        {
            AssertM();
            // Same payload as RefundOrder under a different operation name.
            return WebAdminApi.Invoke("RepayOrder", new DData("role", role, "billNo", billNo, "orderId", orderId));
        }
        /// <summary>
        /// The order queries send only the role; each names a different order state in its
        /// operation string.
        /// </summary>
        public ETTask<string> QueryOrderBuild(string role)
        {
            AssertM();
            return WebAdminApi.Invoke("QueryOrderBuild", new DData("role", role));
        }
        public ETTask<string> QueryOrderPaid(string role)
        {
            AssertM();
            // Same single-field payload as QueryOrderBuild.
            return WebAdminApi.Invoke("QueryOrderPaid", new DData("role", role));
        }
        public ETTask<string> QueryOrderShipped(string role)
        {
            AssertM();
            // Same single-field payload, naming the shipped-order query.
            return WebAdminApi.Invoke("QueryOrderShipped", new DData("role", role));
        }
        public ETTask<string> QueryOrderRefund(string role)
        {
            AssertM();
            // Same single-field payload, naming the refund query.
            return WebAdminApi.Invoke("QueryOrderRefund", new DData("role", role));
        }
        public ETTask<string> QueryOrderConsumed(string role)
        {
            AssertM();
            // Same single-field payload, naming the consumed-order query.
            return WebAdminApi.Invoke("QueryOrderConsumed", new DData("role", role));
        }

        #endregion

        #region 分区

        /// <summary>
        /// 添加区服别名
        /// </summary>
        public ETTask<string> AddDistAlias(int dist, string alias)
        {
            AssertM();
            // The district number goes under the key "id" and the alias under "name", not "dist"
            // or "alias".
            return WebAdminApi.Invoke("AddDistAlias", new DData("id", dist, "name", alias));
        }
        /// <summary>
        /// 删除区服别名
        /// </summary>
        public ETTask<string> DelDistAlias(int dist)
        {
            AssertM();
            // Only the id key is sent.
            return WebAdminApi.Invoke("DelDistAlias", new DData("id", dist));
        }
        /// <summary>
        /// 清除所有区服别名
        /// </summary>
        public ETTask<string> ClearDistAlias()
        {
            AssertM();
            // No parameters, so the payload is an empty DData.
            return WebAdminApi.Invoke("ClearDistAlias", new DData { });
        }
        /// <summary>
        /// 获得所有区服别名
        /// </summary>
        public ETTask<string> GetDistAliasList()
        {
            AssertM();
            // Query with an empty payload, returning the alias list as the task's string result.
            return WebAdminApi.Invoke("GetDistAliasList", new DData { });
        }

        #endregion

        #region 排行(黑客工具类)

        /// <summary>
        /// Long-date core of RankDelete, which the three overloads below reach. rankDate defaults
        /// to 0 and is passed to Api.Rank and FormatTime as is.
        /// </summary>
        public async ETTask RankDelete(ExecutionContext context, int type, int subType, string guid, long rankDate = 0)
        {
            var config = RankConfigCategory.Instance.Get(type);
            // A rank type missing from RankConfigCategory prints a message and returns without
            // calling Api.Rank.
            if (config == null)
            {
                context.Print($"指定排行类型 [{type}] 不存在");
                return;
            }
            // A rank marked IsDist is handled only when this app's type matches AppType.AllServer;
            // otherwise the command prints a refusal and stops. Ranks that are not IsDist skip
            // this check.
            if (config.IsDist && !AppTypeHelper.Is(App.AppType, AppType.AllServer))
            {
                context.Print($"指定排行类型 [{config.Name}-{config.Id}] 为本服排行，必须在游戏服操作");
                return;
            }
            // ret is awaited and printed in parentheses as it comes back. The method does not
            // branch on it, so a failed delete still prints the same line.
            var ret = await Api.Rank.DeleteAsync(type, subType, guid, rankDate);
            context.Print($"[{App.Name}]删除指定玩家的[{guid}]排行[{config.Name}-{config.Id}-{subType}-{FormatTime(rankDate, "yyyyMMddHHmmss")}]记录({ret})");
        }
        /// <summary>
        /// subType defaults to 0. For example, RankDelete(ctx, 5, "g", 0) becomes RankDelete(ctx,
        /// 5, 0, "g", 0).
        /// </summary>
        public ETTask RankDelete(ExecutionContext context, int type, string guid, long rankDate = 0)
        {
            return RankDelete(context, type, 0, guid, rankDate);
        }
        /// <summary>
        /// The string date is converted by Time before reaching the long overload.
        /// </summary>
        public ETTask RankDelete(ExecutionContext context, int type, int subType, string guid, string rankDate)
        {
            return RankDelete(context, type, subType, guid, Time(rankDate));
        }
        /// <summary>
        /// Combines both defaults: subType 0 and a string date run through Time.
        /// </summary>
        public ETTask RankDelete(ExecutionContext context, int type, string guid, string rankDate)
        {
            return RankDelete(context, type, 0, guid, Time(rankDate));
        }

        /// <summary>
        /// Same config and app-type checks as RankDelete, then asks Api.Rank to cut the board down
        /// to capacity entries.
        /// </summary>
        public async ETTask RankTruncate(ExecutionContext context, int type, int subType, int capacity, long rankDate)
        {
            var config = RankConfigCategory.Instance.Get(type);
            if (config == null)
            {
                context.Print($"指定排行类型 [{type}] 不存在");
                return;
            }
            if (config.IsDist && !AppTypeHelper.Is(App.AppType, AppType.AllServer))
            {
                context.Print($"指定排行类型 [{config.Name}-{config.Id}] 为本服排行，必须在游戏服操作");
                return;
            }
            // capacity is passed unchecked; the printed line reports the requested capacity
            // together with ret.
            var ret = await Api.Rank.TruncateAsync(type, subType, capacity, rankDate);
            context.Print($"[{App.Name}]截断排行[{config.Name}-{config.Id}-{subType}-{FormatTime(rankDate, "yyyyMMddHHmmss")}]记录为{capacity}条({ret})");
        }
        /// <summary>
        /// subType defaults to 0. Unlike RankDelete, rankDate has no default here.
        /// </summary>
        public ETTask RankTruncate(ExecutionContext context, int type, int capacity, long rankDate)
        {
            return RankTruncate(context, type, 0, capacity, rankDate);
        }
        /// <summary>
        /// The string date goes through Time first.
        /// </summary>
        public ETTask RankTruncate(ExecutionContext context, int type, int subType, int capacity, string rankDate)
        {
            return RankTruncate(context, type, subType, capacity, Time(rankDate));
        }
        /// <summary>
        /// subType 0 with a string date converted by Time.
        /// </summary>
        public ETTask RankTruncate(ExecutionContext context, int type, int capacity, string rankDate)
        {
            return RankTruncate(context, type, 0, capacity, Time(rankDate));
        }

        /// <summary>
        /// Drops a whole board for the given type, subType and date after the same checks as
        /// RankDelete.
        /// </summary>
        public async ETTask RankDrop(ExecutionContext context, int type, int subType, long rankDate)
        {
            var config = RankConfigCategory.Instance.Get(type);
            if (config == null)
            {
                context.Print($"指定排行类型 [{type}] 不存在");
                return;
            }
            if (config.IsDist && !AppTypeHelper.Is(App.AppType, AppType.AllServer))
            {
                context.Print($"指定排行类型 [{config.Name}-{config.Id}] 为本服排行，必须在游戏服操作");
                return;
            }
            // The awaited result is only printed; nothing branches on it.
            var ret = await Api.Rank.DropAsync(type, subType, rankDate);
            context.Print($"[{App.Name}]删除排行[{config.Name}-{config.Id}-{subType}-{FormatTime(rankDate, "yyyyMMddHHmmss")}]记录({ret})");
        }
        /// <summary>
        /// subType defaults to 0.
        /// </summary>
        public ETTask RankDrop(ExecutionContext context, int type, long rankDate)
        {
            return RankDrop(context, type, 0, rankDate);
        }
        /// <summary>
        /// String date converted by Time.
        /// </summary>
        public ETTask RankDrop(ExecutionContext context, int type, int subType, string rankDate)
        {
            return RankDrop(context, type, subType, Time(rankDate));
        }
        /// <summary>
        /// subType 0 plus a Time-converted date.
        /// </summary>
        public ETTask RankDrop(ExecutionContext context, int type, string rankDate)
        {
            return RankDrop(context, type, 0, Time(rankDate));
        }

        /// <summary>
        /// Returns the member count from Api.Rank. Both failed checks print a message and return 0,
        /// so a caller sees the same value for a failed check and for an empty board.
        /// </summary>
        public async ETTask<int> RankQueryCount(ExecutionContext context, int type, int subType, long rankDate = 0)
        {
            var config = RankConfigCategory.Instance.Get(type);
            if (config == null)
            {
                context.Print($"指定排行类型 [{type}] 不存在");
                return 0;
            }
            if (config.IsDist && !AppTypeHelper.Is(App.AppType, AppType.AllServer))
            {
                context.Print($"指定排行类型 [{config.Name}-{config.Id}] 为本服排行，必须在游戏服操作");
                return 0;
            }
            // The count is returned without being printed; the caller decides what to show.
            int count = await Api.Rank.CountAsync(type, subType, rankDate);
            return count;
        }
        /// <summary>
        /// subType defaults to 0.
        /// </summary>
        public ETTask<int> RankQueryCount(ExecutionContext context, int type, long rankDate = 0)
        {
            return RankQueryCount(context, type, 0, rankDate);
        }
        /// <summary>
        /// String date converted by Time.
        /// </summary>
        public ETTask<int> RankQueryCount(ExecutionContext context, int type, int subType, string rankDate)
        {
            return RankQueryCount(context, type, subType, Time(rankDate));
        }
        /// <summary>
        /// subType 0 and a Time-converted date.
        /// </summary>
        public ETTask<int> RankQueryCount(ExecutionContext context, int type, string rankDate)
        {
            return RankQueryCount(context, type, 0, Time(rankDate));
        }

        /// <summary>
        /// 指定个体玩家的进度名次
        /// </summary>
        public async ETTask<int> RankQueryIndex(ExecutionContext context, int type, int subType, string guid, long rankDate = 0)
        {
            // Same checks as RankQueryCount. A failure returns 0, which a caller cannot tell apart
            // from an index of 0 returned by QueryIndexAsync.
            var config = RankConfigCategory.Instance.Get(type);
            if (config == null)
            {
                context.Print($"指定排行类型 [{type}] 不存在");
                return 0;
            }
            if (config.IsDist && !AppTypeHelper.Is(App.AppType, AppType.AllServer))
            {
                context.Print($"指定排行类型 [{config.Name}-{config.Id}] 为本服排行，必须在游戏服操作");
                return 0;
            }
            // The awaited index is returned as it comes back from Api.Rank, with no printing.
            int count = await Api.Rank.QueryIndexAsync(type, subType, guid, rankDate);
            return count;
        }
        /// <summary>
        /// subType defaults to 0.
        /// </summary>
        public ETTask<int> RankQueryIndex(ExecutionContext context, int type, string guid, long rankDate = 0)
        {
            return RankQueryIndex(context, type, 0, guid, rankDate);
        }
        /// <summary>
        /// String date converted by Time.
        /// </summary>
        public ETTask<int> RankQueryIndex(ExecutionContext context, int type, int subType, string guid, string rankDate)
        {
            return RankQueryIndex(context, type, subType, guid, Time(rankDate));
        }
        /// <summary>
        /// subType 0 and a Time-converted date.
        /// </summary>
        public ETTask<int> RankQueryIndex(ExecutionContext context, int type, string guid, string rankDate)
        {
            return RankQueryIndex(context, type, 0, guid, Time(rankDate));
        }

        /// <summary>
        /// 指定个体玩家的进度名次
        /// </summary>
        public async ETTask RankQuery(ExecutionContext context, int type, int subType, string guid, long rankDate = 0)
        {
            // 判定排行榜类型与应用类型匹配
            var config = RankConfigCategory.Instance.Get(type);
            // Checks stop the command with a printed reason before any rank query is made.
            if (config == null)
            {
                context.Print($"指定排行类型 [{type}] 不存在");
                return;
            }
            if (config.IsDist && !AppTypeHelper.Is(App.AppType, AppType.AllServer))
            {
                context.Print($"指定排行类型 [{config.Name}-{config.Id}] 为本服排行，必须在游戏服操作");
                return;
            }
            // 返回数据
            var member = (await Api.Rank.QueryAsync(type, subType, guid, rankDate, true) as RankMember);
            if (member == null)
            {
                // This message omits subType and date, unlike the success line.
                context.Print($"玩家 [{guid}] 在排行 [{config.Name}-{config.Id}] 暂未上榜");
                return;
            }
            // The score is printed with N0, i.e. grouped digits and no decimals; for example,
            // 1234567 prints as 1,234,567 under a culture that uses commas.
            context.Print($"玩家 [{guid}-{member.Name}] 在排行 [{config.Name}-{config.Id}-{subType}-{FormatTime(rankDate, "yyyyMMddHHmmss")}] 的排名为第{member.Rank}名，积分为{member.Score:N0}");
        }
        /// <summary>
        /// subType defaults to 0.
        /// </summary>
        public ETTask RankQuery(ExecutionContext context, int type, string guid, long rankDate = 0)
        {
            return RankQuery(context, type, 0, guid, rankDate);
        }
        /// <summary>
        /// String date converted by Time.
        /// </summary>
        public ETTask RankQuery(ExecutionContext context, int type, int subType, string guid, string rankDate)
        {
            return RankQuery(context, type, subType, guid, Time(rankDate));
        }
        /// <summary>
        /// subType 0 and a Time-converted date.
        /// </summary>
        public ETTask RankQuery(ExecutionContext context, int type, string guid, string rankDate)
        {
            return RankQuery(context, type, 0, guid, Time(rankDate));
        }

        /// <summary>
        /// 指定排行榜前多少位的玩家名单
        /// </summary>
        public async ETTask RankQueryTop(ExecutionContext context, int type, int subType, int count, long rankDate = 0)
        {
            // Same type and app checks as the other rank commands.
            var config = RankConfigCategory.Instance.Get(type);
            if (config == null)
            {
                context.Print($"指定排行类型 [{type}] 不存在");
                return;
            }
            if (config.IsDist && !AppTypeHelper.Is(App.AppType, AppType.AllServer))
            {
                context.Print($"指定排行类型 [{config.Name}-{config.Id}] 为本服排行，必须在游戏服操作");
                return;
            }
            var items = await Api.Rank.QueryTopMembersAsync(type, subType, count, rankDate);
            // Only a null result prints the no-entries message. An empty array prints the header
            // and then no rows.
            if (items == null)
            {
                context.Print($"指定排行 [{config.Name}-{config.Id}-{subType}-{FormatTime(rankDate, "yyyyMMddHHmmss")}] 暂无玩家上榜记录");
                return;
            }
            // The header shows the requested count, not the number of items returned, so a board
            // with fewer members still says "top {count}".
            context.Print($"指定排行 [{config.Name}-{config.Id}-{subType}-{FormatTime(rankDate, "yyyyMMddHHmmss")}] 的前{count}排名如下");
            foreach (var member in items)
            {
                // Each line shows rank, guid, name, the score with N0 grouping, and the member's
                // Dist.
                context.Print($"[{member.Rank}] {member.Guid}-{member.Name} {member.Score:N0} Dist={member.Dist}");
            }
        }
        /// <summary>
        /// subType defaults to 0.
        /// </summary>
        public ETTask RankQueryTop(ExecutionContext context, int type, int count, long rankDate = 0)
        {
            return RankQueryTop(context, type, 0, count, rankDate);
        }
        /// <summary>
        /// String date converted by Time.
        /// </summary>
        public ETTask RankQueryTop(ExecutionContext context, int type, int subType, int count, string rankDate)
        {
            return RankQueryTop(context, type, subType, count, Time(rankDate));
        }
        /// <summary>
        /// subType 0 and a Time-converted date.
        /// </summary>
        public ETTask RankQueryTop(ExecutionContext context, int type, int count, string rankDate)
        {
            return RankQueryTop(context, type, 0, count, Time(rankDate));
        }

        /// <summary>
        /// 修复指定排行榜的数据(调用这个时，请尽量确保没有正常的排行榜数据上传请求)
        /// </summary>
        public async ETTask RankRepair(ExecutionContext context, int type, int subType, long rankDate)
        {
            // 判定排行榜类型
            var config = RankConfigCategory.Instance.Get(type);
            // Checks run before any data is read, so a refused command leaves the board untouched.
            if (config == null)
            {
                context.Print($"指定排行类型 [{type}] 不存在");
                return;
            }
            if (config.IsDist && !AppTypeHelper.Is(App.AppType, AppType.AllServer))
            {
                context.Print($"指定排行类型 [{config.Name}-{config.Id}] 为本服排行，必须在游戏服操作");
                return;
            }
            // 重新计算积分
            Dictionary<string, long> scores = null;
            RankRecord[] items;
            do
            {
                // Each pass issues the same query for up to MaxLogSearchFileCount records with the
                // same type, subType and date.
                items = await Api.Rank.QueryTopRecordsAsync(type, subType, MaxLogSearchFileCount, rankDate);
                if (items != null)
                {
                    if (scores == null)
                    {
                        scores = new Dictionary<string, long>(items.Length);
                    }
                    foreach (var item in items)
                    {
                        // Every stored score is shifted right by 30 bits with the unsigned
                        // operator. For example, 5L << 30 (5368709120) becomes 5. Records are
                        // keyed by Guid, so a Guid seen on a later pass overwrites its earlier
                        // value.
                        scores[item.Guid] = item.Score >>> 30;
                    }
                }
            } while (items != null && items.Length >= MaxLogSearchFileCount);
            // 重新更新积分
            if (scores != null)
            {
                // The rebuilt Guid-to-score map is written back in one TryInsertAsync call with a
                // final argument of 0. The printed total is the number of distinct Guids.
                await Api.Rank.TryInsertAsync(type, subType, scores, rankDate, 0);
                context.Print($"完成排行 [{config.Name}-{type}-{subType}] 修复，共 {scores.Count} 条数据");
            }
        }
        /// <summary>
        /// Only a string-date overload exists; subType must be given.
        /// </summary>
        public ETTask RankRepair(ExecutionContext context, int type, int subType, string rankDate)
        {
            return RankRepair(context, type, subType, Time(rankDate));
        }

        /// <summary>
        /// 修复指定排行榜的数据(老版本，需单独调用清理2遍)
        /// </summary>
        public async ETTask RankRepair2(ExecutionContext context, int type, int subType, long rankDate)
        {
            // 判定排行榜类型
            var config = RankConfigCategory.Instance.Get(type);
            // Same type and app checks as RankRepair.
            if (config == null)
            {
                context.Print($"指定排行类型 [{type}] 不存在");
                return;
            }
            if (config.IsDist && !AppTypeHelper.Is(App.AppType, AppType.AllServer))
            {
                context.Print($"指定排行类型 [{config.Name}-{config.Id}] 为本服排行，必须在游戏服操作");
                return;
            }
            // 重新计算积分
            Dictionary<string, long> scores = null;
            RankRecord[] items;
            // count tracks how many records were shifted, not how many were written back.
            var count = 0;
            // flag is (2^33 − 1) × 1000 = 8589934591000. Only scores above this threshold are
            // shifted.
            var flag = ((1L << 33) - 1L) * 1000L;
            do
            {
                // Same paged read as RankRepair, with the same full-page stopping rule.
                items = await Api.Rank.QueryTopRecordsAsync(type, subType, MaxLogSearchFileCount, rankDate);
                if (items != null)
                {
                    if (scores == null)
                    {
                        scores = new Dictionary<string, long>(items.Length);
                    }
                    foreach (var item in items)
                    {
                        // A score above flag is shifted right by 30 and counted. For example, 1L
                        // << 45 (35184372088832) exceeds flag and becomes 32768. A score at or
                        // below flag is kept unchanged.
                        if (item.Score > flag)
                        {
                            ++count;
                            scores[item.Guid] = item.Score >>> 30;
                        }
                        else
                        {
                            scores[item.Guid] = item.Score;
                        }
                    }
                }
            } while (items != null && items.Length >= MaxLogSearchFileCount);
            // 重新更新积分
            if (scores != null)
            {
                // Every collected score is written back, both shifted and unshifted ones. The
                // printed number is count, i.e. only the shifted records, so it can be smaller
                // than scores.Count.
                await Api.Rank.TryInsertAsync(type, subType, scores, rankDate, 0);
                context.Print($"完成排行 [{config.Name}-{type}-{subType}] 修复2，共 {count} 条数据");
            }
        }
        /// <summary>
        /// String date converted by Time before calling the long overload.
        /// </summary>
        public ETTask RankRepair2(ExecutionContext context, int type, int subType, string rankDate)
        {
            return RankRepair2(context, type, subType, Time(rankDate));
        }

        #region 排行结算

        /// <summary>
        /// 排行结算
        /// rank balance 2 1 2019122700 0 0 结算所有区所有服2019-12-27凌晨0点0分0秒的1类型子类型2的排行榜蓝跨服奖励(盟通知本服,战区通知盟)
        /// rank balance 2 1 2019122700 0 1 结算所有区所有服2019-12-27凌晨0点0分0秒的1类型子类型2的排行榜发通跨服奖励(盟通知本服,战区通知盟)
        /// </summary>
        /// <param name="context">指令上下文</param>
        /// <param name="type">排行榜类型</param>
        /// <param name="subType">排行榜类型</param>
        /// <param name="rankDate">排行榜日期</param>
        /// <param name="bonusTime">奖励发送时间</param>
        /// <param name="balanceType">结算类型(蓝跨服/发通跨服)</param>
        public async ETTask RankBalance(ExecutionContext context, int type, int subType, long rankDate, long bonusTime, int balanceType = 0)
        {
            // RankBalance chooses its app-type rule from the config rather than always using the
            // IsDist check.
            var config = RankConfigCategory.Instance.Get(type);
            if (config == null)
            {
                context.Print($"指定排行类型 [{type}] 不存在");
                return;
            }
            string desc = null;
            // IsZone is tested first, so a config with both flags is treated as a cross-server
            // (zone) rank and requires a Zone app.
            if (config.IsZone)
            {
                desc = "跨服";
                if (!AppTypeHelper.Is(App.AppType, AppType.Zone))
                {
                    context.Print($"指定排行类型 [{config.Name}-{config.Id}] 不是{desc}排行");
                    return;
                }
            }
            else if (config.IsDist)
            {
                desc = "本服";
                if (!AppTypeHelper.Is(App.AppType, AppType.AllServer))
                {
                    context.Print($"指定排行类型 [{config.Name}-{config.Id}] 不是{desc}排行");
                    return;
                }
            }
            else
            {
                // A config with neither flag cannot be settled, and nothing is sent.
                context.Print($"不支持结算该排行类型");
                return;
            }
            // A start line is printed before the await and a finish line after it. If
            // BalanceRankAsync throws, only the start line appears.
            context.Print($"[{App.Name}]通知结算{desc}排行[{config.Name}-{config.Id}-{subType}]奖励[{FormatTime(rankDate, "yyyyMMddHHmmss")}-{FormatTime(bonusTime, "yyyyMMddHHmmss")}]");
            // balanceType is passed through unchanged; its default is 0.
            await Api.Rank.BalanceRankAsync(type, subType, rankDate, bonusTime, balanceType);
            context.Print($"[{App.Name}]完成结算{desc}排行[{config.Name}-{config.Id}-{subType}]奖励[{FormatTime(rankDate, "yyyyMMddHHmmss")}-{FormatTime(bonusTime, "yyyyMMddHHmmss")}]");
        }
        /// <summary>
        /// Both rankDate and bonusTime are strings converted by Time.
        /// </summary>
        public ETTask RankBalance(ExecutionContext context, int type, int subType, string rankDate, string bonusTime, int balanceType = 0)
        {
            return RankBalance(context, type, subType, Time(rankDate), Time(bonusTime), balanceType);
        }

        /// <summary>
        /// 排行结算(所有区)--向战区发起战区排行榜的跨服结算
        /// 目前向游戏服发起结算请求，给所有盟发奖
        /// rank balanceto 1002 2 1 2019122700 0 0 通知战区结算1002游戏服的2类型子类型为1的排行榜蓝跨服奖励(分两次写表,先盟通知游戏服,再游戏服通知盟)
        /// rank balanceto 1002 2 1 2019122700 0 1 通知战区结算1002游戏服的2类型子类型为1的排行榜发通跨服奖励(分两次写表,先盟通知游戏服,再游戏服通知盟)
        /// </summary>
        /// <param name="context">指令上下文</param>
        /// <param name="distId">区服</param>
        /// <param name="type">排行榜类型</param>
        /// <param name="subType">排行榜类型</param>
        /// <param name="rankDate">排行榜日期</param>
        /// <param name="bonusTime">奖励发送时间</param>
        /// <param name="balanceType">结算类型(蓝跨服/发通跨服)</param>
        public async ETTask RankBalanceTo(ExecutionContext context, int distId, int type, int subType, long rankDate, long bonusTime, int balanceType = 0)
        {
            // Only IsZone ranks are accepted here, and the app type is not checked, unlike
            // RankBalance.
            var config = RankConfigCategory.Instance.Get(type);
            if (config == null)
            {
                context.Print($"指定排行类型 [{type}] 不存在");
                return;
            }
            if (!config.IsZone)
            {
                context.Print($"指定排行类型 [{config.Name}-{config.Id}] 不是跨服排行");
                return;
            }
            // The district is looked up in the cross-server config. An unknown distId prints a
            // message and stops before any settlement call.
            var game = App.Config.CrossServer.GetDist(distId);
            if (game == null)
            {
                context.Print($"指定游戏服 [{distId}] 不存在");
                return;
            }
            // game is cast to AServerConfig to read its Name for both log lines.
            context.Print($"通知区组[{((AServerConfig)game).Name}-{distId}]结算跨服排行[{config.Name}-{config.Id}-{subType}]奖励[{FormatTime(rankDate, "yyyyMMddHHmmss")}-{FormatTime(bonusTime, "yyyyMMddHHmmss")}]");
            // The settlement request targets the given district. Start and finish lines bracket
            // the await, as in RankBalance.
            await Api.Rank.BalanceRankToAsync(distId, type, subType, rankDate, bonusTime, balanceType);
            context.Print($"完成区组[{((AServerConfig)game).Name}-{distId}]结算跨服排行[{config.Name}-{config.Id}-{subType}]奖励[{FormatTime(rankDate, "yyyyMMddHHmmss")}-{FormatTime(bonusTime, "yyyyMMddHHmmss")}]");
        }
        /// <summary>
        /// Both dates are converted by Time.
        /// </summary>
        public ETTask RankBalanceTo(ExecutionContext context, int distId, int type, int subType, string rankDate, string bonusTime, int balanceType = 0)
        {
            return RankBalanceTo(context, distId, type, subType, Time(rankDate), Time(bonusTime), balanceType);
        }

        /// <summary>
        /// 排行结算(本服)--向游戏服发起本服排行榜为跨服结算(只有盟支持排行为跨服)
        /// rank balancedist 1002 3 1 2019122700 0 1 发盟通(target(3))知游戏服(1002)结算本服(2)3类型子类型为1的排行榜发通奖励(分两次写表,先盟通知游戏服,再游戏服通知盟)
        /// rank balancedist 1002 3 1 2019122700 0 0 发盟蓝(target(3))知游戏服(1002)结算本服(2)3类型子类型为1的排行榜发通奖励(分两次写表,先盟通知游戏服,再游戏服通知盟)
        /// </summary>
        public async ETTask RankBalanceDist(ExecutionContext context, int distId, int type, int subType, long rankDate, long bonusTime, int balanceType = 0)
        {
            // The district is checked before the rank type, so an unknown district is reported
            // even when the type is also unknown.
            var game = App.Config.CrossServer.GetDist(distId);
            if (game == null)
            {
                context.Print($"指定游戏服 [{distId}] 不存在");
                return;
            }
            // Only the type's existence is checked; there is no IsZone, IsDist or app-type test
            // here.
            var config = RankConfigCategory.Instance.Get(type);
            if (config == null)
            {
                context.Print($"指定排行类型 [{type}] 不存在");
                return;
            }
            context.Print($"通知区组[{((AServerConfig)game).Name}-{distId}]结算本服排行[{config.Name}-{config.Id}-{subType}]奖励[{FormatTime(rankDate, "yyyyMMddHHmmss")}-{FormatTime(bonusTime, "yyyyMMddHHmmss")}]");
            // Settlement for one district's own rank, with balanceType passed through.
            await Api.Rank.BalanceDistRankAsync(distId, type, subType, rankDate, bonusTime, balanceType);
            context.Print($"完成区组[{((AServerConfig)game).Name}-{distId}]结算本服排行[{config.Name}-{config.Id}-{subType}]奖励[{FormatTime(rankDate, "yyyyMMddHHmmss")}-{FormatTime(bonusTime, "yyyyMMddHHmmss")}]");
        }
        /// <summary>
        /// Both dates are converted by Time.
        /// </summary>
        public ETTask RankBalanceDist(ExecutionContext context, int distId, int type, int subType, string rankDate, string bonusTime, int balanceType = 0)
        {
            return RankBalanceDist(context, distId, type, subType, Time(rankDate), Time(bonusTime), balanceType);
        }

        /// <summary>
        /// 排行结算(所有本服，排除跨服)--向游戏服发起本服排行榜为跨服结算(只有盟支持排行为跨服)
        /// rank balancedist 3 1 2019122700 0 1 发盟通(target(3))知各个游戏服结算为各个本服(2)的3类型子类型为1的排行榜发通跨服奖励(分两次写表,先盟通知游戏服,再游戏服通知盟)
        /// rank balancedist 3 1 2019122700 0 0 发盟通(target(3))知各个游戏服结算为各个本服(2)的3类型子类型为1的排行榜发蓝跨服奖励(分两次写表,先盟通知游戏服,再游戏服通知盟)
        /// </summary>
        public async ETTask RankBalanceDists(ExecutionContext context, int type, int subType, long rankDate, long bonusTime, int balanceType = 0)
        {
            // Only the type's existence is checked before every district is asked to settle. No
            // district list or app type is checked here.
            var config = RankConfigCategory.Instance.Get(type);
            if (config == null)
            {
                context.Print($"指定排行类型 [{type}] 不存在");
                return;
            }
            context.Print($"通知结算本服排行[{config.Name}-{config.Id}-{subType}]奖励[{FormatTime(rankDate, "yyyyMMddHHmmss")}-{FormatTime(bonusTime, "yyyyMMddHHmmss")}]");
            // A single call covers all districts; start and finish lines bracket it.
            await Api.Rank.BalanceDistsRankAsync(type, subType, rankDate, bonusTime, balanceType);
            context.Print($"完成结算本服排行[{config.Name}-{config.Id}-{subType}]奖励[{FormatTime(rankDate, "yyyyMMddHHmmss")}-{FormatTime(bonusTime, "yyyyMMddHHmmss")}]");
        }
        /// <summary>
        /// Both dates are converted by Time.
        /// </summary>
        public ETTask RankBalanceDists(ExecutionContext context, int type, int subType, string rankDate, string bonusTime, int balanceType = 0)
        {
            return RankBalanceDists(context, type, subType, Time(rankDate), Time(bonusTime), balanceType);
        }

        #endregion

        #region 活动排行结算

        /// <summary>
        /// 活动排行结算(战区)
        /// themerank balance 1000000 2019122700 0 0
        /// </summary>
        /// <param name="context">指令上下文</param>
        /// <param name="themeId">活动</param>
        /// <param name="rankDate">排行榜日期</param>
        /// <param name="bonusTime">奖励发送时间</param>
        /// <param name="threshold">门槛</param>
        public async ETTask RankBalanceTheme(ExecutionContext context, int themeId, long rankDate, long bonusTime, int threshold)
        {
            // Theme settlement reads ThemesConfig rather than RankConfig; a missing theme prints a
            // message and stops.
            ThemesConfig config = ThemesConfigCategory.Instance.Get(themeId);
            if (config == null)
            {
                context.Print($"指定活动类型 [{themeId}] 不存在");
                return;
            }
            // Both conditions must hold: this app must be a Zone app, and the theme's RankType
            // must count as a zone rank according to RankConfig.IsZoneRank. Failing either one
            // refuses with the same message.
            if (!AppTypeHelper.Is(App.AppType, AppType.Zone) || !RankConfig.IsZoneRank(config.Theme.RankType))
            {
                context.Print($"活动[{themeId}-{config.Name}]排行结算仅支持战区结算");
                return;
            }
            // Settlement is delegated to the ZoneThemeComponent singleton. threshold is passed
            // through unchecked, and the completion line is printed only after the await finishes.
            await SingleComponent<ZoneThemeComponent>.Instance.BalanceRank(themeId, rankDate, bonusTime, threshold);
            context.Print($"完成结算活动排行[{config.Id}-{config.Name}]奖励[{FormatTime(rankDate, "yyyyMMddHHmmss")}-{FormatTime(bonusTime, "yyyyMMddHHmmss")}]");
        }

        #endregion

        #endregion
    }
}
