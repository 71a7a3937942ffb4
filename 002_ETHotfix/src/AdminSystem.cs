/*
 * Admin operations on roles, accounts and legions, each answering with a DData built through
 * AdminResult or passed back from another call. Both the awake and load events end in Load, which
 * puts a new AdminApi in Proxy, and Handle forwards an "oper" code and its "args" payload to that
 * proxy. Role actions load the Player by UID and change its Role inside PlayerSystem.Run. Account
 * actions read an account string from a Redis record and send an add or delete command to the
 * cluster through Request. Legion actions edit the Legion held by the LegionComponent.
 */
using System;
using ETModel;
using Code = ETHotfix.AdminResult.Code;

namespace ETHotfix
{
    [ObjectSystem]
    public class AdminAwakeSystem : AwakeSystem<AdminComponent>
    {
        /// <summary>
        /// Awake only calls Load, so first creation and a later load event reach the same state.
        /// </summary>
        public override void Awake(AdminComponent self)
        {
            AdminSystem.Awake(self);
        }
    }

    [ObjectSystem]
    public class AdminLoadSystem : LoadSystem<AdminComponent>
    {
        public override void Load(AdminComponent self)
        {
            AdminSystem.Load(self);
        }
    }

    public static class AdminSystem
    {
        public static void Awake(this AdminComponent self)
        {
            self.Load();
        }

        public static void Load(this AdminComponent self)
        {
            // Each call replaces the earlier AdminApi instance, so anything that instance held is
            // dropped.
            self.Proxy = new AdminApi();
        }

        /// <summary>
        /// Per-type version gate: a version of zero or less always passes and is not recorded,
        /// while a positive one passes only if it is newer than the stored one, and is then stored.
        /// For example, with History[3] = 5, version 5 returns false and version 6 stores 6 and
        /// returns true.
        /// </summary>
        static bool Check(this AdminComponent self, int type, long version)
        {
            if (version <= 0)
            {
                return true;
            }
            if (!self.History.TryGetValue(type, out long old) || old < version)
            {
                self.History[type] = version;
                return true;
            }
            return false;
        }

        public static ETTask<DData> Handle(this AdminComponent self, DData args)
        {
            // A request without "oper" is forwarded with code 0.
            int oper = args.QueryInt("oper", 0);
            DData reqargs = args.QueryData("args");
            return self.Proxy.Execute(oper, reqargs);
        }

        public static async ETTask<DData> Request(this AdminComponent self, string cmd, DData args)
        {
            // The command name and its arguments are wrapped under "cmd" and "args" and sent to
            // the Cluster app.
            DData ret = await InnerCommand.Send(AppType.Cluster, 1006, new DData("cmd", cmd, "args", args));
            // A failed reply becomes a ServerError carrying the reply's error text, and a
            // successful reply is returned unchanged.
            if (!ErrType.IsSuccess(ret))
            {
                return AdminResult.Error(Code.ServerError, ErrType.GetErrorDesc(ret));
            }
            return ret;
        }

        public static async ETTask<DData> BlockRole(this AdminComponent self, string guid, int time, string reason = null)
        {
            // The string guid is turned into a numeric UID, and a null from GetOrLoad is reported
            // as RoleNotExist.
            Player player = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(RadixHelper.UID(guid));
            if (player == null)
            {
                return AdminResult.Error(Code.RoleNotExist);
            }
            await PlayerSystem.Run(player, async (Role r) =>
            {
                // The block is stored first and IsBlockLogin is read after it, so a kick happens
                // only when the role is still blocked after this update.
                r.SerProfile.SetBlockLogin(time, reason);
                if (r.SerProfile.IsBlockLogin)
                {
                    // Reassigning reason here changes only the kick message, because SetBlockLogin
                    // has already stored the caller's raw reason.
                    if (string.IsNullOrEmpty(reason))
                    {
                        reason = "User_Role_Blocked";
                    }
                    else
                    {
                        reason = App.ToLocalize("User_Role_Blocked_Detail", reason);
                    }
                    // An offline player has no session, so only the stored block applies to them.
                    var session = r.Player?.Session;
                    if (session != null)
                    {
                        await PlayerSessionSystem.Kickout(session, reason, false);
                    }
                }
            }, "BlockRole");
            return AdminResult.Success();
        }

        public static async ETTask<DData> BanRoleChat(this AdminComponent self, string guid, int time, string reason = null)
        {
            Player player = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(RadixHelper.UID(guid));
            if (player == null)
            {
                return AdminResult.Error(Code.RoleNotExist);
            }
            // Unlike BlockRole, a chat ban stores the state and never kicks the session.
            await PlayerSystem.Run(player, (Role r) =>
            {
                r.SerProfile.SetBanChat(time, reason);
            }, "BanRoleChat");
            return AdminResult.Success();
        }
        public static async ETTask<DData> BlockUserByRole(this AdminComponent self, string guid, int time, string reason = null)
        {
            // The account record is found from the role guid, not from a loaded Player.
            string key = RedisConst.GenerateKey(guid, "sp");
            DData result = await Redis.USER.LoadDDataAsync(key);
            // Only null counts as missing here, while BanChatByRole also treats an empty record as
            // missing.
            if (result == null)
            {
                return AdminResult.Error(Code.RoleNotExist);
            }
            string account = result.QueryString("account");
            // A time of 0 removes the blacklist entry, and any other value, negative included,
            // adds one. In both cases the stored account string is split into account and channel.
            if (time == 0)
            {
                return await self.Request("DelBlackUser", new DData("account", ChannelHelper.GetAccount(account), "channel", ChannelHelper.GetChannel(account)));
            }
            else
            {
                return await self.Request("AddBlackUser", new DData("account", ChannelHelper.GetAccount(account), "channel", ChannelHelper.GetChannel(account), "time", time, "reason", reason));
            }
        }

        public static async ETTask<DData> BanChatByRole(this AdminComponent self, string guid, int time, string reason = null)
        {
            string key = RedisConst.GenerateKey(guid, "sp");
            DData result = await Redis.USER.LoadDDataAsync(key);
            if (result == null || result.Count == 0)
            {
                return AdminResult.Error(Code.RoleNotExist);
            }
            string account = result.QueryString("account");
            if (time == 0)
            {
                return await self.Request("DelBlackChat", new DData("account", ChannelHelper.GetAccount(account), "channel", ChannelHelper.GetChannel(account)));
            }
            else
            {
                return await self.Request("AddBlackChat", new DData("account", ChannelHelper.GetAccount(account), "channel", ChannelHelper.GetChannel(account), "time", time, "reason", reason));
            }
        }

        public static async ETTask<DData> SetRoleName(this AdminComponent self, string guid, string name)
        {
            // VerifyName returns null for an acceptable name. Any other text is dropped and
            // reported as BadNameVerify before the player is loaded.
            string vname = SingleComponent<PlayerHelper>.Instance.VerifyName(name, true, false);
            if (vname != null)
            {
                return AdminResult.Error(Code.BadNameVerify);
            }
            Player player = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(RadixHelper.UID(guid));
            if (player == null)
            {
                return AdminResult.Error(Code.RoleNotExist);
            }
            // The Run overload hands the callback a result DData, and whatever the callback writes
            // into it is returned.
            DData data = await PlayerSystem.Run(player, async (Role role, DData result) =>
            {
                // A false from TrySetName means the name could not be taken for this role guid,
                // and Figure.Name is then left unchanged.
                bool ret = await NameComponentSystem.TrySetName(SingleComponent<NameComponent>.Instance, role.Guid, name, false);
                if (!ret)
                {
                    AdminResult.SetError(result, Code.BadNameRepeat);
                }
                else
                {
                    role.Figure.Name = name;
                    AdminResult.SetSuccess(result);
                }
            }, "SetRoleName");
            return data;
        }

        public static async ETTask<DData> SetPartyProfile(this AdminComponent self, string guid, int time, string name, string notice, string slogan)
        {
            Legion legion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, guid);
            if (legion == null)
            {
                return AdminResult.Error(Code.PartyNoExist);
            }
            // A positive time is a duration made absolute by adding the game clock. With time 3600
            // and Now 1000000, BanTime becomes 1003600. Zero or negative values are stored as
            // given.
            if (time > 0)
            {
                time += DateMgr.Game.Now;
            }
            // BanTime is written before the text checks, so a later validation error returns
            // without undoing it, or any field already changed.
            legion.Profile.BanTime = time;
            // Empty name, notice or slogan arguments leave that field as it was.
            if (!string.IsNullOrEmpty(name))
            {
                string verr = SingleComponent<PlayerHelper>.Instance.VerifyLegionName(name, false, true);
                if (verr != null)
                {
                    return AdminResult.Error(Code.BadNameVerify);
                }
                // The name is reserved through NameComponent before the legion takes it, so a
                // repeated name leaves the legion name unchanged.
                bool ret = await NameComponentSystem.TrySetLegion(SingleComponent<NameComponent>.Instance, legion.Guid, name, false);
                if (!ret)
                {
                    return AdminResult.Error(Code.BadNameRepeat);
                }
                legion.SetName(name, true);
            }
            if (!string.IsNullOrEmpty(notice))
            {
                string verr = SingleComponent<PlayerHelper>.Instance.VerifyLegionNotice(notice, true);
                if (verr != null)
                {
                    return AdminResult.Error(Code.BadNoticeVerify);
                }
                legion.Profile.Notice = notice;
            }
            if (!string.IsNullOrEmpty(slogan))
            {
                string verr = SingleComponent<PlayerHelper>.Instance.VerifyLegionSlogan(slogan, true);
                if (verr != null)
                {
                    return AdminResult.Error(Code.BadSloganVerify);
                }
                legion.Profile.Slogan = slogan;
            }
            return AdminResult.Success();
        }

        public static async ETTask<DData> PartyQuit(this AdminComponent self, string guid, string target)
        {
            // The legion is found through the async zone lookup, not the GetLegion lookup used by
            // the other legion actions.
            Legion legion = await LegionSystem.GetZoneLegionAsync(SingleComponent<LegionComponent>.Instance, guid);
            if (legion == null)
            {
                return AdminResult.Error(Code.PartyNoExist);
            }
            LegionMember member = legion.GetMember(target);
            if (member == null)
            {
                return AdminResult.Error(Code.PartyMemberNoExist);
            }
            Player player = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(RadixHelper.UID(target));
            if (player == null)
            {
                return AdminResult.Error(Code.RoleNotExist);
            }
            // CheckQuit returns null when the quit is allowed. Otherwise its reason is passed back
            // through ResponseUtil.CommonError.
            string reason = LegionSystem.CheckQuit(SingleComponent<LegionComponent>.Instance, legion, target);
            if (reason != null)
            {
                return ResponseUtil.CommonError(reason);
            }
            // The quit runs as the target player's own role with empty arguments, so it follows
            // the normal player quit path.
            DData ret = await LegionSystem.CMD_LEGION_QUIT(SingleComponent<LegionComponent>.Instance, player.Role, new DData());
            // An empty reply from the quit command is returned as it is, and any non-empty reply
            // is replaced with AdminResult.Success.
            if (ret.Count == 0)
            {
                return ret;
            }
            return AdminResult.Success();
        }

        public static async ETTask<DData> PartySetPost(this AdminComponent self, string legionGuid, string target, int post)
        {
            Legion legion = LegionSystem.GetLegion(SingleComponent<LegionComponent>.Instance, legionGuid);
            if (legion == null)
            {
                return AdminResult.Error(Code.PartyNoExist);
            }
            LegionMember member = legion.GetMember(target);
            if (member == null)
            {
                return AdminResult.Error(Code.PartyMemberNoExist);
            }
            // The current leader is set to Normal before the target is promoted, which leaves one
            // master. If the target already leads, they are demoted and then promoted back.
            if (post == Post.Master)
            {
                LegionMember leader = legion.GetLeader();
                legion.SetMemberPost(leader, Post.Normal);
                legion.SetMemberPost(member, post);
            }
            else if (post == Post.ViceMaster)
            {
                if (member.Post == Post.Master)
                {
                    return AdminResult.Error(Code.PartyPostLeader);
                }
                // The vice-master cap comes from the level config of the legion's current level.
                // With ViceLeader 2 and two vice masters already, the request fails with
                // PartyPostUpper.
                LegionLevelConfig oldLevelCfg = LegionLevelConfigCategory.Instance.Get(legion.Level);
                if (legion.GetMemberCount(post) >= oldLevelCfg.ViceLeader)
                {
                    return AdminResult.Error(Code.PartyPostUpper);
                }
                legion.SetMemberPost(member, post);
            }
            else
            {
                // Every post value other than Master and ViceMaster sets the member to Normal, so
                // the exact value passed has no further effect.
                if (member.Post == Post.Master)
                {
                    return AdminResult.Error(Code.PartyPostLeader);
                }
                legion.SetMemberPost(member, Post.Normal);
            }
            return AdminResult.Success();
        }
    }
}
