/*
 * Holds IP and account block lists, allow lists and chat mutes in a WhiteListComponent, keyed by
 * IPAddress or by the formatted account string. The async admin methods change the in-memory
 * dictionary first, then write to the Mongo Admin store, then post the operation to the cluster
 * servers. The receiving servers apply it with the plain synchronous Add/Del/Clear methods. A
 * server fills its lists either from Mongo through Init, or from the Center app through
 * SyncRemote, which reads the p1 to p5 keys that CMD_A2M_LOAD_WHITELIST writes. Block and mute
 * checks treat a negative Time as permanent and a positive Time as an absolute expiry compared
 * with DateMgr.Game.Now.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// IP白名单
    /// </summary>
    public static class WhiteListSystem
    {
        /// <summary>
        /// Reads the three block collections in pages of 800, then reads each allow collection in a
        /// single query of at most 500 records with no paging.
        /// </summary>
        public static async ETModel.ETTask Init(this ETModel.WhiteListComponent self)
        {
            int skip = 0;
            while (true)
            {
                // The skip argument is the running count of records already fetched, so each query
                // starts after the previous page.
                var black = await ETModel.Mongo.Admin.FindManyAsync<ETModel.BlackIp>(ETModel.Mongo.Filter<ETModel.BlackIp>().Empty, limit: 800, skip: skip);
                // A null or empty page means the collection is exhausted, or the store returned
                // nothing, so loading stops.
                if (black == null || black.Count == 0) break;
                // Example: 1700 stored records come back as pages of 800, 800 and 100, and skip
                // ends at 1700.
                skip += black.Count;
                foreach (var item in black)
                {
                    // Records with the same address overwrite each other, so the logged count can
                    // be higher than the number of dictionary entries.
                    self.BlackIps[item.Address] = item;
                }
                // A page shorter than 800 must be the last one, so this saves a final query that
                // would come back empty.
                if (black.Count < 800) break;
            }
            ETModel.Log.Info($"加载{skip}个IP黑名单");
            // The counter is reset so the next collection is paged from its start and logged with
            // its own total.
            skip = 0;
            while (true)
            {
                var black = await ETModel.Mongo.Admin.FindManyAsync<ETModel.BlackUser>(ETModel.Mongo.Filter<ETModel.BlackUser>().Empty, limit: 800, skip: skip);
                if (black == null || black.Count == 0) break;
                skip += black.Count;
                foreach (var item in black)
                {
                    self.BlackUsers[item.Account] = item;
                }
                if (black.Count < 800) break;
            }
            ETModel.Log.Info($"加载{skip}个账号黑名单");
            skip = 0;
            while (true)
            {
                var black = await ETModel.Mongo.Admin.FindManyAsync<ETModel.BlackChat>(ETModel.Mongo.Filter<ETModel.BlackChat>().Empty, limit: 800, skip: skip);
                if (black == null || black.Count == 0) break;
                skip += black.Count;
                foreach (var item in black)
                {
                    self.BlackChats[item.Account] = item;
                }
                if (black.Count < 800) break;
            }
            ETModel.Log.Info($"加载{skip}个禁言账号");
            // The allow lists are read in one call without a skip loop, so only the first 500
            // records of each collection reach memory.
            var list = await ETModel.Mongo.Admin.FindManyAsync<ETModel.WhiteIp>(ETModel.Mongo.Filter<ETModel.WhiteIp>().Empty, limit: 500);
            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    self.WhiteIps[item.Address] = item;
                }
            }
            var list2 = await ETModel.Mongo.Admin.FindManyAsync<ETModel.WhiteUser>(ETModel.Mongo.Filter<ETModel.WhiteUser>().Empty, limit: 500);
            if (list2 != null && list2.Count > 0)
            {
                foreach (var item in list2)
                {
                    self.WhiteUsers[item.Account] = item;
                }
            }
        }

        /// <summary>
        /// Has no work to do and finishes at once. Nothing is cleared from the component.
        /// </summary>
        public static async ETModel.ETTask Unload(this ETModel.WhiteListComponent self)
        {
            await ETModel.ETTask.CompletedTask;
        }

        /// <summary>
        /// 增加黑名单IP
        /// </summary>
        public static async ETModel.ETTask<ETModel.DData> AddBlackIpAsync(this ETModel.WhiteListComponent self, string blackIp, int time, string reason)
        {
            IPAddress ip;
            // A string that is not a valid address returns error 4005 before memory or Mongo are
            // touched.
            if (!IPAddress.TryParse(blackIp, out ip)) return AdminResult.Error(4005);
            // A relative duration becomes an absolute expiry. Example: time 3600 with Now 1000
            // stores 4600. A value of 0 or less is stored unchanged, and IsBlackIP treats a
            // negative value as permanent.
            if (time > 0) time += ETModel.DateMgr.Game.Now;
            var value = new ETModel.BlackIp() { Address = ip, Time = time, Reason = reason };
            // Memory is updated before persistence, so if the Mongo write fails, the entry stays
            // active on this server while error 1007 is returned.
            self.BlackIps[value.Address] = value;
            // The filter selects the stored record with the same address, so ReplaceAsync swaps it
            // for the new value instead of adding a second record.
            return await SyncAddOper(AdminOper.AddBlackIp, value, v => v.Address == ip);
        }

        /// <summary>
        /// 删除黑名单IP
        /// </summary>
        public static async ETModel.ETTask<ETModel.DData> DelBlackIpAsync(this ETModel.WhiteListComponent self, string blackIp)
        {
            IPAddress ip;
            if (!IPAddress.TryParse(blackIp, out ip)) return AdminResult.Error(4005);
            // value is null when the address was not listed, and SyncDelOper then deletes from
            // Mongo without notifying other servers.
            self.BlackIps.Remove(ip, out var value);
            // The broadcast key is the caller's original string, not the parsed address, and the
            // receiving DelBlackIp parses it again.
            return await SyncDelOper(AdminOper.DelBlackIp, blackIp, value, v => v.Address == ip);
        }

        /// <summary>
        /// 清除黑名单IP
        /// </summary>
        public static async ETModel.ETTask<ETModel.DData> ClearBlackIpAsync(this ETModel.WhiteListComponent self)
        {
            // Memory is emptied before the collection is deleted, so a failed delete still leaves
            // this server with no blocked IPs.
            self.BlackIps.Clear();
            return await SyncClearOper<ETModel.BlackIp>(AdminOper.ClearBlackIp);
        }

        /// <summary>
        /// 增加白名单IP
        /// </summary>
        public static async ETModel.ETTask<ETModel.DData> AddWhiteIpAsync(this ETModel.WhiteListComponent self, string whiteIp, string memo)
        {
            IPAddress ip;
            if (!IPAddress.TryParse(whiteIp, out ip)) return AdminResult.Error(4005);
            var value = new ETModel.WhiteIp() { Address = ip, Memo = memo };
            self.WhiteIps[value.Address] = value;
            return await SyncAddOper(AdminOper.AddWhiteIp, value, v => v.Address == ip);
        }

        /// <summary>
        /// 删除白名单IP
        /// </summary>
        public static async ETModel.ETTask<ETModel.DData> DelWhiteIpAsync(this ETModel.WhiteListComponent self, string whiteIp)
        {
            IPAddress ip;
            if (!IPAddress.TryParse(whiteIp, out ip)) return AdminResult.Error(4005);
            self.WhiteIps.Remove(ip, out var value);
            // Removal works the same way as DelBlackIpAsync: the raw string is broadcast, and
            // nothing is sent when the address was not present.
            return await SyncDelOper(AdminOper.DelWhiteIp, whiteIp, value, v => v.Address == ip);
        }

        /// <summary>
        /// 清除白名单IP
        /// </summary>
        public static async ETModel.ETTask<ETModel.DData> ClearWhiteIpAsync(this ETModel.WhiteListComponent self)
        {
            self.WhiteIps.Clear();
            return await SyncClearOper<ETModel.WhiteIp>(AdminOper.ClearWhiteIp);
        }

        /// <summary>
        /// 增加黑名单账户
        /// </summary>
        public static async ETModel.ETTask<ETModel.DData> AddBlackUserAsync(this ETModel.WhiteListComponent self, string blackUser, int time, string reason, string channel)
        {
            // A null or empty account returns error 5003 before any change.
            if (string.IsNullOrEmpty(blackUser)) return AdminResult.Error(5003);
            // The account is formatted together with the channel, and that formatted value is used
            // for the dictionary key, the Mongo filter and the broadcast. Deleting with a
            // different channel will not match the same key.
            blackUser = ETModel.ChannelHelper.FormatAccount(blackUser, channel);
            // This uses the same conversion to an absolute expiry as AddBlackIpAsync. Values of 0
            // or less are kept as they are.
            if (time > 0) time += ETModel.DateMgr.Game.Now;
            var value = new ETModel.BlackUser() { Account = blackUser, Time = time, Reason = reason };
            self.BlackUsers[blackUser] = value;
            return await SyncAddOper(AdminOper.AddBlackUser, value, v => v.Account == blackUser);
        }

        /// <summary>
        /// 删除黑名单账户
        /// </summary>
        public static async ETModel.ETTask<ETModel.DData> DelBlackUserAsync(this ETModel.WhiteListComponent self, string blackUser, string channel)
        {
            if (string.IsNullOrEmpty(blackUser)) return AdminResult.Error(5003);
            blackUser = ETModel.ChannelHelper.FormatAccount(blackUser, channel);
            self.BlackUsers.Remove(blackUser, out var value);
            // Unlike IP deletes, the broadcast key is the formatted account, so receivers can
            // remove it directly without reformatting.
            return await SyncDelOper(AdminOper.DelBlackUser, blackUser, value, v => v.Account == blackUser);
        }

        /// <summary>
        /// 清除黑名单账户
        /// </summary>
        public static async ETModel.ETTask<ETModel.DData> ClearBlackUserAsync(this ETModel.WhiteListComponent self)
        {
            self.BlackUsers.Clear();
            // The clear order is the same as for IPs: memory first, then every BlackUser record in
            // Mongo, then the broadcast.
            return await SyncClearOper<ETModel.BlackUser>(AdminOper.ClearBlackUser);
        }

        /// <summary>
        /// 增加白名单账户
        /// </summary>
        public static async ETModel.ETTask<ETModel.DData> AddWhiteUserAsync(this ETModel.WhiteListComponent self, string whiteUser, string memo, string channel)
        {
            if (string.IsNullOrEmpty(whiteUser)) return AdminResult.Error(5003);
            whiteUser = ETModel.ChannelHelper.FormatAccount(whiteUser, channel);
            var value = new ETModel.WhiteUser() { Account = whiteUser, Memo = memo };
            // White users have no Time, so the entry lasts until it is deleted or cleared.
            self.WhiteUsers[whiteUser] = value;
            return await SyncAddOper(AdminOper.AddWhiteUser, value, v => v.Account == whiteUser);
        }

        /// <summary>
        /// 删除白名单账户
        /// </summary>
        public static async ETModel.ETTask<ETModel.DData> DelWhiteUserAsync(this ETModel.WhiteListComponent self, string whiteUser, string channel)
        {
            if (string.IsNullOrEmpty(whiteUser)) return AdminResult.Error(5003);
            whiteUser = ETModel.ChannelHelper.FormatAccount(whiteUser, channel);
            self.WhiteUsers.Remove(whiteUser, out var value);
            return await SyncDelOper(AdminOper.DelWhiteUser, whiteUser, value, v => v.Account == whiteUser);
        }

        /// <summary>
        /// 清除白名单账户
        /// </summary>
        public static async ETModel.ETTask<ETModel.DData> ClearWhiteUserAsync(this ETModel.WhiteListComponent self)
        {
            self.WhiteUsers.Clear();
            return await SyncClearOper<ETModel.WhiteUser>(AdminOper.ClearWhiteUser);
        }

        /// <summary>
        /// 增加禁言账户
        /// </summary>
        public static async ETModel.ETTask<ETModel.DData> AddBlackChatAsync(this ETModel.WhiteListComponent self, string blackUser, int time, string reason, string channel)
        {
            if (string.IsNullOrEmpty(blackUser)) return AdminResult.Error(5003);
            blackUser = ETModel.ChannelHelper.FormatAccount(blackUser, channel);
            if (time > 0) time += ETModel.DateMgr.Game.Now;
            var value = new ETModel.BlackChat() { Account = blackUser, Time = time, Reason = reason };
            self.BlackChats[blackUser] = value;
            // dist false sends mutes only to GateManager servers. Manager servers never receive
            // chat mute changes.
            return await SyncAddOper(AdminOper.AddBlackChat, value, v => v.Account == blackUser, false);
        }

        /// <summary>
        /// 删除禁言账户
        /// </summary>
        public static async ETModel.ETTask<ETModel.DData> DelBlackChatAsync(this ETModel.WhiteListComponent self, string blackUser, string channel)
        {
            if (string.IsNullOrEmpty(blackUser)) return AdminResult.Error(5003);
            blackUser = ETModel.ChannelHelper.FormatAccount(blackUser, channel);
            self.BlackChats.Remove(blackUser, out var value);
            // Unmuting also reaches only GateManager servers, matching the add path.
            return await SyncDelOper(AdminOper.DelBlackChat, blackUser, value, v => v.Account == blackUser, false);
        }

        /// <summary>
        /// 清除禁言账户
        /// </summary>
        public static async ETModel.ETTask<ETModel.DData> ClearBlackChatAsync(this ETModel.WhiteListComponent self)
        {
            self.BlackChats.Clear();
            // Clearing mutes is also broadcast only to GateManager servers.
            return await SyncClearOper<ETModel.BlackChat>(AdminOper.ClearBlackChat, false);
        }

        /// <summary>
        /// 同步 增改
        /// </summary>
        private static async ETModel.ETTask<ETModel.DData> SyncAddOper<T>(AdminOper oper, T value, Expression<System.Func<T, bool>> filter, bool dist = true)
        {
            // Persists the value, then broadcasts it. A Mongo failure returns error 1007 with the
            // exception message and skips the broadcast entirely.
            try
            {
                await ETModel.Mongo.Admin.ReplaceAsync(filter, value, true);
            }
            catch (System.Exception ex)
            {
                return AdminResult.Error(1007, ex.Message);
            }
            var conf = ETModel.App.Config.ManagerServer;
            // Receivers get the whole record under the "value" key, so they can store it directly
            // with the matching Add method.
            var param = new ETModel.DData("value", value);
            if (dist)
            {
                // 分布式
                await WebAdminApi.Post(conf.GetServers(ETModel.AppType.GateManager).Concat(conf.GetServers(ETModel.AppType.Manager)), oper, param);
            }
            else
            {
                await WebAdminApi.Post(conf.GetServers(ETModel.AppType.GateManager), oper, param);
            }
            // Success is returned once Mongo accepts the write. The result of the Post is not
            // inspected here.
            return AdminResult.Success();
        }

        /// <summary>
        /// 同步 删除
        /// </summary>
        private static async ETModel.ETTask<ETModel.DData> SyncDelOper<T>(AdminOper oper, string key, T value, Expression<System.Func<T, bool>> filter, bool dist = true)
        {
            // A Mongo failure does not stop the broadcast here. The error is kept in result and
            // returned after the other servers have been notified.
            ETModel.DData result = null;
            try
            {
                await ETModel.Mongo.Admin.DeleteAsync(filter);
            }
            catch (System.Exception ex)
            {
                result = AdminResult.Error(1007, ex.Message);
            }
            // Other servers are notified only when this server actually had the entry in memory.
            if (value != null)
            {
                // 通知集群服务器
                var conf = ETModel.App.Config.ManagerServer;
                // Deletes send just the key string, because receivers remove entries by key.
                var param = new ETModel.DData("value", key);
                if (dist)
                {
                    await WebAdminApi.Post(conf.GetServers(ETModel.AppType.GateManager).Concat(conf.GetServers(ETModel.AppType.Manager)), oper, param);
                }
                else
                {
                    await WebAdminApi.Post(conf.GetServers(ETModel.AppType.GateManager), oper, param);
                }
            }
            // Returns the stored Mongo error if there was one, and success otherwise.
            return result ?? AdminResult.Success();
        }

        /// <summary>
        /// 同步清理
        /// </summary>
        private static async ETModel.ETTask<ETModel.DData> SyncClearOper<T>(AdminOper oper, bool dist = true)
        {
            // Deletes every document of type T with an empty filter. A failure returns error 1007
            // before any server is notified.
            try
            {
                await ETModel.Mongo.Admin.DeleteManyAsync<T>(ETModel.Mongo.Filter<T>().Empty);
            }
            catch (System.Exception ex)
            {
                return AdminResult.Error(1007, ex.Message);
            }
            // 通知集群服务器
            var conf = ETModel.App.Config.ManagerServer;
            if (dist)
            {
                // An empty DData is sent because a clear needs no key or value.
                await WebAdminApi.Post(conf.GetServers(ETModel.AppType.GateManager).Concat(conf.GetServers(ETModel.AppType.Manager)), oper, new ETModel.DData());
            }
            else
            {
                await WebAdminApi.Post(conf.GetServers(ETModel.AppType.GateManager), oper, new ETModel.DData());
            }
            return AdminResult.Success();
        }

        /// <summary>
        /// Returns the live Values collections of all five lists under p1 to p5. SyncRemote reads
        /// these keys in the same order and with the same element types.
        /// </summary>
        public static async ETModel.ETTask<ETModel.DData> CMD_A2M_LOAD_WHITELIST(this ETModel.WhiteListComponent self, ETModel.DData args)
        {
            var result = new ETModel.DData();
            result.Set("p1", self.BlackIps.Values);
            result.Set("p2", self.WhiteIps.Values);
            result.Set("p3", self.BlackUsers.Values);
            result.Set("p4", self.WhiteUsers.Values);
            result.Set("p5", self.BlackChats.Values);
            return result;
        }

        /// <summary>
        /// Loads the machine's own addresses first, then the allow list from the config file. Both
        /// feed IsWhiteIP.
        /// </summary>
        public static void Awake(this WhiteListComponent self)
        {
            self.LoadLocalIPs();
            self.Load();
        }

        /// <summary>
        /// Only the config-file list is refreshed, and it can be called again because LoadIPs
        /// clears the list before reading.
        /// </summary>
        public static void Load(this WhiteListComponent self)
        {
            self.LoadIPs();
        }

        /// <summary>
        /// 黑名单检查
        /// </summary>
        public static bool IsBlackIP(this WhiteListComponent self, string ip)
        {
            // An unparsable string counts as not blocked rather than raising an error.
            if (!IPAddress.TryParse(ip, out var value)) return false;
            return self.IsBlackIP(value);
        }

        /// <summary>
        /// 黑名单检查
        /// </summary>
        public static bool IsBlackIP(this WhiteListComponent self, IPAddress address)
        {
            // The entry blocks while Time is negative or while Now is still below Time. Example:
            // with Time 4600, Now 4599 is blocked and Now 4600 is not. A Time of 0 blocks only
            // while Now is below 0. Expired entries are not removed.
            if (self.BlackIps.TryGetValue(address, out var value))
            {
                // 是否在黑名单中
                if (value.Time < 0 || DateMgr.Game.Now < value.Time) return true;
            }
            return false;
        }

        /// <summary>
        /// 白名单检查
        /// </summary>
        public static bool IsWhiteIP(this WhiteListComponent self, string ip)
        {
            // An unparsable string counts as not allowed.
            if (!IPAddress.TryParse(ip, out var value)) return false;
            return self.IsWhiteIP(value);
        }

        /// <summary>
        /// 白名单检查
        /// </summary>
        public static bool IsWhiteIP(this WhiteListComponent self, IPAddress address)
        {
            // An address is allowed if it appears in any of three sources: the admin list, the
            // config-file list or the local addresses. None of them expire.
            if (self.WhiteIps.ContainsKey(address)) return true;
            if (self.LocalWhiteIps.Contains(address)) return true;
            if (self.LocalIps.Contains(address)) return true;
            return false;
        }

        /// <summary>
        /// 黑名单检查
        /// </summary>
        public static bool IsBlackUser(this WhiteListComponent self, string user)
        {
            // The account must already be in the formatted form that the Async methods store, or
            // the lookup misses.
            if (self.BlackUsers.TryGetValue(user, out var value))
            {
                // 是否在黑名单中
                if (value.Time < 0 || DateMgr.Game.Now < value.Time) return true;
            }
            return false;
        }

        /// <summary>
        /// 白名单检查
        /// </summary>
        public static bool IsWhiteUser(this WhiteListComponent self, string user)
        {
            // This is a plain membership test with no time check.
            return self.WhiteUsers.ContainsKey(user);
        }

        /// <summary>
        /// 黑名单检查
        /// </summary>
        public static bool IsBlackChat(this WhiteListComponent self, string user)
        {
            // Uses the same expiry rule as IsBlackUser: a negative Time is permanent, otherwise
            // the mute lasts while Now is below Time.
            if (self.BlackChats.TryGetValue(user, out var value))
            {
                // 是否在黑名单中
                if (value.Time < 0 || DateMgr.Game.Now < value.Time) return true;
            }
            return false;
        }

        /// <summary>
        /// 增加黑IP
        /// </summary>
        public static void AddBlackIp(this WhiteListComponent self, BlackIp ip)
        {
            // Used on servers that receive broadcasts. The record arrives with its expiry already
            // absolute, so it is stored as it is.
            self.BlackIps[ip.Address] = ip;
        }

        /// <summary>
        /// 删除黑IP
        /// </summary>
        public static void DelBlackIp(this WhiteListComponent self, string ip)
        {
            // IPAddress.Parse throws FormatException for an invalid string, unlike the TryParse
            // used by the async methods.
            self.BlackIps.Remove(IPAddress.Parse(ip));
        }

        /// <summary>
        /// 清除黑IP
        /// </summary>
        public static void ClearBlackIp(this WhiteListComponent self)
        {
            self.BlackIps.Clear();
        }

        /// <summary>
        /// 增加白IP
        /// </summary>
        public static void AddWhiteIp(this WhiteListComponent self, WhiteIp ip)
        {
            self.WhiteIps[ip.Address] = ip;
        }

        /// <summary>
        /// 删除白IP
        /// </summary>
        public static void DelWhiteIp(this WhiteListComponent self, string ip)
        {
            self.WhiteIps.Remove(IPAddress.Parse(ip));
        }

        /// <summary>
        /// 清除白IP
        /// </summary>
        public static void ClearWhiteIp(this WhiteListComponent self)
        {
            self.WhiteIps.Clear();
        }

        /// <summary>
        /// 增加黑账户
        /// </summary>
        public static void AddBlackUser(this WhiteListComponent self, BlackUser user)
        {
            self.BlackUsers[user.Account] = user;
        }

        /// <summary>
        /// 删除黑账户
        /// </summary>
        public static void DelBlackUser(this WhiteListComponent self, string user)
        {
            // Expects the formatted account that DelBlackUserAsync broadcasts.
            self.BlackUsers.Remove(user);
        }

        /// <summary>
        /// 清除黑账户
        /// </summary>
        public static void ClearBlackUser(this WhiteListComponent self)
        {
            self.BlackUsers.Clear();
        }

        /// <summary>
        /// 增加白账户
        /// </summary>
        public static void AddWhiteUser(this WhiteListComponent self, WhiteUser user)
        {
            self.WhiteUsers[user.Account] = user;
        }

        /// <summary>
        /// 删除白账户
        /// </summary>
        public static void DelWhiteUser(this WhiteListComponent self, string user)
        {
            self.WhiteUsers.Remove(user);
        }

        /// <summary>
        /// 清除白账户
        /// </summary>
        public static void ClearWhiteUser(this WhiteListComponent self)
        {
            self.WhiteUsers.Clear();
        }

        /// <summary>
        /// 增加禁言
        /// </summary>
        public static void AddBlackChat(this WhiteListComponent self, BlackChat user)
        {
            self.BlackChats[user.Account] = user;
        }

        /// <summary>
        /// 删除禁言
        /// </summary>
        public static void DelBlackChat(this WhiteListComponent self, string user)
        {
            self.BlackChats.Remove(user);
        }

        /// <summary>
        /// 清除禁言
        /// </summary>
        public static void ClearBlackChat(this WhiteListComponent self)
        {
            self.BlackChats.Clear();
        }

        /// <summary>
        /// 获取黑名单IP
        /// </summary>
        public static string GetBlackIps(this WhiteListComponent self)
        {
            // Produces a semicolon-joined list of addresses, or an empty string when the list is
            // empty. Expired entries are included.
            return string.Join(';', self.BlackIps.Select(x => x.Key.ToString()));
        }

        /// <summary>
        /// 获取白名单IP
        /// </summary>
        public static string GetWhiteIps(this WhiteListComponent self)
        {
            // Joins the admin, local and config-file addresses. An address present in more than
            // one source appears more than once.
            return string.Join(';', self.WhiteIps.Select(x => x.Key.ToString()).Concat(self.LocalIps.Select(v => v.ToString())).Concat(self.LocalWhiteIps.Select(v => v.ToString())));
        }

        /// <summary>
        /// 获取黑名单账户
        /// </summary>
        public static string GetBlackUsers(this WhiteListComponent self)
        {
            return string.Join(';', self.BlackUsers.Select(x => x.Key));
        }

        /// <summary>
        /// 获取白名单账户
        /// </summary>
        public static string GetWhiteUsers(this WhiteListComponent self)
        {
            return string.Join(';', self.WhiteUsers.Select(x => x.Key));
        }

        /// <summary>
        /// 获取禁言账户
        /// </summary>
        public static string GetBlackChats(this WhiteListComponent self)
        {
            return string.Join(';', self.BlackChats.Select(x => x.Key));
        }

        /// <summary>
        /// 获取白名单IP
        /// </summary>
        public static List<DData> GetWhiteIpList(this WhiteListComponent self)
        {
            // The list is presized to the dictionary count, since each entry becomes exactly one
            // row.
            var list = new List<DData>(self.WhiteIps.Count);
            foreach (var item in self.WhiteIps.Values)
            {
                list.Add(new DData("ip", item.Address.ToString(), "memo", item.Memo));
            }
            return list;
        }

        /// <summary>
        /// 获取白名单账户
        /// </summary>
        public static List<DData> GetWhiteUserList(this WhiteListComponent self)
        {
            var list = new List<DData>(self.WhiteUsers.Count);
            foreach (var item in self.WhiteUsers.Values)
            {
                list.Add(new DData("account", item.Account, "memo", item.Memo));
            }
            return list;
        }

        /// <summary>
        /// 获取黑名单IP
        /// </summary>
        public static List<DData> GetBlackIpList(this WhiteListComponent self)
        {
            var list = new List<DData>(self.BlackIps.Count);
            foreach (var item in self.BlackIps.Values)
            {
                // time is reported as stored: an absolute expiry, or a value of 0 or less as
                // entered.
                list.Add(new DData("ip", item.Address.ToString(), "time", item.Time, "reason", item.Reason));
            }
            return list;
        }

        /// <summary>
        /// 获取黑名单账户
        /// </summary>
        public static List<DData> GetBlackUserList(this WhiteListComponent self)
        {
            var list = new List<DData>(self.BlackUsers.Count);
            foreach (var item in self.BlackUsers.Values)
            {
                list.Add(new DData("account", item.Account, "time", item.Time, "reason", item.Reason));
            }
            return list;
        }

        /// <summary>
        /// 获取禁言账户
        /// </summary>
        public static List<DData> GetBlackChatList(this WhiteListComponent self)
        {
            var list = new List<DData>(self.BlackChats.Count);
            foreach (var item in self.BlackChats.Values)
            {
                list.Add(new DData("account", item.Account, "time", item.Time, "reason", item.Reason));
            }
            return list;
        }

        /// <summary>
        /// 获取单个禁言账户
        /// </summary>
        public static BlackChat GetBlackChat(this WhiteListComponent self, string user)
        {
            // Returns the entry even if its Time has passed. Callers that need the active state
            // should use IsBlackChat.
            if (self.BlackChats.TryGetValue(user, out var value)) return value;
            return null;
        }

        /// <summary>
        /// 获取单个黑名单账户
        /// </summary>
        public static BlackUser GetBlackUser(this WhiteListComponent self, string user)
        {
            // Like GetBlackChat, this ignores expiry and returns null only when the account is
            // absent.
            if (self.BlackUsers.TryGetValue(user, out var value)) return value;
            return null;
        }

        /// <summary>
        /// 取得细节信息
        /// </summary>
        public static DData GetDetail(this WhiteListComponent self)
        {
            // Unlike GetWhiteIps, this keeps the admin, local and config-file addresses under
            // separate keys.
            var result = new DData();
            result.Set("blackips", string.Join(';', self.BlackIps.Select(x => x.Key.ToString())));
            result.Set("whiteips", string.Join(';', self.WhiteIps.Select(x => x.Key.ToString())));
            result.Set("localips", string.Join(';', self.LocalIps.Select(v => v.ToString())));
            result.Set("configips", string.Join(';', self.LocalWhiteIps.Select(v => v.ToString())));
            result.Set("blackusers", string.Join(';', self.BlackUsers.Select(x => x.Key)));
            result.Set("whiteusers", string.Join(';', self.WhiteUsers.Select(x => x.Key)));
            result.Set("blackchats", string.Join(';', self.BlackChats.Select(x => x.Key)));
            return result;
        }

        /// <summary>
        /// 加载IP池
        /// </summary>
        private static void LoadIPs(this WhiteListComponent self)
        {
            // Clearing first makes each call replace the config-file list instead of adding to it.
            self.LocalWhiteIps.Clear();
            var text = ConfigHelper.GetText("Cluster/WhiteIPs", ".txt");
            if (!string.IsNullOrEmpty(text))
            {
                // Splitting on both '\n' and '\r' while dropping empty entries handles both LF and
                // CRLF line endings.
                var lines = text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in lines)
                {
                    var value = item.Trim();
                    // Trimmed lines starting with '#' are comments. Lines that do not parse as an
                    // address are skipped without logging.
                    if (value.StartsWith("#")) continue;
                    if (IPAddress.TryParse(value, out var ip)) self.LocalWhiteIps.Add(ip);
                }
            }
        }

        /// <summary>
        /// 同步远端数据
        /// </summary>
        public static async ETTask SyncRemote(this WhiteListComponent self)
        {
            // Retries forever, waiting 1000 ms after each failed request, so the await does not
            // finish until the Center app answers successfully.
            Log.Event("开始同步CMD_A2M_LOAD_WHITELIST指令");
            DData result;
            while (true)
            {
                // Sends command 1008 to the Center app with an empty argument and accepts the
                // reply only when ErrType reports success.
                result = await InnerCommand.Send(AppType.Center, 1008, DData.Empty);
                if (ErrType.IsSuccess(result)) break;
                Log.EventRed("同步CMD_A2M_LOAD_WHITELIST指令失败，重试中。。。");
                await TimerComponent.Instance.WaitAsync(1000);
            }
            // Entries are merged into the existing dictionaries without clearing them, so local
            // entries that are missing from the reply remain.
            var blackips = result.QueryList<BlackIp>("p1", false);
            if (blackips != null)
            {
                foreach (var item in blackips)
                {
                    self.BlackIps[item.Address] = item;
                }
            }
            var whiteips = result.QueryList<WhiteIp>("p2", false);
            if (whiteips != null)
            {
                foreach (var item in whiteips)
                {
                    self.WhiteIps[item.Address] = item;
                }
            }
            var blackusers = result.QueryList<BlackUser>("p3", false);
            if (blackusers != null)
            {
                foreach (var item in blackusers)
                {
                    self.BlackUsers[item.Account] = item;
                }
            }
            var whiteusers = result.QueryList<WhiteUser>("p4", false);
            if (whiteusers != null)
            {
                foreach (var item in whiteusers)
                {
                    self.WhiteUsers[item.Account] = item;
                }
            }
            var blackchats = result.QueryList<BlackChat>("p5", false);
            if (blackchats != null)
            {
                foreach (var item in blackchats)
                {
                    self.BlackChats[item.Account] = item;
                }
            }
            Log.Event("完成同步CMD_A2M_LOAD_WHITELIST指令");
        }
    }
}
