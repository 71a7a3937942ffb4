/*
 * Builds, creates, copies and imports role save data held as nested DData trees. CreateRole
 * assembles a fresh tree through GetInitRole and its Create helpers, where CreateUnits fills the
 * slot table that CreateTeams then uses, and writes it to the database. The account helpers call
 * the Account and Manager services through InnerCommand. Create and CreateAndCopy chain account
 * creation and distribution registration, then optionally a super-player boost or a copy of an
 * existing role. ImportRole and CopyRole rewrite an incoming tree's figure and distribution
 * fields, drop its leg and fri sections and store it under a target guid.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Starting resources for a new role; GetInitRole reads only Normal.
    /// </summary>
    public class RoleInitConfig
    {
        public const int TypeNormal = 1;
        public const int TypeSuper = 2;

        public int InitCoin;
        public int InitDiamond;
        public List<int> InitUnits;
        public Dictionary<int, int> InitItems;

        /// <summary>
        /// Normal and Super are shared static instances, so editing their lists or dictionaries
        /// changes every role built afterwards.
        /// </summary>
        public static RoleInitConfig Normal = new RoleInitConfig
        {
            InitCoin = 0,
            InitDiamond = 0,
            InitUnits = new List<int>
            {
                12002,
            },
            InitItems = new Dictionary<int, int>
            {
            },
        };

        public static RoleInitConfig Super = new RoleInitConfig
        {
            InitCoin = 0,
            InitDiamond = 0,
            InitUnits = new List<int>
            {
                12002,
            },
            InitItems = new Dictionary<int, int>
            {
            },
        };
    }

    public static partial class RoleSystem
    {
        public static async ETTask CreateRole(long actorId = 0, DData extra = null)
        {
            // Zero means no id was supplied, so a fresh one is generated; its RadixHelper.UID form
            // keys the stored data and forms the default name.
            if (actorId == 0)
            {
                actorId = IdGenerater.GenerateId();
            }

            var uid = RadixHelper.UID(actorId);

            // For example, a UID form of abc gives the name N_abc.
            var name = "N_" + uid;
            var initData = GetInitRole(name, extra);

            // GameWorldSystem.AddRegister runs only after the database write has completed.
            await Database.Instance.SetRoleDataAsync(uid, initData);
            GameWorldSystem.AddRegister(GameWorld.I);
        }

        public static async ETTask<int> GetRegistered()
        {
            // Sends this distribution id to the Manager service with command 4007 and returns the
            // num field of the reply.
            DData req = new DData("dist", App.DistId);
            var responseErr = await InnerCommand.Send(AppType.Manager, 4007, req);
            return responseErr.QueryInt("num");
        }

        private static DData GetInitRole(string name, DData extra=null)
        {
            var initData = new DData();

            // The Normal config is used whatever kind of role is being created.
            var initConfig = RoleInitConfig.Normal;

            initData.Set("profile", CreateProfile(initConfig));
            initData.Set("fi", CreateFigure(name, extra));
            initData.Set("sp", CreateSerProfile(extra));
            initData.Set("items", CreateItems(initConfig));
            // Units are created before teams because CreateUnits fills the slots that both teams
            // are built from.
            DData slots;
            initData.Set("units", CreateUnits(initConfig, out slots));
            initData.Set("teams", CreateTeams(slots));

            initData.Set("recordp", CreateRecords(initConfig));
            return initData;
        }

        private static DData CreateProfile(RoleInitConfig initConfig)
        {
            var dProfile = new DData(3);
            dProfile.Set("gold", initConfig.InitCoin);
            dProfile.Set("diamond", initConfig.InitDiamond);
            dProfile.Set("_pn", NameComponentSystem.PopValue(SingleComponent<NameComponent>.Instance));
            return dProfile;
        }

        private static DData CreateFigure(string name, DData extra)
        {
            var dFigure = new DData(2);
            dFigure.Set("n", name);
            dFigure.Set("ct", DateMgr.Game.Now);
            if (extra != null)
            {
                // dist is copied only when extra data was passed; otherwise the figure holds just
                // the name and creation time.
                dFigure.Set("dist", extra.Query("dist"));
            }
            return dFigure;
        }
        
        private static DData CreateSerProfile(DData args)
        {
            var profile = new DData(3);
            profile.Set("t_mf", DateMgr.Game.Now);
            // Without args only t_mf is stored; with args, account, channel, appId and dist are
            // added from whatever the queries return.
            if (args != null)
            {
                profile.Set("account", args.QueryString("account"));
                profile.Set("channel", args.QueryInt("channel"));
                profile.Set("appId", args.QueryInt("appId"));
                profile.Set("dist", args.QueryInt("dist"));
            }
            
            return profile;
        }

        private static DData CreateItems(RoleInitConfig initConfig)
        {
            var items = new DData();
            if (initConfig.InitItems != null)
            {
                // Each entry becomes one item under a newly generated id in UID string form,
                // holding its class id and count; an empty or null InitItems yields an empty items
                // node.
                foreach (var itemKv in initConfig.InitItems)
                {
                    var itemId = IdGenerater.GenerateId();
                    var classId = itemKv.Key;
                    var num = itemKv.Value;
                    var uid = RadixHelper.UID(itemId);
                    items.Add(uid, new DData("ClassId", classId, "num", num));
                }
            }

            return items;
        }

        private static DData CreateUnits(RoleInitConfig initConfig, out DData slots)
        {
            var units = new DData();
            slots = new DData();
            
            // Units are keyed by the UID string of their generated id, while slots store the raw
            // long id, so the two tables use different forms of the same id.
            var uId = IdGenerater.GenerateId();
            // Unit 90001 always goes to slot 10000, and the part resolved from 91011 to slot 301,
            // whatever the config holds.
            var dLeader = new DData("UnitId", 90001);
            units.Set(RadixHelper.UID(uId), dLeader);
            BuildTeamSlot(slots, 10000, uId);
            
            uId = IdGenerater.GenerateId();
            var channelPartId = UnitConfigCategory.GetChannelPartId(91011);
            var dPart = new DData("UnitId", channelPartId);
            units.Set(RadixHelper.UID(uId), dPart);
            BuildTeamSlot(slots, 301, uId);

            if (initConfig.InitUnits != null)
            {
                // Each initial unit is placed in slot 101; hero units also get their default
                // quality under Q.
                foreach (var unitId in initConfig.InitUnits)
                {
                    var unitConfig = UnitConfigCategory.Instance.Get(unitId);
                    
                    uId = IdGenerater.GenerateId();
                    var dUnit = new DData("UnitId", unitId);
                    if (unitConfig.IsHero)
                    {
                        var defaultQuality = UnitQualityConfigCategory.Instance.GetDefaultQuality(unitId);
                        dUnit.SetInt("Q", defaultQuality);
                    }
                    units.Set(RadixHelper.UID(uId), dUnit);
                    BuildTeamSlot(slots, 101, uId);
                }
            }

            return units;
        }

        private static DData CreateRecords(RoleInitConfig initConfig)
        {
            var record = new DData();

            // A unit missing from config is logged and skipped rather than stopping role creation.
            foreach (var unitId in initConfig.InitUnits)
            {
                var heroConfig = UnitConfigCategory.Instance.Get(unitId);
                if (heroConfig == null)
                {
                    Log.Error($"不存在单位：{unitId}");
                    continue;
                }

                if (heroConfig.IsHero)
                {
                    // For each hero, key 1507 stores its default quality and key 1509 stores 1.
                    var defaultQuality = UnitQualityConfigCategory.Instance.GetDefaultQuality(heroConfig.Id); 
                    record.Set(RecordKey.GetKey(1507, heroConfig.Id), defaultQuality);
                    record.Set(RecordKey.GetKey(1509, heroConfig.Id), 1);

                    GlobalAttrRequire globalAttr = GlobalAttrRequire.None;
                    switch (heroConfig.UnitJob)
                    {
                        case UnitJob.Summoner:
                            globalAttr = GlobalAttrRequire.GainSummoner;
                            break;
                        case UnitJob.Mage:
                            globalAttr = GlobalAttrRequire.GainMage;
                            break;
                        case UnitJob.Archer:
                            globalAttr = GlobalAttrRequire.GainArcher;
                            break;
                        case UnitJob.Guardian:
                            globalAttr = GlobalAttrRequire.GainGuardian;
                            break;
                        case UnitJob.Vanguard:
                            globalAttr = GlobalAttrRequire.GainCharge;
                            break;
                    }
                    // Jobs outside the five handled cases leave globalAttr at None, so no 1501
                    // entry is written for them.
                    if (globalAttr != GlobalAttrRequire.None) {
                        record.Set(RecordKey.GetKey(1501, (int)globalAttr), 1);
                    }
                }
            }

            return record;
        }

        #region TEAM

        public static DData GenerateTeam(DData slots)
        {
            // A team holds the slot table under l, 100 under s and an empty sa node.
            return new DData("l", slots, "s", 100, "sa", new DData());
        }

        public static void BuildTeamSlot(DData slots, int slot, long unitIID)
        {
            slots.Set(UnitSlotConfig.KEY(slot), unitIID);
        }

        private static DData CreateTeams(DData slots)
        {
            DData teams = new DData();
            // Teams 1 and 31 are built from the same slot table, so a new role starts with the
            // same line-up in both.
            AddTeam(teams, 1, slots);
            AddTeam(teams, 31, slots);
            return teams;
        }

        private static void AddTeam(DData team, int index, DData slots)
        {
            team.Add(index.ToString(), GenerateTeam(slots));
        }

        #endregion

        public static DData CreateExploreDBase()
        {
            // GenerateSuperPlayer refreshes explore state with this node, stamped with the current
            // game time.
            return new DData("bt", DateMgr.Game.Now);
        }

        public static async ETTask LoadLadder(Player player)
        {
            await LadderComponentSystem.Join(LadderComponent.Instance, player.Role);
        }

        public static async ETTask Create(string account, string password, bool super = false)
        {
            var success = await CreateAccount(account, password);
            // Nothing further runs when account creation fails; the boost happens only for super
            // and only when registration returned a role guid.
            if (!success) return;
            string guid = await RegisterDist(account);
            if (guid != null && super)
            {
                var player = await PlayerComponent.Instance.GetOrLoad(RadixHelper.UID(guid));
                await GenerateSuperPlayer(player);
                // The player is loaded just for the boost and passed to RecycleIfInactive once it
                // is done.
                player.RecycleIfInactive(false);
            }
        }

        /// <summary>
        /// Returns the role guid from distribution registration, or null when either service step
        /// fails.
        /// </summary>
        public static async ETTask<string> RegisterAccount(string account, string password)
        {
            var success = await CreateAccount(account, password);
            if (!success)
            {
                return null;
            }

            string guid = await RegisterDist(account);
            return guid;
        }

        public static async ETTask<bool> CopyRole(Player player, string target, string name)
        {
            // The export runs outside the try, so a failure there propagates instead of returning
            // false.
            var data = player.Role.ExportToDbase();
            try
            {
                // If the name cannot be set for the target, it falls back to N_ followed by the
                // target guid.
                if (!(await NameComponentSystem.TrySetName(SingleComponent<NameComponent>.Instance, target, name)))
                    name = "N_" + target;
                var dFigure = new DData();
                dFigure.Copy(data.QueryData("fi"));
                dFigure.Set("n", name);
                dFigure.Set("dist", App.DistId);
                data.Set("fi", dFigure);
                // The service profile is replaced, not merged, so the copy holds only _cp set to
                // true.
                var serData = new DData();
                serData.Set("_cp", true);
                data.Set("sp", serData);
                data.Remove("leg");
                data.Remove("fri");
                // The target's items, units and teams are removed first, then the copied tree is
                // written under the target guid.
                await Database.Instance.RemoveRoleDataAsync(target, "items", "units", "teams");
                await Database.Instance.SetRoleDataAsync(target, data);
            }
            catch (System.Exception e)
            {
                Log.Error(e);
                return false;
            }

            return true;
        }
        
        public static async ETTask<string> ImportRole(string target, DData data)
        {
            DData dFigure;
            // Returns an error message on bad input and null on success; the tree must at least
            // contain fi.
            if (data == null || !data.ContainsKey("fi"))
            {
                return "数据格式不正确，请检查!!!";
            }

            // Raw values are restored in the caller's tree before any other rewrite.
            var restoredCount = RestoreImportedPartExRawValues(data);
            if (restoredCount > 0)
            {
                Log.Info($"[ImportRole] 恢复新组件原始定点值类型：role={target}, count={restoredCount}");
            }
            
            dFigure = new DData();
            dFigure.Copy(data.QueryData("fi"));
            dFigure.Set("dist", App.DistId);
            data.Set("fi", dFigure);
            
            var dExplore = data.QueryData("explore");
            if (dExplore != null)
            {
                // Explore data is copied with bt reset to now; a tree without explore data stays
                // without it.
                var dNExplore = new DData();
                dNExplore.Copy(dExplore);
                dNExplore.Set("bt", DateMgr.Game.Now);
                data.Set("explore", dNExplore);
            }

            data.Remove("leg");
            data.Remove("fri");

            // The target's player is recycled, with true, before ImportRoleDataAsync writes the
            // tree.
            await PlayerComponent.Instance.Recycle(RadixHelper.UID(target), true);

            await Database.Instance.ImportRoleDataAsync(target, data);
            return null;
        }

        /// <summary>
        /// Walks every place partx attributes appear: each unit under units, the pr result, each
        /// entry of the pq list and the unit inside lrs. It returns how many values were changed.
        /// </summary>
        private static int RestoreImportedPartExRawValues(DData data)
        {
            var restoredCount = 0;

            var dUnits = data.QueryData("units");
            if (dUnits != null)
            {
                foreach (KeyValuePair<string, object> kv in dUnits)
                {
                    restoredCount += RestoreImportedPartExUnit(kv.Value as DData);
                }
            }

            var dPartEx = data.QueryData("partx");
            if (dPartEx == null)
            {
                return restoredCount;
            }

            restoredCount += RestoreImportedPartExResult(dPartEx.QueryData("pr"));

            var dPlayerList = dPartEx.QueryDataArray("pq", false);
            if (dPlayerList != null)
            {
                foreach (var dPlayer in dPlayerList)
                {
                    restoredCount += RestoreImportedPartExResult(dPlayer);
                }
            }

            var dLatestResult = dPartEx.QueryData("lrs");
            restoredCount += RestoreImportedPartExUnit(dLatestResult?.QueryData("unit"));

            return restoredCount;
        }

        private static int RestoreImportedPartExUnit(DData unit)
        {
            // Units are touched only when pxv is 1; results use v equal to 1 instead.
            if (unit == null || unit.QueryInt("pxv") != 1)
            {
                return 0;
            }

            return RestoreImportedPartExAttrs(unit, "pxba", "pxra");
        }

        private static int RestoreImportedPartExResult(DData result)
        {
            if (result == null || result.QueryInt("v") != 1)
            {
                return 0;
            }

            return RestoreImportedPartExAttrs(result, "ba", "ra");
        }

        /// <summary>
        /// Checks Atk, Defend and Hp of the base node plus v of each refine entry. Example: base
        /// Atk as int 50, Defend already long, Hp as uint 7, and two refines with int v, gives 2 +
        /// 2 = 4.
        /// </summary>
        private static int RestoreImportedPartExAttrs(DData data, string baseKey, string refineKey)
        {
            var restoredCount = 0;
            var dBaseAttr = data.QueryData(baseKey);
            restoredCount += RestoreImportedPartExRawValue(dBaseAttr, "Atk");
            restoredCount += RestoreImportedPartExRawValue(dBaseAttr, "Defend");
            restoredCount += RestoreImportedPartExRawValue(dBaseAttr, "Hp");

            var dRefines = data.QueryDataArray(refineKey, false);
            if (dRefines != null)
            {
                foreach (var dRefine in dRefines)
                {
                    restoredCount += RestoreImportedPartExRawValue(dRefine, "v");
                }
            }

            return restoredCount;
        }

        private static int RestoreImportedPartExRawValue(DData data, string key)
        {
            // A null node or missing key gives null, which fails both type tests and counts 0.
            var raw = data?.Query(key);
            // Only boxed int or uint values are rewritten as long; longs and other types are left
            // as they are.
            if (raw is int || raw is uint)
            {
                data.SetLong(key, Convert.ToInt64(raw));
                return 1;
            }

            return 0;
        }

        public static async ETTask CreateAndCopy(string account, string password, string name, string copyName)
        {
            // A new account and role are created first; if copyName cannot be resolved, the new
            // role keeps its default data.
            var roleGuid = await RegisterAccount(account, password);
            if (roleGuid == null)
            {
                return;
            }

            var targetGuid = await NameComponentSystem.GetGuidByName(SingleComponent<NameComponent>.Instance, copyName);
            if (targetGuid == null)
            {
                Log.Info("Can't find role with name " + copyName);
                return;
            }

            // The source role is loaded by name, copied onto the new guid under the new name, and
            // then recycled if inactive.
            var player = await PlayerComponent.Instance.GetOrLoad(RadixHelper.UID(targetGuid));

            await CopyRole(player, roleGuid, name);
            player.RecycleIfInactive(false);
        }

        private static async ETTask GenerateSuperPlayer(Player player)
        {
            // Calls SetTutorials for every tutorial type, then unlocks ids 1 through 173 in order.
            foreach (var kv in TutorialMgr.Instance.GetAllType())
            {
                player.SetTutorials(kv.Key);
            }

            for (int i = 1; i < 174; i++)
            {
                await player.DoUnlock(i, false);
            }
            
            player.AddGold(1000000000, "GM");
            player.AddDiamond(5000000, "GM");
            PlayerProfileSystem.SetBattleChapter(player.Profile, 4, 1);
            player.Role.Explore.Refresh(CreateExploreDBase());
            await LoadLadder(player);

            var collectionConfigs = CollectionConfigCategory.Instance.Values;
            // addSilver stays true only when this pass adds no collection, meaning the role
            // already owns every one not hidden in review; only then are the bonuses below
            // granted.
            var addSilver = true;
            foreach (var collectionConfig in collectionConfigs)
            {
                if (player.Role.Collections.Contains(collectionConfig.Id) == false
                    && !SingleComponent<CollageHelper>.Instance.HideInReview(player, collectionConfig.Id))
                {
                    player.AddCollection(collectionConfig.Id, "GM", 0);
                    addSilver = false;
                }
            }
            
            if (addSilver)
            {
                // Each owned collection gets bonus 5, then ids 1406 to 1410 get 200 each.
                foreach (var collectionConfig in collectionConfigs) {
                    if (player.Role.Collections.Contains(collectionConfig.Id))
                        player.GiveBonus(collectionConfig.Id, 5,"GM");
                }
                player.GiveBonus(1406, 200,"GM");
                player.GiveBonus(1407, 200,"GM");
                player.GiveBonus(1408, 200,"GM");
                player.GiveBonus(1409, 200,"GM");
                player.GiveBonus(1410, 200,"GM");
            }

            // A pooled list of every unit config id minus those the role already owns; it goes
            // back to the pool after use.
            var allIds = Pools.GetList<int>();
            allIds.AddRange(UnitConfigCategory.Instance.Keys);
            foreach (UnitEns unit in player.Role.UnitContainer.Values)
            {
                allIds.Remove(unit.UnitId);
            }

            foreach (var unitId in allIds)
            {
                var cfg = UnitConfigCategory.Instance.Get(unitId);
                // Disabled configs and unit types outside the five listed are skipped.
                if (!cfg.Disable)
                {
                    switch (cfg.UnitType)
                    {
                        case UnitType.Hero:
                        case UnitType.Leader:
                        case UnitType.ChannelPart:
                        case UnitType.PassivePart:
                        case UnitType.ActivePart:
                            player.AddUnit(unitId, "创角");
                            break;
                    }
                }
            }
            
            Pools.Release(allIds);

            // Every unit, including those just added, is set to level 160 and regrown, then the
            // role is flushed once.
            foreach (var unit in player.Role.UnitContainer.Values)
            {
                var u = unit as UnitEns;
                u.Level = 160;
                u.RefreshGrow();
            }
            await player.Role.FlushAsync();
        }

        #region ACCOUNT

        /// <summary>
        /// Returns null on success, otherwise an error message: a fixed one when account creation
        /// fails, or the Manager's description.
        /// </summary>
        public static async ETTask<string> RegisterAccount(string account, string password, int distId, string guid)
        {
            var success = await CreateAccount(account, password);
            if (!success)
            {
                return "账号注册失败";
            }

            var dData = new DData(3);
            // The account is formatted for the Ios channel and sent to the Manager with command
            // 4002, here with an explicit distribution and guid.
            dData.Set("account", ChannelHelper.FormatAccount(account, GameChannel.Ios));
            dData.Set("dist", distId);
            dData.Set("guid", guid);
            var registerAccountErr = await InnerCommand.Send(AppType.Manager, 4002, dData);
            if (!ErrType.IsSuccess(registerAccountErr))
            {
                Log.Warning("创建账号(" + account + ")失败，原因：" + ErrType.GetErrorDesc(registerAccountErr));
                return ErrType.GetErrorDesc(registerAccountErr);
            }

            return null;
        }

        private static async ETTask<bool> CreateAccount(string account, string password)
        {
            var data = new DData(4);
            data.Set("account", account);
            data.Set("password", password);
            // Each account gets App.TestIDCard and a robot name derived from a freshly generated
            // id, sent to the Account service with command 2005.
            data.Set("idCard", App.TestIDCard);
            data.Set("name", BattleHelper.GetRobotName(IdGenerater.GenerateId()));
            var accountCreateErr = await InnerCommand.Send(AppType.Account, 2005, data);

            if (!ErrType.IsSuccess(accountCreateErr))
            {
                Log.Warning("创建账号(" + account + ")失败，原因：" + ErrType.GetErrorDesc(accountCreateErr));
                return false;
            }

            return true;
        }

        private static async ETTask<string> RegisterDist(string account)
        {
            var data = new DData(2);
            data.Set("account", ChannelHelper.FormatAccount(account, GameChannel.Ios));
            data.Set("dist", App.DistId);
            var registerAccountErr = await InnerCommand.Send(AppType.Manager, 4002, data);
            if (!ErrType.IsSuccess(registerAccountErr))
            {
                Log.Warning("创建账号(" + account + ")失败，原因：" + ErrType.GetErrorDesc(registerAccountErr));
                return null;
            }

            // On success the role guid comes from the role field of the Manager's reply.
            return registerAccountErr.QueryString("role");
        }
        #endregion
    }
}
