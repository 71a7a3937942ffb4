/*
 * Extension methods on Player that broadcast achievement horns, send prompt messages to the
 * client, unlock systems, repair stored records, reset or roll back units, open special boxes,
 * level zodiac stars and track newly gained units. Each horn method first checks with a HornHelper
 * gate, then picks a channel: SendDist, SendZone, or ServerHorn through the PlayerComponent
 * singleton with an optional per-player match filter. When the sender fails that filter, the horn
 * is also sent to the sender directly. Quality rollback is split into CheckRollbackUnitQuality,
 * which builds a grant plan without changing state, and RollbackUnitQuality, which pays the cost,
 * removes the unit and hands out that plan. Box opening charges every box up front, lets
 * first-open and guarantee helpers take boxes out of the amount, and then opens the rest with
 * UseBox.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ETModel;
using Newtonsoft.Json;

namespace ETHotfix
{
    public static partial class PlayerExtension
    {
        #region Horn

        /// <summary>
        /// Nothing is sent unless CheckHeroGrowHorn accepts the quality. The server-wide horn goes
        /// only to players for whom MatchHeroGrowHorn holds for this quality.
        /// </summary>
        public static void HornHeroGrow(this Player self, UnitEns unit, int quality)
        {
            if (HornHelper.CheckHeroGrowHorn(quality))
            {
                self.ServerHorn(HornType.HeroGrow, player => HornHelper.MatchHeroGrowHorn(player, quality), self.Name, unit.UnitId, quality);

                // The sender is tested against the same filter, so the direct Horn below is sent
                // only when that filter rejects them.
                if (!HornHelper.MatchHeroGrowHorn(self, quality))
                {
                    self.Horn(HornType.HeroGrow, self.Name, unit.UnitId, quality);
                }
            }
        }

        /// <summary>
        /// The awaken level is read from the unit at call time, so the announced value is whatever
        /// Awaken holds when this runs. The arguments are name, unit id, quality and awaken, in
        /// that order.
        /// </summary>
        public static void HornHeroAwaken(this Player self, UnitEns unit)
        {
            int awaken = unit.Awaken;
            if (HornHelper.CheckHeroAwakenHorn(awaken))
            {
                Api.Horn.SendDist(HornType.HeroAwaken, self.Name, unit.UnitId, unit.Quality, awaken);
            }
        }

        /// <summary>
        /// The quality argument only gates the horn. The message carries the shape item resolved
        /// from the shape's ClassId and its current Star.
        /// </summary>
        public static void HornShapeStar(this Player self, ShapeEns shape, int quality)
        {
            if (HornHelper.CheckShapeStarHorn(quality))
            {
                Api.Horn.SendDist(HornType.ShapeStar, self.Name, ShapesConfigCategory.Instance.GetShapeItem(shape.ClassId), shape.Star);
            }
        }

        /// <summary>
        /// The quality argument only gates the horn. The throne's ClassId and Star are sent as they
        /// are.
        /// </summary>
        public static void HornThroneStar(this Player self, ThroneEns throne, int quality)
        {
            if (HornHelper.CheckThroneStarHorn(quality))
            {
                Api.Horn.SendDist(HornType.ThroneStar, self.Name, throne.ClassId, throne.Star);
            }
        }

        public static void HornTowerLevel(this Player self, int level)
        {
            if (HornHelper.CheckTowerLevelHorn(level))
            {
                Api.Horn.SendDist(HornType.TowerLevel, self.Name, level);
            }
        }

        /// <summary>
        /// This horn has no gate, so every call is broadcast.
        /// </summary>
        public static void HornCastlePeak(this Player self, int region)
        {
            Api.Horn.SendDist(HornType.CastlePeak, self.Name, region);
        }

        /// <summary>
        /// Only the exact counts 5, 10, 15 and 20 map to a zone horn. Any other count, such as 7,
        /// leaves type at None and nothing is sent.
        /// </summary>
        public static void HornZoneDan(this Player self, int times)
        {
            HornType type = HornType.None;
            switch (times)
            {
                case 5: type = HornType.ZoneDan5; break;
                case 10: type = HornType.ZoneDan10; break;
                case 15: type = HornType.ZoneDan15; break;
                case 20: type = HornType.ZoneDan20; break;
            }
            if (type != HornType.None)
            {
                Api.Horn.SendZone(type, self.Name, times);
            }
        }

        /// <summary>
        /// Announces only when the drawn amount completes a full shape for the chip's item quality.
        /// It then converts the chip id with GetPieceItemId and forwards it to the single-id
        /// overload.
        /// </summary>
        public static void HornShapeDraw(this Player self, int item, int amount)
        {
            Quality quality = ItemConfigCategory.Instance.GetItemQuality(item);
            if (ShapeChipConfigCategory.CheckFullShape(amount, quality))
            {
                HornShapeDraw(self, ItemHelper.GetPieceItemId(item));
            }
        }

        /// <summary>
        /// Follows the same pattern as HornHeroGrow: a filtered server horn, plus a direct horn to
        /// the sender when the sender does not match. The quality comes from the item config of the
        /// given id.
        /// </summary>
        public static void HornShapeDraw(this Player self, int shape)
        {
            // The enum is cast to int once, so the gate, the lambda and the sender check all
            // compare the same numeric quality.
            int quality = (int)ItemConfigCategory.Instance.GetItemQuality(shape);
            if (HornHelper.CheckShapeDrawHorn(quality))
            {
                self.ServerHorn(HornType.ShapeDraw, player => HornHelper.MatchShapeDrawHorn(player, quality), self.Name, shape);

                if (!HornHelper.MatchShapeDrawHorn(self, quality))
                {
                    self.Horn(HornType.ShapeDraw, self.Name, shape);
                }
            }
        }

        /// <summary>
        /// Follows the same filtered-horn-plus-sender-fallback pattern, with the quality taken from
        /// the artifact's item config.
        /// </summary>
        public static void HornRemnantDraw(this Player self, int artifact)
        {
            int quality = (int)ItemConfigCategory.Instance.GetItemQuality(artifact);
            if (HornHelper.CheckRemnantDrawHorn(quality))
            {
                self.ServerHorn(HornType.RemnantDraw, player => HornHelper.MatchRemnantDrawHorn(player, quality), self.Name, artifact);

                if (!HornHelper.MatchRemnantDrawHorn(self, quality))
                {
                    self.Horn(HornType.RemnantDraw, self.Name, artifact);
                }
            }
        }

        public static void HornPassTohno(this Player self, int chapter)
        {
            // Requires max stars on the chapter for this player and no world-level pass mark yet.
            if (self.TohnoInfo.ChecktMaxStar(chapter) && !GameWorldSystem.CheckPassTohne(GameWorld.I, chapter))
            {
                // The world flag is set before the horn goes out. A second player meeting the star
                // condition later finds CheckPassTohne true, so each chapter is announced once per
                // world.
                GameWorldSystem.SetPassTohne(GameWorld.I, chapter);
                self.ServerHorn(HornType.TohnePass, self.Name, chapter);
            }
        }

        public static void HornPassRaceTower(this Player self, int race, int level)
        {
            int floor = level % 10;
        }

        public static void HornSoulStone(this Player self, int id)
        {
            // Only Darkin and Demigod soul stones are announced.
            UnitRace race = UnitConfigCategory.Instance.GetUnitRace(id);
            if (race == UnitRace.Darkin || race == UnitRace.Demigod)
            {
                // The zone horn needs at least 7 open days and unlock 12. Otherwise, including
                // every case in the first 7 days, the horn goes through SendDist.
                int openDay = App.GetOpenDays();
                //开服 7天内 不能发区服抽卡喇叭
                if (openDay >= 7 && self.IsUnlock(12))
                {
                    Api.Horn.SendZone(HornType.SoulStone, self.Name, id);
                }
                else
                {
                    Api.Horn.SendDist(HornType.SoulStone, self.Name, id);
                }
            }
        }
        #endregion

        #region Message

        public static void ServerHorn(this Player self, HornType type, params object[] args)
        {
            // The sender instance is not passed on; only the type and args reach the component,
            // with a null filter.
            PlayerComponentSystem.ServerHorn(SingleComponent<PlayerComponent>.Instance, type, null, args);
        }

        public static void ServerHorn(this Player self, HornType type, Func<Player, bool> matchFunc, params object[] args)
        {
            // The filter is handed to the component unchanged, together with the args.
            PlayerComponentSystem.ServerHorn(SingleComponent<PlayerComponent>.Instance, type, matchFunc, args);
        }

        public static void Horn(this Player self, HornType type, params object[] args)
        {
            // This is the personal horn: the enum is converted to its int value and passed to the
            // int overload of Horn.
            self.Horn((int)type, args);
        }

        public static void Confirm(this Player self, string content, params object[] msgArgs)
        {
            // The two-field payload holds the text and its format arguments and is sent as
            // PromptConfirm.
            DData arg = new DData(2);
            arg.Set("content", content);
            arg.Set("args", msgArgs);
            self.SendMessage((ushort)MessageCode.PromptConfirm, arg);
        }

        public static void Confirm(this Player self, int id, DData args, string content, params object[] msgArgs)
        {
            // This overload adds an id and caller-supplied DData next to the text, so the payload
            // is sized for four fields.
            DData arg = new DData(4);

            arg.Set("id", id);
            arg.Set("data", args);
            arg.Set("content", content);
            arg.Set("args", msgArgs);

            self.SendMessage((ushort)MessageCode.PromptConfirm, arg);
        }

        public static void Option(this Player self, int id, DData args, string content, params object[] msgArgs)
        {
            // Uses the same four-field layout as the id form of Confirm, but is sent under
            // PromptOption.
            DData arg = new DData(4);

            arg.Set("id", id);
            arg.Set("data", args);
            arg.Set("content", content);
            arg.Set("args", msgArgs);

            self.SendMessage((ushort)MessageCode.PromptOption, arg);
        }

        public static void Notice(this Player self, string content, params object[] msgArgs)
        {
            // Uses the same two-field layout as the plain Confirm, but is sent under
            // PromptMessage.
            DData arg = new DData(2);
            arg.Set("content", content);
            arg.Set("args", msgArgs);
            self.SendMessage((ushort)MessageCode.PromptMessage, arg);
        }

        public static void SendAction(this Player self, Action<Role> action, string actionName)
        {
            // When the player has no RoleActionComponent, the null-conditional call drops the
            // action without error.
            self.GetComponent<RoleActionComponent>()?.Add(action, actionName);
        }

        public static void SendAction(this Player self, Func<Role, ETTask> action, string actionName)
        {
            // This is the asynchronous form; it is queued the same way under actionName.
            self.GetComponent<RoleActionComponent>()?.Add(action, actionName);
        }

        #endregion

        #region Unlock

        /// <summary>
        /// Returns an error message string, or null after DoUnlock has run. With isDebug set, or
        /// when no config is found, the requirement check and payment are skipped entirely.
        /// </summary>
        public static async ETTask<string> UnlockSystem(this Player self, int unlockKind, bool isDebug = false)
        {
            // The kind is reassigned before the config lookup, so the lookup and DoUnlock both use
            // the channel-specific kind.
            unlockKind = UnlockKind.GetChannelUnlockKind(unlockKind);
            //检查配置
            UnlockConfig config = SingleComponent<UnlockHelper>.Instance.GetConfig(unlockKind, true);
            // The check's boolean result only decides whether the cost is paid. Whether the unlock
            // goes ahead depends only on message staying null.
            if (config != null && !isDebug)
            {
                string message = null;
                //是否满足需求
                if (SingleComponent<UnlockHelper>.Instance.CheckUnlockConfig(self, config, ref message))
                {
                    //支付消耗
                    switch ((UnlockType)config.UnlockType)
                    {
                        // Only the Gold and Diamond unlock types are charged here; other types pay
                        // nothing in this method.
                        case UnlockType.Gold:
                            self.UseGold(config.UnlockValue, "解锁");
                            break;
                        case UnlockType.Diamond:
                            self.UseDiamond(config.UnlockValue, "解锁");
                            break;
                    }
                }

                if (message != null)
                {
                    return message;
                }
            }

            // 执行解锁
            await self.DoUnlock(unlockKind, isDebug);
            return null;
        }

        #endregion

        /// <summary>
        /// The Conditional attribute makes the compiler drop every call to the method that follows
        /// in builds without the DEBUG symbol. The region directive between the attribute and the
        /// method does not change what the attribute applies to.
        /// </summary>
        [Conditional("DEBUG")]
        #region Item

        public static void OrganizeItem(this Player self)
        {
            // Removes items whose ClassId has no item config. The keys are copied into a list
            // first, so removals do not happen while the container's own keys are being
            // enumerated.
            if (self.Role.Items.Count > 0)
            {
                List<string> items = new List<string>(self.Role.Items.Keys);
                foreach (var index in items)
                {
                    ItemEns item = self.Role.Items.GetItem(index);
                    if (ItemConfigCategory.Instance.Get(item.ClassId) == null)
                    {
                        self.Role.Items.Remove(index);
                    }
                }
            }

            if (self.Role.Equips.Count > 0)
            {
                // Equips get the same key snapshot. Removal uses the equip's own Index, as
                // returned by Query.
                List<string> indexes = new List<string>(self.Role.Equips.Keys);
                foreach (var index in indexes)
                {
                    EquipEns equip = self.Role.Equips.Query<EquipEns>(index);
                    if (ItemConfigCategory.Instance.Get(equip.ClassId) == null)
                    {
                        self.Role.Equips.Remove(equip.Index);
                    }
                }
            }
        }

        #endregion

        [Conditional("DEBUG")]
        #region Artifact

        public static void OrganizeArtifact(this Player self)
        {
            // A collection Index that does not parse leaves uid at 0 through TryParse. That puts
            // non-numeric indexes in the repair branch together with zero and negative ones.
            bool isFix = false;
            Dictionary<int, DData> infos = new Dictionary<int, DData>();
            foreach (CollectionEns collection in self.Collections.Values)
            {
                int.TryParse(collection.Index, out int uid);
                if (uid <= 0)
                {
                    // The broken index is converted with RadixHelper.UID and truncated to int.
                    // Dictionary.Add throws if two indexes produce the same key.
                    infos.Add((int)RadixHelper.UID(collection.Index), collection.GetReadOnlyData());
                    isFix = true;
                }
            }

            if (isFix)
            {
                // The container is cleared and the repaired entries are re-created under the
                // decimal string of their new key, with the saved read-only data.
                self.Collections.Clear();

                foreach (KeyValuePair<int, DData> pair in infos)
                {
                    self.Collections.New(pair.Key.ToString(), pair.Value);
                }
            }
        }

        #endregion

        [Conditional("DEBUG")]
        #region SecretMap

        public static void OrganizeSecretMap(this Player self)
        {
            // The loop stops at the first assignment with IID 0.
            bool isFix = false;
            foreach (SecretMapAssignEns ens in self.SecretMapAssignContainer.Values)
            {
                if (ens.IID == 0)
                {
                    isFix = true;
                    break;
                }
            }

            if (isFix)
            {
                // Info, nodes and assignments are cleared together, so all three secret map stores
                // reset as one unit.
                self.SecretMapInfo.Clear();
                self.SecretMapNodeContainer.Clear();
                self.SecretMapAssignContainer.Clear();
            }
        }

        #endregion

        [Conditional("DEBUG")]
        #region GlolaRecord

        public static void OrganizeRecord(this Player self)
        {
            // For each kind in AttrRequires whose record under 1501 is not yet positive, a value
            // is derived from existing role state. Kinds that already have a record are left
            // untouched.
            foreach (GlobalAttrRequire kind in GlobalConstant.AttrRequires)
            {
                // 同步已有数据
                if (self.GetRecord(1501, (int)kind) <= 0)
                {
                    int value = 0;
                    switch (kind)
                    {
                        case GlobalAttrRequire.PassSecretMap:
                            {
                                // Counts secret maps whose FinishValue is at least 100. Null or
                                // empty Datas leaves the value at 0.
                                DData datas = self.Role.SecretMapInfo.Datas;
                                if (datas != null && datas.Count > 0)
                                {
                                    foreach (KeyValuePair<string, object> pair in datas)
                                    {
                                        DData data = pair.Value as DData;
                                        if (data.QueryInt("FinishValue", 0) >= 100)
                                        {
                                            value++;
                                        }
                                    }
                                }
                                break;
                            }
                        case GlobalAttrRequire.PassChapter:
                            // Stored as one less than the current chapter; for example,
                            // BattleChapter 5 records 4.
                            value = self.Role.Profile.BattleChapter - 1;
                            break;
                        case GlobalAttrRequire.MaxPower:
                            // MaxPower is clamped to int.MaxValue before the cast so a large value
                            // does not wrap to a negative number.
                            value = self.Role.MaxPower > int.MaxValue ? int.MaxValue : (int)self.Role.MaxPower;
                            break;
                        case GlobalAttrRequire.PurpleCollect:
                            value = self.Role.Collections.GetQualityCount((int)Quality.Purple);
                            break;
                        case GlobalAttrRequire.OrangeCollect:
                            value = self.Role.Collections.GetQualityCount((int)Quality.Gold);
                            break;
                        case GlobalAttrRequire.RedCollect:
                            value = self.Role.Collections.GetQualityCount((int)Quality.Red);
                            break;
                        case GlobalAttrRequire.CollectDegree:
                            value = self.Role.Profile.CollectValue;
                            break;
                        case GlobalAttrRequire.GetShape:
                            // One less than the container count, floored at zero, so a single
                            // shape records 0.
                            value = Math.Max(0, self.Role.ShapeContainer.Count - 1);
                            break;
                        case GlobalAttrRequire.PassTowerLevel:
                            value = self.Role.Profile.TowerLevel - 1;
                            break;
                        case GlobalAttrRequire.LadderBattle:
                            value = self.Role.LadderInfo.BattleCount;
                            break;
                        case GlobalAttrRequire.GainMiner:
                            // This kind always stays 0 and so is never written by this method.
                            value = 0;
                            break;
                        case GlobalAttrRequire.UnclokSite:
                            value = UnitSlotConfigCategory.Instance.GetUnlockCount(self.Role.Castle.Level, self);
                            break;
                        case GlobalAttrRequire.PassLevel:
                            value = self.Role.TotalPassLevel;
                            break;
                        case GlobalAttrRequire.ReinforcementsSite:
                            {
                                // Counts how many thresholds in ReinforementLevel the total pass
                                // level reaches. For example, thresholds {10, 20, 30} with a pass
                                // level of 25 give 2.
                                int day = self.Role.TotalPassLevel;
                                int[] array = CommonConfig.ReinforementLevel;
                                for (int i = 0, length = array.Length; i < length; i++)
                                {
                                    if (day >= array[i])
                                    { ++value; }
                                }
                                break;
                            }
                        case GlobalAttrRequire.LoginDay:
                            value = self.Role.Profile.LoginDays;
                            break;
                    }
                    // Zero results are not written, so the record stays unset and the kind is
                    // derived again on the next call.
                    if (value > 0) { self.SetGlobalAttrRecord(kind, value); }
                }
            }
        }

        #endregion

        #region Unit

        public static string RebirthUnit(this Player self, long unitIID, bool isRebirth = false, bool takeOffEquip = false, bool giveBonus = true)
        {
            // Returns an error key or null. The unit is reset to level 1, and depending on the
            // flags it may charge for rebirth, strip gear and refund upgrade costs.
            UnitEns unit = self.GetUnit(unitIID);
            bool isDevelop = unit.CanDevelop();

            // A rebirth request on a unit that cannot develop fails before any cost is taken.
            // Without isRebirth, such a unit only has its equipment removed further down.
            if (isRebirth && !isDevelop)
            {
                return "Data_Error";
            }

            //重生
            if (isRebirth && unit.Level > 100)
            {
                // Only rebirths of units above level 100 cost 50 diamonds; up to level 100 the
                // reset is free. The diamond check comes before any other change, so a shortfall
                // leaves the unit untouched.
                if (!self.CheckDiamond(50))
                {
                    return "NotEnough_Diamond";
                }
                else
                {
                    self.UseDiamond(50, "单位重生");
                }
            }

            // 卸下装备
            if (takeOffEquip)
            {
                //英雄装备
                List<long> equipIIDs = unit.GetEquipIIDs();
                // Only equip IIDs that still resolve to a hero equip are taken off.
                foreach (long equipIID in equipIIDs)
                {
                    HeroEquipEns ens = self.GetHeroEquip(equipIID);
                    if (ens != null)
                    {
                        self.TakeOffEquip(equipIID, true);
                    }
                }

                //盟印装备
                self.TakeOffAllEmblems(unitIID, true);

                //王座装备
                self.TakeOffThrone(unitIID, true);
            }

            // A unit that cannot develop stops here and keeps its level.
            if (!isDevelop)
            {
                return null;
            }

            // 返回奖励
            if (unit.Level > 1)
            {
                // Level-1 units skip refunds and the reset. Each refund queries the upgrade cost
                // for the unit type over the range 1 to Level - 1; for example, a level 30 unit
                // queries 1 to 29.
                if (giveBonus)
                {
                    //遣散金币
                    long gold = 0;
                    gold += SingleComponent<UnitHelper>.Instance.GetUpgradeCostGold(self, (int)unit.Config().UnitType, 1, unit.Level - 1);
                    if (gold > 0) { self.AddGold(gold, "单位重生"); }

                    long exp = 0;
                    exp += SingleComponent<UnitHelper>.Instance.GetUpgradeCostExp(self, (int)unit.Config().UnitType, 1, unit.Level - 1);
                    if (exp > 0) { self.AddUnitExp(exp, "单位重生"); }

                    int dust = 0;
                    dust += SingleComponent<UnitHelper>.Instance.GetUpgradeCostDust(self, (int)unit.Config().UnitType, 1, unit.Level - 1);
                    // The dust refund is given as the AwakenExp item.
                    if (dust > 0) { self.GiveBonus((int)AwakenExp.Item, dust, "单位重生"); }
                }

                // This runs before Level is reset, so IsCanAppoint still sees the unit at its old
                // level.
                self.RefreshSkillAppoint(unit);

                // The old level is kept only for the rebirth log.
                int oldLevel = unit.Level;
                unit.Level = 1;

                unit.RefreshUnitAttr();

                LogUtil.UnitRebirth(self, unit, oldLevel);

                self.AddExtraMessage(30, unit.IID);
            }

            // 刷新共鸣等级
            if (self.Role.ResonanceInfo.CheckResonanceUnit(unit.IID))
            {
                // The resonance level is recalculated only when this unit takes part in resonance.
                self.Role.RefreshResonateLevel(true);
            }

            return null;
        }

        public static void RefreshSkillAppoint(this Player player, UnitEns unit)
        {
            // Teams holding the unit are collected first. For each of them, the skill type the
            // unit can be appointed to is looked up, and that appointment is dropped if the team
            // has one.
            List<TeamEns> teams = new List<TeamEns>();

            foreach (TeamEns team in player.TeamContainer.Values)
            {
                if (team.IID2Slot.ContainsKey(unit.IID))
                {
                    teams.Add(team);
                }
            }

            int skillType = 0;

            foreach (TeamEns team in teams)
            {
                // The value is reset per team because IsCanAppoint writes it by ref.
                skillType = 0;
                if (SingleComponent<SkillHelper>.Instance.IsCanAppoint(unit, ref skillType))
                {
                    if (team.IID2Appoint.ContainsKey(skillType))
                    {
                        team.IID2Appoint.Remove(skillType);
                    }
                    else
                    {
                        // Zeroing skips the SkillAppoint cleanup for a team that had no
                        // appointment of this type.
                        skillType = 0;
                    }

                    if (skillType != 0)
                    {
                        DData datas = team.SkillAppoint;
                        if (datas.Remove(skillType.ToString()))
                        {
                            // The data is reassigned through SkillAppoint only when Remove reports
                            // that a key was actually removed.
                            team.SkillAppoint = datas;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the unit out of every team that also holds its Link unit, so no team keeps both.
        /// Returns whether any team changed.
        /// </summary>
        public static bool LinkMutexUnit(this Player self, long unitIID)
        {
            bool isChanged = false;
            foreach (TeamEns team in self.TeamContainer.Values)
            {
                if (team.HasUnit(unitIID))
                {
                    UnitEns unit = self.GetUnit(unitIID);
                    if (team.HasUnit(unit.Link))
                    {
                        team.UnitDown(unit);
                        isChanged = true;
                    }
                }
            }
            return isChanged;
        }

        /// <summary>
        /// Removes the unit from every team that holds it; Link is not consulted. Returns whether
        /// any team changed.
        /// </summary>
        public static bool SpiritRealmLinkMutexUnit(this Player self, long unitIID)
        {
            bool isChanged = false;
            foreach (TeamEns team in self.TeamContainer.Values)
            {
                if (team.HasUnit(unitIID))
                {
                    UnitEns unit = self.GetUnit(unitIID);
                    team.UnitDown(unit);
                    isChanged = true;
                }
            }
            return isChanged;
        }

        /// <summary>
        /// 检查回退卡牌品质，并生成返还计划
        /// </summary>
        public static string CheckRollbackUnitQuality(this Player player, long unitIID, out UnitRollbackQualityPlan plan)
        {
            // plan stays null on every error return, so callers must test the returned string
            // before reading plan.
            plan = null;
            UnitEns unit = player.GetUnit(unitIID);
            if (unit == null || !unit.CanDevelop())
            {
                return "Data_Error";
            }
            if (unit.Quality.IsQualitySmaller(41))
            {
                return "Data_Error";
            }

            UnitConfig unitConfig = unit.Config();
            if (unitConfig == null)
            {
                return "Data_Error";
            }

            // The rollback config is keyed by unit id together with the current quality.
            UnitRollbackConfig config = UnitRollbackConfigCategory.Instance.GetConfig(unit.UnitId, unit.Quality);
            if (config == null)
            {
                return "Data_Error";
            }

            // The rollback record is carried only by returned copies of quality 44; other copies
            // start at 0.
            int rollbackRecord = unit.RollbackRecord;
            UnitRollbackQualityPlan result = new UnitRollbackQualityPlan
            {
                Config = config,
                UnitConfig = unitConfig,
                BeforeQuality = unit.Quality,
            };

            // 返回精华
            result.Grants.Add(new UnitRollbackGrant { ClassId = (int)AwakenExp.Item, Amount = config.Dust });

            // 返回材料
            if (!IsQualityAmountPairs(config.Self))
            {
                return "Data_Error";
            }
            // config.Self is a flat array of quality and amount pairs. For example, {42, 1, 44, 2}
            // grants one copy at 42 and two at 44, and only the latter carries the record.
            for (int i = 0; i < config.Self.Length; i += 2)
            {
                int quality = config.Self[i];
                result.Grants.Add(new UnitRollbackGrant
                {
                    IsUnit = true,
                    ClassId = unit.UnitId,
                    Amount = config.Self[i + 1],
                    Quality = quality,
                    RollbackRecord = quality == 44 ? rollbackRecord : 0,
                });
            }

            // Race, Dimming and Any use the same pair format. They map to quality items of the
            // unit's race, the Dimming race and the Common race. Any quality without an item
            // aborts the whole plan.
            if (!TryAddQualityItemGrants(result, config.Race, unitConfig.UnitRace))
            {
                return "Data_Error";
            }
            if (!TryAddQualityItemGrants(result, config.Dimming, UnitRace.Dimming))
            {
                return "Data_Error";
            }
            if (!TryAddQualityItemGrants(result, config.Any, UnitRace.Common))
            {
                return "Data_Error";
            }

            if (config.RecordAny)
            {
                // RecordAny adds one RedPlus quality item for the race held in the rollback
                // record, or for Common when the record is 0.
                UnitRace race = rollbackRecord == 0 ? UnitRace.Common : (UnitRace)rollbackRecord;
                int itemId = ItemConfigCategory.Instance.GetUnitQualityItemByRaceAndQuality(race, Quality.RedPlus);
                if (itemId == 0)
                {
                    return "Data_Error";
                }
                result.Grants.Add(new UnitRollbackGrant { ClassId = itemId, Amount = 1 });
            }

            // The plan is published only after every check passes. Partly filled plans from failed
            // checks are discarded along with result.
            plan = result;
            return null;
        }

        private static bool IsQualityAmountPairs(int[] qualityAmounts)
        {
            // Null arrays and odd lengths fail. An empty array passes and adds nothing.
            return qualityAmounts != null && qualityAmounts.Length % 2 == 0;
        }

        private static bool TryAddQualityItemGrants(UnitRollbackQualityPlan plan, int[] qualityAmounts, UnitRace race)
        {
            if (!IsQualityAmountPairs(qualityAmounts))
            {
                return false;
            }

            // Grants are appended as each pair is read, so a failure partway leaves earlier grants
            // in the plan. The caller then drops that plan by returning an error.
            for (int i = 0; i < qualityAmounts.Length; i += 2)
            {
                int itemId = ItemConfigCategory.Instance.GetUnitQualityItemByRaceAndQuality(race, (Quality)qualityAmounts[i]);
                if (itemId == 0)
                {
                    return false;
                }
                plan.Grants.Add(new UnitRollbackGrant { ClassId = itemId, Amount = qualityAmounts[i + 1] });
            }
            return true;
        }

        /// <summary>
        /// 回退卡牌品质
        /// </summary>
        public static string RollbackUnitQuality(this Player player, long unitIID, bool rollbackHoly, bool needCost = false)
        {
            // Runs the same checks as CheckRollbackUnitQuality and then carries out its plan in
            // order: optional cost, unit removal, world tree arrears, and grants.
            string error = player.CheckRollbackUnitQuality(unitIID, out UnitRollbackQualityPlan plan);
            if (!string.IsNullOrEmpty(error))
            {
                return error;
            }

            UnitRollbackConfig config = plan.Config;

            // 消耗
            if (needCost)
            {
                // The cost check comes before removal, so a failed check leaves the unit and all
                // items unchanged.
                if (!player.Role.CheckCost(config.CostItem, config.RollbackCost))
                {
                    return "NotEnough_Item";
                }
                player.CostItem(config.CostItem, 1, "单位回退", true);
            }

            // 删除单位
            player.RemoveUnit(unitIID, "单位回退", rollbackHoly);

            // BeforeQuality comes from the plan because the unit has already been removed.
            PlayerProfileSystem.AddWorldTreeUnitArrears(player.Profile, plan.UnitConfig, plan.BeforeQuality);

            // 返回材料
            for (int i = 0; i < plan.Grants.Count; i++)
            {
                UnitRollbackGrant grant = plan.Grants[i];
                if (grant.IsUnit)
                {
                    // Unit grants become new units at the planned quality with the planned
                    // rollback record. Every other grant goes through GiveBonus.
                    player.Role.AddUnit(grant.ClassId, grant.Amount, "单位回退", 0, grant.Quality, 0, true, 0, grant.RollbackRecord);
                }
                else
                {
                    player.GiveBonus(grant.ClassId, grant.Amount, "单位回退");
                }
            }

            return null;
        }

        /// <summary>
        /// 回退觉醒
        /// </summary>
        public static void RollbackAwaken(this Player player, long unitIID)
        {
            // Sums the costs of awaken levels 1 through the current Awaken, returns them merged by
            // item id, then sets Awaken to 0.
            UnitEns unit = player.GetUnit(unitIID);

            Dictionary<int, BonusInfo> datas = new Dictionary<int, BonusInfo>();
            Dictionary<int, int> basicItems = new Dictionary<int, int>();

            for (int i = 1; i <= unit.Awaken; i++)
            {
                UnitAwakenConfig config = UnitAwakenConfigCategory.Instance.Get(i);
                // The list is cleared for each level so a level contributes only its own items. A
                // repeated item id within one level would make Add throw.
                basicItems.Clear();
                if (config != null)
                {
                    if (config.Item1 != 0)
                        basicItems.Add(config.Item1, config.ItemValue1);

                    if (config.Item2 != 0)
                        basicItems.Add(config.Item2, config.ItemValue2);

                    if (config.Item3 != 0)
                        basicItems.Add(config.Item3, config.ItemValue3);

                    if (config.Item4 != 0)
                        basicItems.Add(config.Item4, config.ItemValue4);

                    // When the level's HeroQuality equals the unit's base config quality, NeedHero
                    // copies join the item grants. Otherwise AddUnit is called once at
                    // HeroQuality, whatever NeedHero is.
                    if (config.NeedHero != 0)
                    {
                        UnitConfig uConfig = UnitConfigCategory.Instance.Get(unit.UnitId);
                        if (uConfig != null)
                        {
                            if (uConfig.Quality == config.HeroQuality)
                            {
                                basicItems.Add(unit.UnitId, config.NeedHero);
                            }
                            else
                            {
                                player.AddUnit(unit.UnitId, "英雄觉醒", 0, config.HeroQuality, 0);
                            }
                        }
                    }

                    // Amounts are merged across levels. For example, levels 1 and 2 each costing
                    // 10 of one item give a single bonus of 20.
                    foreach (KeyValuePair<int, int> item in basicItems)
                    {
                        BonusInfo bonus;
                        if (datas.ContainsKey(item.Key))
                        {
                            bonus = datas[item.Key];
                        }
                        else
                        {
                            bonus = BonusInfo.Build(item.Key, 0);
                        }

                        bonus.Amount += item.Value;
                        if (!datas.ContainsKey(item.Key))
                        {
                            datas.Add(item.Key, bonus);
                        }
                    }
                }
            }

            foreach (BonusInfo item in datas.Values)
            {
                player.GiveBonus(item.ClassId, item.Amount, "英雄觉醒");
            }

            // 刷新Rank
            int oldValue = unit.Awaken;
            unit.Awaken = 0;
            unit.RefreshAwaken();

            // A Linked id that no longer resolves ends the method quietly; otherwise the linked
            // unit's awaken state is refreshed as well.
            if (unit.Linked > 0)
            {
                UnitEns target = unit.Domain.GetUnit(unit.Linked);
                if (target == null)
                {
                    return;
                }
                target.RefreshAwaken();
            }
        }

        #endregion

        #region random box

        /// <summary>
        /// Returns null on success or a CommonError response. Every box in amount is charged before
        /// any first-open or guarantee adjustment.
        /// </summary>
        public static DData UseSpecialRandomBox(this Player self, BoxGroupConfig config, int amount, string logFrom)
        {
            if (config == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            if (!self.Role.CheckCost(config.Id, amount))
            {
                return ResponseUtil.CommonError("NotEnough_Item");
            }

            self.CostItem(config.Id, amount, logFrom, true);

            GlobalAttrRequire kind = GlobalAttrRequire.None;

            int itemId = config.Id;
            // These five box ids have a global attribute kind. Any other id skips the
            // global-record first-open path.
            switch (itemId)
            {
                case 6632:
                    kind = GlobalAttrRequire.OpenExploreBox;
                    break;
                case 6633:
                    kind = GlobalAttrRequire.OpenLowBox;
                    break;
                case 6634:
                    kind = GlobalAttrRequire.OpenHighBox;
                    break;
                case 1929:
                    kind = GlobalAttrRequire.OpneDiamondBox;
                    break;
                case 1930:
                    kind = GlobalAttrRequire.OpenHeroUpgradeBox;
                    break;
            }

            if (kind != GlobalAttrRequire.None)
            {
                amount = self.CheckFirstBox(kind, config, amount, logFrom);
            }

            if (config.Id == 8031)
            {
                // Box 8031 uses the per-item record under 1537: first a first-open reward, then
                // the guarantee check with a threshold of 10.
                amount = self.CheckFirstBox(config.Id, config, amount, logFrom);
                amount = self.CheckFirstBoxEx(config.Id, config, amount, logFrom, 10);
            }

            // amount can reach 0 once the reductions take every box. For example, the first-ever
            // open of a single 8031 box with FirstItems set is fully replaced by its first reward.
            if (amount > 0)
            {
                self.UseBox(config.Id, amount, logFrom);
                // The record is increased only while it is below 10. It counts opened boxes toward
                // the guarantee and stops growing after the call that reaches that threshold.
                if (config.Id == 8031 && 
                    self.GetRecord(1537, config.Id) < 10)
                {
                    self.AddRecord(1537, config.Id, amount);
                }
            }

            // The logged amount is the count left after reductions, not the count charged.
            DA.LogTreasureOpen(self, config.Id, amount);

            return null;

        }

        private static int CheckFirstBox(this Player self, GlobalAttrRequire kind, BoxGroupConfig config, int amount, string logFrom)
        {
            // Whether this is the first open is read before the record is increased by the full
            // amount. As a result, only the first batch ever opened for this kind can trigger the
            // reward.
            bool isFirst = self.GetRecord(1501, (int)kind) == 0;
            self.AddGlobalAttrRecord(kind, amount);
            if (isFirst && config.FirstItems.Count > 0)
            {
                // One box is swapped for a random FirstItems entry, which is given with its
                // configured seed.
                amount--;
                int itemBoxId = config.FirstItems[RandomX.I.Next(config.FirstItems.Count)];
                BoxConfig box = BoxConfigCategory.Instance.Get(itemBoxId);
                self.GiveBonus(box.ClassId, box.Amount, logFrom, 0, box.Seed);
            }
            return amount;
        }

        private static int CheckFirstBox(this Player self, int itemId, BoxGroupConfig config, int amount, string logFrom)
        {
            // This per-item variant marks the record with 1 after granting, and does not add the
            // amount itself. The caller adds the rest later.
            bool isFirst = self.GetRecord(1537, itemId) == 0;
            if (isFirst && config.FirstItems.Count > 0)
            {
                amount--;
                int itemBoxId = config.FirstItems[RandomX.I.Next(config.FirstItems.Count)];
                BoxConfig box = BoxConfigCategory.Instance.Get(itemBoxId);
                self.GiveBonus(box.ClassId, box.Amount, logFrom, 0, box.Seed);
                self.SetRecord(1537, itemId, 1);
            }
            return amount;
        }

        private static int CheckFirstBoxEx(this Player self, int itemId, BoxGroupConfig config, int amount, string logFrom, int tempNum)
        {
            // Once the record reaches tempNum, the guarantee no longer applies.
            int records = self.GetRecord(1537, itemId);
            if (records >= tempNum)
                return amount;

            // For example, with record 3, amount 8 and tempNum 10, 11 reaches 10. Seven boxes
            // remain and the record becomes 4; the caller then adds 7, giving 11.
            if (records + amount >= tempNum && itemId == 8031)
            {
                amount--;
                self.AddRecord(1537, itemId, 1);
                // The guarantee reads its item id from index 0 and its amount from index 1.
                self.GiveBonus(CommonConfig.GodRegionBoxGuarantees[0], CommonConfig.GodRegionBoxGuarantees[1], logFrom);
            }

            return amount;
        }
        #endregion

        #region Zodiac

        /// <summary>
        /// 一键升级 S星
        /// </summary>
        public static int TryUpgradeStarByStar(this Player self, int starId)
        {
            // Resolves the star's Job and upgrades every skill star of that job.
            ZodiacConfig starConfig = ZodiacConfigCategory.Instance.Get(starId);
            return TryUpgradeStarByPictrue(self, starConfig.Job);
        }

        public static int TryUpgradeStarByPictrue(this Player self, UnitJob job)
        {
            // Each SkillStar attribute of the job is raised one level at a time while the next
            // level's CheckAttrTask passes. It stops at MaxLv or at the first failing level.
            int count = 0;
            List<ZodiacConfig> attrs = ZodiacConfigCategory.Instance.GetJobAttrs(job);
            foreach (ZodiacConfig attr in attrs)
            {
                if (attr.Type == ZodiacType.SkillStar)
                {
                    int starLevel = self.Zodiac.GetLevel(attr.Id);
                    if (starLevel < attr.MaxLv)
                    {
                        for (int level = starLevel; level < attr.MaxLv; level++)
                        {
                            ZodiacAttrConfig attrLevel = ZodiacAttrConfigCategory.Instance.GetConfig(attr.Group, level + 1);
                            if (!attrLevel.CheckAttrTask(self, attr.Job))
                            {
                                break;
                            }

                            // The count totals steps across all stars. For example, two stars
                            // gaining 2 and 1 levels return 3.
                            count++;
                            self.Zodiac.SetLevel(attr.Id, attrLevel.Level);
                            // Each step also queues an extra message carrying the star id.
                            self.AddExtraMessage(79, attr.Id);
                        }
                    }
                }
            }
            return count;
        }

        #endregion

        #region 英雄缘
        /// <summary>
        /// 添加新单位品质IId
        /// </summary>
        public static void AddNewUnitIId(this Player self, long iid, bool isFirst)
        {
            // With isFirst the stored list is emptied before adding, so it starts a new batch;
            // otherwise the IID is appended. A missing list is created.
            List<long> unitIdList = self.GetNewUnitList();
            if (unitIdList == null)
            {
                unitIdList = new List<long>();
            }
            if (isFirst)
            {
                unitIdList.Clear();
            }
            unitIdList.Add(iid);
            // The list is always written back under NewUnitList, which also stores a newly created
            // list.
            self.Other.Set("NewUnitList", unitIdList);
        }
        /// <summary>
        /// 获取新单位品质
        /// </summary>
        public static List<long> GetNewUnitList(this Player self)
        {
            // Reads the list that AddNewUnitIId writes. Callers must handle null, as AddNewUnitIId
            // does.
            return self.Other.QueryLongList("NewUnitList", false);
        }
        #endregion
    }
}
