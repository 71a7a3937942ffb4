/*
 * Server-side friend handling: applications, binding and unbinding, blacklist, locks, gift points,
 * friend recruitment draws, duel views and private chat. The CMD_FRIEND_* methods serve the acting
 * role and, when another account is involved, forward through Api.Zone.SendRole with a numeric
 * message code. The CMD_G2G_* methods handle that forwarded call on the receiving side, where role
 * is null if the receiver is not loaded. Shared data lives in Redis: apply and black hashes under
 * keys built by APPLY_KEY and BLACK_KEY, and bind, apply and chat changes are made through named
 * Lua scripts. The Check* methods return null when an action is allowed and an error key
 * otherwise.
 */
#define ENABLE_DASYSTEM

using System;
using System.Collections.Generic;
using ETModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ETHotfix
{
    /// <summary>
    /// Stateless extension methods; the only component state used is self.Selector in
    /// CMD_FRIEND_SUGGEST.
    /// </summary>
    public static class FriendComponentSystem
    {
        /// <summary>
        /// Hash key holding the applicants of one account, e.g. guid "abc" gives "abc:b:fa"; each
        /// field is an applicant guid.
        /// </summary>
        public static string APPLY_KEY(string guid)
        {
            return $"{guid}:b:fa";
        }

        /// <summary>
        /// Hash key holding the blacklist of one account, e.g. "abc:b:fb", keyed by blocked guid.
        /// </summary>
        public static string BLACK_KEY(string guid)
        {
            return $"{guid}:b:fb";
        }

        /// <summary>
        /// The apply version is simply the number of fields in the apply hash, so it changes
        /// whenever an application is added or removed.
        /// </summary>
        public static ETTask<long> GetApplyVersion(this FriendComponent self, string guid)
        {
            return Redis.USER.GetHashCountAsync(APPLY_KEY(guid));
        }

        /// <summary>
        /// May return null when the hash does not exist; callers replace that with an empty DData.
        /// </summary>
        public static ETTask<DData> RedisLoadApplicants(string target)
        {
            return Redis.USER.LoadDDataAsync(APPLY_KEY(target));
        }

        public static ETTask<DData> RedisLoadBlack(string target)
        {
            return Redis.USER.LoadDDataAsync(BLACK_KEY(target));
        }

        /// <summary>
        /// Runs the apply script for the account "me" with the applicant guid and its serialized
        /// data; the returned integer is either a negative error code or a version, as decoded in
        /// CMD_G2G_FRIEND_APPLY.
        /// </summary>
        public static ETTask<long> RedisApply(string me, string applicant, string info)
        {
            return Redis.USER.SafeEvalAsIntAsync("RedisLua_FriendApply", RedisLua_FriendApply.KEYS, new string[] { me, applicant, info });
        }

        /// <summary>
        /// Returns false when the applicant had no entry, which CMD_FRIEND_AGREE treats as a
        /// missing application.
        /// </summary>
        public static ETTask<bool> RedisRemoveApply(string me, string applicant)
        {
            return Redis.USER.SafeRemoveHashAsync(APPLY_KEY(me), applicant);
        }

        public static ETTask RedisRemoveApplyAll(string me)
        {
            return Redis.USER.SafeRemoveKeyAsync(APPLY_KEY(me));
        }

        /// <summary>
        /// Negative result means the blacklist limit was hit; a positive result makes
        /// CMD_FRIEND_BLACK reload the apply version.
        /// </summary>
        public static ETTask<long> RedisBlackIn(string me, string target, string info)
        {
            return Redis.USER.EvalAsIntAsync("RedisLua_FriendBlack", RedisLua_FriendBlack.KEYS, new string[] { me, target, info });
        }

        public static ETTask RedisBlackOut(string me, string target)
        {
            return Redis.USER.RemoveHashAsync(BLACK_KEY(me), target);
        }

        /// <summary>
        /// Result codes -1, -2 and -3 are mapped to errors in CMD_G2G_FRIEND_BIND; any other value
        /// counts as success.
        /// </summary>
        public static ETTask<long> RedisBind(string me, string target, string info)
        {
            return Redis.USER.SafeEvalAsIntAsync("RedisLua_FriendBind", RedisLua_FriendBind.KEYS, new string[] { me, target, info });
        }

        /// <summary>
        /// Direct removal from the friend hash, used only when the account is not loaded so the
        /// in-memory friend list cannot be changed.
        /// </summary>
        public static ETTask RedisUnbind(string me, string target)
        {
            return Redis.USER.RemoveHashAsync(RedisConst.GenerateKey(me, "fri"), target);
        }

        public static ETTask RedisChatDelete(string me, string target)
        {
            return Redis.USER.SafeEvalAsIntAsync("RedisLua_FriendChatDelete", new string[] { me, target });
        }

        /// <summary>
        /// The script's integer result is the chat version after insertion, narrowed to int for the
        /// client message.
        /// </summary>
        public static async ETTask<int> RedisChatInsert(string me, string target, Chat chat)
        {
            var v = await Redis.USER.SafeEvalAsIntAsync("RedisLua_FriendChatInsert", new string[] { me, target, chat.ToRedisText() });
            return (int)v;
        }

        /// <summary>
        /// Loads one conversation newer than clientVer. The output always exists; "version" is set
        /// only when the script returned data, and "list" only when at least one message came back,
        /// each text decoded into a Chat.
        /// </summary>
        public static async ETTask<DData> RedisChatLoad(string me, string target, int clientVer)
        {
            var json = await Redis.USER.SafeEvalAsStringAsync("RedisLua_FriendChatLoad", new string[] { me, target, clientVer.ToString() });
            var output = new DData();
            if (json != null)
            {
                var data = DData.FromRedis(json);
                output.Set("version", data.Query("version"));
                var vals = data.QueryStringArray("list");
                if (vals != null && vals.Length > 0)
                {
                    int count = vals.Length;
                    var cls = new Chat[count];
                    for (int i = 0; i < count; i++)
                    {
                        var chat = new Chat();
                        chat.FromRedisText(vals[i]);
                        cls[i] = chat;
                    }
                    output.Set("list", cls);
                }
            }
            return output;
        }

        /// <summary>
        /// Batch form: args is serialized and passed to the script as one argument. Each entry of
        /// the reply that is itself a DData keeps its key and gets "list" replaced by decoded Chat
        /// objects, or null when empty; entries of any other type are dropped.
        /// </summary>
        public static async ETTask<DData> RedisChatLoad(string me, DData args)
        {
            var json = await Redis.USER.SafeEvalAsStringAsync("RedisLua_FriendChatBatchLoad", new string[] { me, args.ToString() });
            var output = new DData();
            if (json != null)
            {
                var data = DData.FromRedis(json);
                foreach (var item in data)
                {
                    if (item.Value is DData sd)
                    {
                        var vals = sd.QueryStringArray("list");
                        if (vals != null && vals.Length > 0)
                        {
                            int count = vals.Length;
                            var cls = new Chat[count];
                            for (int i = 0; i < count; i++)
                            {
                                var chat = new Chat();
                                chat.FromRedisText(vals[i]);
                                cls[i] = chat;
                            }
                            sd.Set("list", cls);
                        }
                        else
                        {
                            sd.Set("list", null);
                        }
                        output.Set(item.Key, sd);
                    }

                }
            }
            return output;
        }

        /// <summary>
        /// Reads all fields of the hash "me:fcv" and returns them as ints; int.Parse throws if a
        /// stored value is not an integer.
        /// </summary>
        public static async ETTask<DData> GetChatVersion(this FriendComponent self, string me)
        {
            var data = new DData();
            var dic = await Redis.USER.GetHashAllAsync(me + ":fcv");
            if (dic != null)
            {
                foreach (var item in dic)
                {
                    data.Set(item.Key, int.Parse(item.Value));
                }
            }
            return data;
        }

        /// <summary>
        /// Does nothing unless guid is currently a friend. The other side is told first, then the
        /// local entry is removed, then the shared chat history is deleted.
        /// </summary>
        public static async ETTask UnbindFriend(this FriendComponent self, Role role, string guid)
        {
            if (FriendExtension.IsFriend(role, guid))
            {
                await Api.Zone.SendRole(guid, 7103, new DData("guid", role.Guid));
                FriendExtension.RemoveFriend(role, guid);
                await RedisChatDelete(role.Guid, guid);
            }
        }

        /// <summary>
        /// A default time of -1 means the point is counted as received now; a real time only counts
        /// if it falls on the current game day, so points from a previous day are ignored.
        /// </summary>
        public static void OnPointReceived(this FriendComponent self, Role role, string guid, long time = -1)
        {
            var friend = FriendExtension.GetFriend(role, guid);
            if (friend == null)
            {
                return;
            }
            if (time < 0 || DateMgr.Game.IsSameDay(time))
            {
                FriendExtension.SetHasPoint(friend, true);
            }
        }

        /// <summary>
        /// Loads the player by actor id and returns its public figure plus the stage team data as
        /// "opponent"; a fresh "seed" id is written into the team data on every call.
        /// </summary>
        public static async ETTask<DData> GetRoleDuelAsync(this FriendComponent self, long actorId)
        {
            var player = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(actorId);
            if (player == null) return ResponseUtil.CommonError("Team_View_Not_Found");
            var role = player.Role;
            var figure = new DData(4);
            figure.Set("name", role.Name);
            figure.Set("icon", role.Icon);
            figure.Set("frame", role.Frame);
            figure.Set("power", role.GetTeam(TeamType.Stage).Power);
            var op = role.Player.GetTeamDb(TeamType.Stage);
            op.Set("seed", IdGenerater.GenerateId());
            return new DData("figure", figure, "opponent", op);
        }

        /// <summary>
        /// Empty target yields a generic error. A UID-shaped target is looked up as a guid first;
        /// if that finds no figure, the same string is tried as a role name. When neither matches,
        /// an empty DData is returned rather than an error.
        /// </summary>
        public static async ETTask<DData> CMD_FRIEND_SEARCH(this FriendComponent self, Role role, DData args)
        {
            string target = args.QueryString("target");
            if (string.IsNullOrEmpty(target)) return ResponseUtil.CommonError();
            var result = new DData();
            if (RadixHelper.IsUID(target))
            {
                var figure = await Api.Figure.GetAsync(target);
                if (figure != null)
                {
                    result.Set("guid", target);
                    result.Set("data", figure);
                    return result;
                }
            }
            string guid = await SingleComponent<NameComponent>.Instance.GetGuidByName(target);
            if (!string.IsNullOrEmpty(guid))
            {
                var figure = await Api.Figure.GetAsync(guid);
                if (figure != null)
                {
                    result.Set("guid", guid);
                    result.Set("data", figure);
                }
            }
            return result;
        }

        /// <summary>
        /// Candidates are all known figures except the role itself, current friends and anyone
        /// below level 8; the selector, seeded with the client's ignore list, the role's max power
        /// and the current time, picks at most 4 and formats them with BuildFriendFigure.
        /// </summary>
        public static async ETTask<DData> CMD_FRIEND_SUGGEST(this FriendComponent self, Role role, DData args)
        {
            var ignores = args.QueryStringList("list");
            var me = role.Guid;
            var friends = role.Friends;
            self.Selector.Initialize(ignores, role.MaxPower, DateMgr.Game.Now);
            foreach (var item in SingleComponent<FigureComponent>.Instance.Datas)
            {
                if (item.Key == me) continue;
                if (friends.Contains(item.Key)) continue;
                if (item.Value.QueryInt("lv") < 8) continue;
                self.Selector.Insert(item.Key, item.Value);
            }
            var vals = new DData();
            self.Selector.Take(vals, 4, FriendExtension.BuildFriendFigure);
            return vals;
        }

        /// <summary>
        /// Only local checks are done here; limits on the target side are checked by
        /// CMD_G2G_FRIEND_APPLY after message 7101 arrives, and its result is returned unchanged.
        /// </summary>
        public static async ETTask<DData> CMD_FRIEND_APPLY(this FriendComponent self, Role role, DData args)
        {
            string target = args.QueryString("guid");
            string error = CheckApply(self, role, target);
            if (error != null) return ResponseUtil.CommonError(error);
            var vals = new DData()
            {
                {"guid",role.Guid },
                {"data",BuildApplyData(role) },
            };
            var oc = await Api.Zone.SendRole(target, 7101, vals);
            return oc;
        }

        /// <summary>
        /// A negative now means the current game time; callers handling several targets pass one
        /// shared time.
        /// </summary>
        private static DData BuildApplyData(Role role, int now = -1)
        {
            if (now < 0) now = DateMgr.Game.Now;
            return new DData("dist", role.Figure.DistId, "time", now);
        }

        /// <summary>
        /// Targets failing the local check are skipped silently; the result maps only the guids
        /// whose remote apply succeeded to true.
        /// </summary>
        public static async ETTask<DData> CMD_FRIEND_APPLY_ALL(this FriendComponent self, Role role, DData args)
        {
            var list = args.QueryStringList("list");
            if (list == null || list.Count == 0) return ResponseUtil.CommonError();
            var result = new DData();
            foreach (var item in list)
            {
                if (CheckApply(self, role, item) != null) continue;
                var vals = new DData()
                {
                    {"guid",role.Guid },
                    {"data",BuildApplyData(role) },
                };
                var oc = await Api.Zone.SendRole(item, 7101, vals);
                if (ErrType.IsSuccess(oc))
                {
                    result.Set(item, true);
                }
            }
            return result;
        }

        /// <summary>
        /// The application is removed from Redis before binding, so a concurrent agree on the same
        /// applicant finds nothing and gets "Friend_Apply_Miss".
        /// </summary>
        public static async ETTask<DData> CMD_FRIEND_AGREE(this FriendComponent self, Role role, DData args)
        {
            string target = args.QueryString("guid");
            string error = CheckAgree(self, role, target);
            if (error != null) return ResponseUtil.CommonError(error);
            var removed = await RedisRemoveApply(role.Guid, target);
            if (!removed)
            {
                FriendExtension.LoadFriendApplyVersion(role);
                return ResponseUtil.CommonError("Friend_Apply_Miss");
            }
            // The same timestamp is sent to the other side and stored locally so both friend
            // entries carry one bind time.
            int now = DateMgr.Game.Now;
            var vals = new DData()
            {
                {"guid",role.Guid },
                {"data",BuildApplyData(role,now) },
                {"figure",FriendExtension.BuildFriendFigure(role.Figure.GetDData()) }
            };
            // On success the reply carries the other side's figure and "dist"; the friend is added
            // locally with that dist and figure.
            var oc = await Api.Zone.SendRole(target, 7102, vals);
            if (ErrType.IsSuccess(oc))
            {
                var data = new DData()
                {
                    { "time", now},
                    { "dist", oc.Query("dist") }
                };
                FriendExtension.AddFriend(role, target, data, oc);
            }
            // Refreshed whether or not the bind succeeded, because the application was already
            // removed.
            FriendExtension.LoadFriendApplyVersion(role);
            return oc;
        }

        /// <summary>
        /// Processes applicants in order until the friend list is full. Every applicant reached is
        /// put in "removed" and deleted from Redis, even if the later check fails; "count" counts
        /// successful binds.
        /// </summary>
        public static async ETTask<DData> CMD_FRIEND_AGREE_ALL(this FriendComponent self, Role role, DData args)
        {
            var list = args.QueryStringList("list");
            if (list == null || list.Count == 0) return ResponseUtil.CommonError();
            DData figures = null;
            int count = 0;
            int now = DateMgr.Game.Now;
            var removed = new List<string>();
            foreach (var item in list)
            {
                // Checked before removal, so applicants after the point of fullness stay pending
                // and are not reported as removed.
                if (FriendExtension.IsFull(role.Friends)) break;
                removed.Add(item);
                var re = await RedisRemoveApply(role.Guid, item);
                if (!re || CheckAgree(self, role, item) != null) continue;
                var vals = new DData()
                {
                    {"guid",role.Guid },
                    {"data",BuildApplyData(role,now) },
                   {"figure",FriendExtension.BuildFriendFigure(role.Figure.GetDData()) }
                };
                var oc = await Api.Zone.SendRole(item, 7102, vals);
                if (ErrType.IsSuccess(oc))
                {
                    count++;
                    var data = new DData()
                    {
                        { "time", now},
                        { "dist", oc.Query("dist") }
                    };
                    FriendExtension.AddFriend(role, item, data);
                    if (figures == null)
                    {
                        figures = new DData();
                    }
                    // New friends' figures are gathered and pushed to the client once as message
                    // 1102 instead of one message per bind.
                    figures.Add(item, oc);
                }
            }
            if (figures != null)
            {
                role.SendMessage(1102, figures);
            }
            FriendExtension.LoadFriendApplyVersion(role);
            return new DData("removed", removed, "count", count);
        }

        /// <summary>
        /// Removal result is ignored, so rejecting an applicant that no longer exists still reports
        /// success.
        /// </summary>
        public static async ETTask<DData> CMD_FRIEND_REJECT(this FriendComponent self, Role role, DData args)
        {
            string target = args.QueryString("guid");
            if (target == null) return ResponseUtil.CommonError();
            await RedisRemoveApply(role.Guid, target);
            FriendExtension.LoadFriendApplyVersion(role);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Deletes the whole apply hash in one call.
        /// </summary>
        public static async ETTask<DData> CMD_FRIEND_REJECT_ALL(this FriendComponent self, Role role, DData args)
        {
            await RedisRemoveApplyAll(role.Guid);
            FriendExtension.LoadFriendApplyVersion(role);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_FRIEND_DELETE(this FriendComponent self, Role role, DData args)
        {
            string target = args.QueryString("guid");
            if (string.IsNullOrEmpty(target)) return ResponseUtil.CommonError();
            await UnbindFriend(self, role, target);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// All unbinds run concurrently through MultiTask; each one is independent and skips guids
        /// that are not friends.
        /// </summary>
        public static async ETTask<DData> CMD_FRIEND_DELETE_ALL(this FriendComponent self, Role role, DData args)
        {
            var list = args.QueryStringList("list");
            using (MultiTask task = MultiTask.Create())
            {
                foreach (var item in list)
                {
                    task.Add(UnbindFriend(self, role, item));
                }
                await task.Run();
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Blacklisting also removes an existing friendship. The reply maps the target guid to its
        /// figure when one is found, otherwise it is empty.
        /// </summary>
        public static async ETTask<DData> CMD_FRIEND_BLACK(this FriendComponent self, Role role, DData args)
        {
            string target = args.QueryString("guid");
            if (string.IsNullOrEmpty(target)) return ResponseUtil.CommonError();
            long code = await RedisBlackIn(role.Guid, target, args.ToRedis());
            if (code < 0) return ResponseUtil.CommonError("Friend_Black_Limit");
            await UnbindFriend(self, role, target);
            if (code > 0)
            {
                FriendExtension.LoadFriendApplyVersion(role);
            }
            var result = new DData();
            var figure = await Api.Figure.GetAsync(target);
            if (figure != null)
            {
                result.Set(target, figure);
            }
            return result;
        }

        public static async ETTask<DData> CMD_FRIEND_BLACK_OUT(this FriendComponent self, Role role, DData args)
        {
            string target = args.QueryString("guid");
            if (string.IsNullOrEmpty(target)) return ResponseUtil.CommonError();
            await RedisBlackOut(role.Guid, target);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Resolves all friend figures in one batch and stores each under the friend's guid in
        /// BuildFriendFigure form.
        /// </summary>
        public static async ETTask<DData> CMD_FRIEND_LOAD(this FriendComponent self, Role role, DData args)
        {
            if (role.Friends.Count <= 0) return new DData();
            var fids = role.Friends.Keys.ToArray();
            var result = new DData(fids.Length);
            await Api.Figure.ResolveAsync<DData>(fids, (a, key, figure) =>
            {
                a.Set(key, FriendExtension.BuildFriendFigure(figure));
            }, result);
            return result;
        }

        /// <summary>
        /// Each stored applicant entry is merged in place with its current figure, so the reply is
        /// the apply hash enriched with display data.
        /// </summary>
        public static async ETTask<DData> CMD_FRIEND_LOAD_APPLY(this FriendComponent self, Role role, DData args)
        {
            var data = await RedisLoadApplicants(role.Guid) ?? new DData(); // redis keeps no empty hash
            if (data.Count > 0)
            {
                await Api.Figure.ResolveAsync<DData>(data.Keys, (a, applicant, figure) =>
                {
                    var source = a.QueryData(applicant);
                    FriendExtension.BuildFriendFigure(source, figure);
                }, data);
            }

            return data;
        }

        /// <summary>
        /// Same shape as CMD_FRIEND_LOAD_APPLY but for the blacklist hash.
        /// </summary>
        public static async ETTask<DData> CMD_FRIEND_LOAD_BLACK(this FriendComponent self, Role role, DData args)
        {
            var data = await RedisLoadBlack(role.Guid) ?? new DData();
            if (data.Count > 0)
            {
                await Api.Figure.ResolveAsync<DData>(data.Keys, (a, target, figure) =>
                {
                    var source = a.QueryData(target);
                    FriendExtension.BuildFriendFigure(source, figure);
                }, data);
            }

            return data;
        }

        /// <summary>
        /// Toggles the lock flag; CheckLock limits how many friends may be locked at once only when
        /// locking.
        /// </summary>
        public static async ETTask<DData> CMD_FRIEND_LOCK(this FriendComponent self, Role role, DData args)
        {
            string target = args.QueryString("guid");
            string error = CheckLock(self, role, target);
            if (error != null) return ResponseUtil.CommonError(error);
            var friend = FriendExtension.GetFriend(role, target);
            FriendExtension.SetLocked(friend, !FriendExtension.IsLocked(friend));
            return ResponseUtil.Success;
        }

        /// <summary>
        /// The friend is marked as sent only after the other side accepts message 7104, so a failed
        /// delivery can be retried.
        /// </summary>
        public static async ETTask<DData> CMD_FRIEND_POINT_SEND(this FriendComponent self, Role role, DData args)
        {
            string guid = args.QueryString("guid");
            string error = CheckPointSend(self, role, guid);
            if (error != null) return ResponseUtil.CommonError(error);
            var vals = new DData()
            {
                {"guid",role.Guid },
                {"time",DateMgr.Game.Now },
            };
            var oc = await Api.Zone.SendRole(guid, 7104, vals);
            if (!ErrType.IsSuccess(oc))
            {
                return oc;
            }
            var friend = FriendExtension.GetFriend(role, guid);
            FriendExtension.SetPointSend(friend, true);
            ThemeExtension.AddThemeProg(role, 35);
            //进度
            RoleExtension.AddDailyTaskProg(role, 18);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Each accepted point adds one to the daily counter and grants 20 of item 1038, so the cap
        /// of 20 receives checked in CheckPointRecv allows at most 400 per day.
        /// </summary>
        public static async ETTask<DData> CMD_FRIEND_POINT_RECV(this FriendComponent self, Role role, DData args)
        {
            string guid = args.QueryString("guid");
            string error = CheckPointRecv(self, role, guid);
            if (error != null) return ResponseUtil.CommonError(error);
            var friend = FriendExtension.GetFriend(role, guid);
            FriendExtension.SetPointRecv(friend, true);
            role.Daily.FriendPointTimes++;
            RoleExtension.GiveBonus(role, 1038, 20, "好友礼物");
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Two phases: first receive pending points up to the daily remainder, then send points to
        /// every friend not yet sent to. Example: with 17 receives used, found is 3, at most three
        /// friends with a new point are marked and the role gets 3 * 20 = 60.
        /// </summary>
        public static async ETTask<DData> CMD_FRIEND_POINT_ALL(this FriendComponent self, Role role, DData args)
        {
            int found = 20 - role.Daily.FriendPointTimes;
            if (found > 0)
            {
                int count = 0;
                foreach (var item in role.Friends.Values)
                {
                    if (FriendExtension.HasNewPoint(item))
                    {
                        count++;
                        FriendExtension.SetPointRecv(item, true);
                        if (count >= found) break;
                    }
                }
                if (count > 0)
                {
                    role.Daily.FriendPointTimes += count;
                    RoleExtension.GiveBonus(role, 1038, count * 20, "好友礼物");
                }
            }
            // Sends run concurrently and share one vals object; each success marks that friend and
            // adds theme and daily task progress.
            using (MultiTask task = MultiTask.Create())
            {
                var vals = new DData()
                {
                    {"guid",role.Guid },
                    {"time",DateMgr.Game.Now},
                };
                foreach (var item in role.Friends.Values)
                {
                    if (FriendExtension.IsPointSend(item)) continue;
                    task.Add(SendPointAsync(role, item, vals));
                    async ETTask SendPointAsync(Role r, Friend f, DData v)
                    {
                        var oc = await Api.Zone.SendRole(f.Guid, 7104, v);
                        if (ErrType.IsSuccess(oc))
                        {
                            FriendExtension.SetPointSend(f, true);
                            ThemeExtension.AddThemeProg(r, 35);
                            //进度
                            RoleExtension.AddDailyTaskProg(r, 18);
                        }
                    }
                }
                await task.Run();
            }
            // Only bonuses granted during this call are exported; the reply holds "rewards" when
            // any exist and is empty otherwise.
            var rewards = new DData();
            var vals2 = role.ExportBonus();
            if (vals2 != null) rewards.Add("rewards", vals2);
            return rewards;
        }

        /// <summary>
        /// CheckDraw validates the count before the token cost is taken from item 1038; the draw
        /// itself runs with the stored friend guard counter.
        /// </summary>
        public static async ETTask<DData> CMD_FRIEND_DRAW(this FriendComponent self, Role role, DData args)
        {
            int num = args.QueryInt("num");
            var error = SingleComponent<DrawHelper>.Instance.CheckDraw(role, num, DrawType.Friend);
            if (error != null) return ResponseUtil.CommonError(error);
            //扣除道具
            int cost = SingleComponent<DrawHelper>.Instance.GetNeedToken(DrawType.Friend, num);
            RoleExtension.CostItem(role, 1038, cost, "友情招募");
            // 参数
            int guard = 0;
            var param = new DrawParam(role.DrawInfo.GuardFriendTimes, guard);
            param.SetExtra(80, HornType.DrawPurple);
            // 招募
            var vals = role.TryDraw(DrawType.Friend, num, ref param, "友情招募");
            // 回写数据
            if (!VER.Disable)
            {
                role.DrawInfo.GuardFriendTimes = param.NormalTimes;
            }
            role.DrawInfo.TotalFriendTimes += num;
            role.DrawInfo.AccuScore += DrawAccuConfig.GetDrawScore(DrawType.Friend, num);
            // 返回结果
            var rewards = role.ExportBonus();
            if (rewards != null)
            {
                vals.Add("rewards", rewards);
            }
            return vals;
        }

        /// <summary>
        /// Delegates to Api.Player with the target guid; no friendship check is made here.
        /// </summary>
        public static ETTask<DData> CMD_FRIEND_DUEL(this FriendComponent self, Role role, DData args)
        {
            string guid = args.QueryString("guid");
            return Api.Player.GetRoleDuelAsync(guid);
        }

        /// <summary>
        /// The state must be a defined DuelStateType value. The cooldown is 3 * 24 * 60 * 60 =
        /// 259200 units of DateMgr.Game.Now; a change at time T blocks further changes until T +
        /// 259200.
        /// </summary>
        public static async ETTask<DData> CMD_SETDUEL(this FriendComponent self, Role role, DData args)
        {
            int dst = args.QueryInt("state");
            if (!Enum.IsDefined(typeof(DuelStateType), dst))
                return ResponseUtil.CommonError("Data_Error");
            if (role.Profile.DuelCoolTime + 3 * 24 * 60 * 60 > DateMgr.Game.Now)
                return ResponseUtil.CommonError("Data_Expired");
            role.Profile.DuelState = dst;
            role.Profile.DuelCoolTime = DateMgr.Game.Now; //冷却时间
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Type 3 messages need an emoticon the player can send, and only type 2 goes through
        /// moderation. The resulting states: 1 when chat is banned, 2 when the fraud check fails, 3
        /// when sensitive words were filtered out of the text.
        /// </summary>
        public static async ETTask<DData> CMD_FRIEND_CHAT(this FriendComponent self, Role role, DData args)
        {
            string guid = args.QueryString("guid");
            var chat = args.Query<Chat>("c");
            if (chat == null) return ResponseUtil.CommonError();
            if (chat.Type == 3 && !EmoticonConfigCategory.Instance.CanSend(chat.Payload, role.Player))
                return ResponseUtil.CommonError("Emoticon_Unavailable");
            string error = CheckChat(self, role, guid, chat.Type, chat.Message);
            if (error != null) return ResponseUtil.CommonError(error);
            // 处理聊天频道
            if (chat.Type == 2)
            {
                if (role.SerProfile.IsBanChat || role.Player.User.IsBanChat)
                {
                    chat.State = 1;
                }
                else if (!WordFilter.I.CheckFraud(chat.Message))
                {
                    chat.State = 2;
                }
                else if (!WordFilter.I.CheckWord(chat.Message))
                {
                    chat.State = 3;
                    // 过滤敏感词
                    chat.Filter();
                }
            }
            // Sender fields are stamped here on the server, overwriting whatever the client sent
            // in them.
            chat.Id = IdGenerater.GenerateId();
            chat.Time = DateMgr.Game.Now;
            chat.ActorId = role.ActorId;
            chat.Name = role.Name;
            chat.Icon = role.Icon;
            chat.HeadFrame = role.Frame;
            chat.ChatFrame = role.Profile.ChatFrame;
            chat.Title = role.Figure.Title;
            // 发送消息
            switch (chat.State)
            {
                case 1:
                case 2:
                    break;
                default:
                    await Api.Zone.SendRole(guid, 7106, new DData("c", chat, "guid", role.Guid));
                    break;
            }
            // 储存消息
            int version = await RedisChatInsert(role.Guid, guid, chat);
            role.SendMessage(1103, new DData("c", chat, "v", version, "guid", guid));
            // Type 2 messages are logged with the target guid and the name the client supplied in
            // "name".
            if (chat.Type == 2)
            {
                chat.TargetGuid = guid;
                chat.TargetName = args.QueryString("name");
                DA.LogChat(role, chat);
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// An empty request returns success without touching Redis; otherwise the args are the
        /// batch request for RedisChatLoad.
        /// </summary>
        public static async ETTask<DData> CMD_FRIEND_LOAD_CHAT(this FriendComponent self, Role role, DData args)
        {
            if (args.Count == 0) return ResponseUtil.Success;
            var output = await RedisChatLoad(role.Guid, args);
            return output;
        }

        /// <summary>
        /// Runs on the account being applied to; "me" is that account and args "guid" the
        /// applicant. role is null when the account is not loaded, and then only the Redis script
        /// checks limits. Check errors use the "other" wording because the caller is the applicant.
        /// </summary>
        public static async ETTask<DData> CMD_G2G_FRIEND_APPLY(this FriendComponent self, Role role, string me, DData args)
        {
            string error = null;
            var target = args.QueryString("guid");
            if (role != null)
            {
                error = CheckApply(self, role, target, false);
                if (error != null) return ResponseUtil.CommonError(error);
            }
            var applicant = args.QueryData("data");
            long code = await RedisApply(me, target, applicant.ToRedis());
            switch (code)
            {
                case -1:
                    error = "Friend_Binded";
                    break;
                case -2:
                    error = "Friend_Num_limit_Other";
                    break;
                case -4:
                    error = "Friend_Apply_Black";
                    break;
                case -5:
                    error = "Friend_Apply_Limit";
                    break;
                case -3:
                    // -3 is reported as success without a version push.
                    return ResponseUtil.Success;
                default:
                    // Any other code is the new apply version, pushed only when the role is
                    // online.
                    role?.SendFriendApplyVersion(code);
                    return ResponseUtil.Success;
            }
            return ResponseUtil.CommonError(error);
        }

        /// <summary>
        /// Runs on the applicant's side after an agree. The friend is added on the player's own
        /// action queue, and the reply is this account's figure, which the agreeing side stores in
        /// CMD_FRIEND_AGREE.
        /// </summary>
        public static async ETTask<DData> CMD_G2G_FRIEND_BIND(this FriendComponent self, Role role, string me, DData args)
        {
            string error = null;
            var guid = args.QueryString("guid");
            if (role != null)
            {
                error = CheckAgree(self, role, guid, false);
                if (error != null) return ResponseUtil.CommonError(error);
            }
            var data = args.QueryData("data");
            var figure = args.QueryData("figure");
            var result = await RedisBind(me, guid, data.ToRedis());
            switch (result)
            {
                case -1:
                    error = "Friend_Binded";
                    break;
                case -2:
                    error = "Friend_Num_limit_Other";
                    break;
                case -3:
                    error = "Friend_Apply_Black";
                    break;
                default:
                    role?.Player.SendAction(r =>
                    {
                        FriendExtension.AddFriend(r, guid, data, figure);
                    }, nameof(CMD_G2G_FRIEND_BIND));
                    return FriendExtension.BuildFriendFigure(await Api.Figure.GetAsync(me));
            }
            return ResponseUtil.CommonError(error);
        }

        /// <summary>
        /// When loaded, the friend is removed through the player's action queue so in-memory state
        /// stays in step; otherwise the Redis friend hash is edited directly. Chat history is
        /// deleted in both cases.
        /// </summary>
        public static async ETTask<DData> CMD_G2G_FRIEND_UNBIND(this FriendComponent self, Role role, string me, DData args)
        {
            string guid = args.QueryString("guid");
            if (role != null)
            {
                role.Player.SendAction(r =>
                {
                    FriendExtension.RemoveFriend(r, guid);
                }, nameof(CMD_G2G_FRIEND_UNBIND));
            }
            else
            {
                await RedisUnbind(me, guid);
            }
            await RedisChatDelete(me, guid);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// An online receiver records the point right away through OnPointReceived with the current
        /// time; an offline one gets the args pushed under "PushFriendPoint" for later handling.
        /// </summary>
        public static async ETTask<DData> CMD_G2G_FRIEND_POINT(this FriendComponent self, Role role, string me, DData args)
        {
            string guid = args.QueryString("guid");
            if (role != null)
            {
                role.Player.SendAction(r =>
                {
                    self.OnPointReceived(role, guid);
                }, nameof(CMD_G2G_FRIEND_POINT));
            }
            else
            {
                SingleComponent<PlayerComponent>.Instance.Push(me, "PushFriendPoint", args);
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// The actor id comes from args "role"; the reply is built by GetRoleDuelAsync.
        /// </summary>
        public static ETTask<DData> CMD_G2G_FRIEND_DUEL(this FriendComponent self, DData args)
        {
            long actorId = args.QueryLong("role");
            return self.GetRoleDuelAsync(actorId);
        }

        /// <summary>
        /// Stores the incoming chat in this account's copy of the conversation and pushes it with
        /// the new version when the role is online; no checks are repeated here.
        /// </summary>
        public static async ETTask<DData> CMD_G2G_FRIEND_CHAT(this FriendComponent self, Role role, string me, DData args)
        {
            string guid = args.QueryString("guid");
            var chat = args.Query<Chat>("c");
            int version = await RedisChatInsert(me, guid, chat);
            role?.SendMessage(1103, new DData("c", chat, "v", version, "guid", guid));
            return ResponseUtil.Success;
        }

        /// <summary>
        /// The me flag only picks the wording: "Friend_Num_Limit" for the acting role,
        /// "Friend_Num_limit_Other" when the full list belongs to the other side.
        /// </summary>
        public static string CheckFull(this FriendComponent self, Role role, bool me = true)
        {
            if (FriendExtension.IsFull(role.Friends))
            {
                if (!me) return "Friend_Num_limit_Other";
                return "Friend_Num_Limit";
            }
            return null;
        }

        /// <summary>
        /// An empty target returns string.Empty rather than null, so callers still treat it as a
        /// failure and send a generic error.
        /// </summary>
        public static string CheckApply(this FriendComponent self, Role role, string target, bool me = true)
        {
            if (string.IsNullOrEmpty(target)) return string.Empty;
            if (target == role.Guid) return "Friend_NotMe";
            if (FriendExtension.IsFriend(role, target)) return "Friend_Binded";
            if (FriendExtension.IsFull(role.Friends))
            {
                if (!me) return "Friend_Num_limit_Other";
                return "Friend_Num_Limit";
            }
            return null;
        }

        public static string CheckAgree(this FriendComponent self, Role role, string target, bool me = true)
        {
            if (string.IsNullOrEmpty(target)) return string.Empty;
            if (target == role.Guid) return "Friend_NotMe";
            if (FriendExtension.IsFriend(role, target)) return "Friend_Binded";
            if (FriendExtension.IsFull(role.Friends))
            {
                if (!me) return "Friend_Num_limit_Other";
                return "Friend_Num_Limit";
            }
            return null;
        }

        /// <summary>
        /// The limit is only counted when locking: reaching 4 already locked friends blocks a
        /// fifth, while unlocking is always allowed.
        /// </summary>
        public static string CheckLock(this FriendComponent self, Role role, string target)
        {
            if (string.IsNullOrEmpty(target)) return string.Empty;
            var friend = FriendExtension.GetFriend(role, target);
            if (friend == null) return "Friend_NoBind";
            if (!FriendExtension.IsLocked(friend))
            {
                int locked = 0;
                foreach (var item in role.Friends.Values)
                {
                    if (FriendExtension.IsLocked(item))
                    {
                        locked++;
                        if (locked >= 4) return "Friend_Lock_Limit";
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Blocks a second send to the same friend once the sent flag is set.
        /// </summary>
        public static string CheckPointSend(this FriendComponent self, Role role, string guid)
        {
            if (string.IsNullOrEmpty(guid)) return string.Empty;
            var friend = FriendExtension.GetFriend(role, guid);
            if (friend == null)
            {
                return "Friend_NoBind";
            }
            if (FriendExtension.IsPointSend(friend))
            {
                return "Friend_Point_Sended";
            }
            return null;
        }

        /// <summary>
        /// Checks run in order: daily cap of 20, friendship, already received, then whether a point
        /// is waiting, so the first failing rule decides the error.
        /// </summary>
        public static string CheckPointRecv(this FriendComponent self, Role role, string guid)
        {
            if (string.IsNullOrEmpty(guid)) return string.Empty;
            if (role.Daily.FriendPointTimes >= 20)
            {
                return "Friend_Point_Limit";
            }
            var friend = FriendExtension.GetFriend(role, guid);
            if (friend == null)
            {
                return "Friend_NoBind";
            }
            if (FriendExtension.IsPointRecv(friend))
            {
                return "Friend_Point_Recv";
            }
            if (!FriendExtension.HasPoint(friend))
            {
                return "Friend_Point_None";
            }
            return null;
        }

        /// <summary>
        /// Returns null as soon as any friend still needs a point sent, or has a new point while
        /// receives remain; only when nothing is left does it return "Friend_Point_All".
        /// </summary>
        public static string CheckPointAll(this FriendComponent self, Role role)
        {
            bool limited = role.Daily.FriendPointTimes < 20;
            foreach (var item in role.Friends.Values)
            {
                if (!FriendExtension.IsPointSend(item))
                {
                    return null;
                }
                if (limited && FriendExtension.HasNewPoint(item))
                {
                    return null;
                }
            }
            return "Friend_Point_All";
        }

        /// <summary>
        /// The shared chat rate limit is checked before the target, so a throttled role gets that
        /// error even with a bad guid; only type 2 text goes through message checks.
        /// </summary>
        public static string CheckChat(this FriendComponent self, Role role, string guid, int type, string message = null)
        {
            string check = ChatComponentSystem.CheckTimeLimit(SingleComponent<ChatComponent>.Instance, role);
            if (check != null) return check;
            if (string.IsNullOrEmpty(guid)) return "Friend_NoAppoint";
            if (!FriendExtension.IsFriend(role, guid)) return "Friend_NoBind";
            if (type == 2)
            {
                return ChatComponentSystem.CheckMessage(SingleComponent<ChatComponent>.Instance, message);
            }
            return null;
        }
    }
}
