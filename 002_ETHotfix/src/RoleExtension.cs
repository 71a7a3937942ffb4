/*
 * Grants, spends and tracks a player's holdings and progress on the server, mostly as extension
 * methods on Role, with some on Player, ChargeData, DailyData, IRoleObject and IRoleContainer.
 * Most grants pass through GiveBonus and the private AddItemByClassId dispatcher. These pick a
 * per-kind adder by config table or item type. Each adder changes the role's containers, adds a
 * client extra message and lists the grant in role.Rewards unless magicType is 1. EndProcess
 * writes the listed rewards, pending power and artifact messages into the response DData.
 * Permanent, daily and weekly records are int values under keys built by RecordKey, and task
 * progress and claim flags are packed into bit fields. Bag capacity compares GetUsedSpace with
 * ItemHelper.MAX_ITEM_LIMIT, and anything that does not fit goes to OverflowItems.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ETModel;
using UnityEngine;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace ETHotfix
{
    public static class RoleExtension
    {
        /// <summary>
        /// Width of the progress field inside a packed daily-task record. Progress is read and
        /// written through BitsHelper with start 1 and this width, while the claimed flag uses bit
        /// DAILY_TASK_BONUS_BIT, so progress and claim state share one int per task id.
        /// </summary>
        private const int DAILY_TASK_PROG_BITS = 16;
        /// <summary>
        /// 65535 is 2^16 − 1, the largest value a 16-bit field can hold. AddDailyTaskProg clamps to
        /// it so a large sum cannot spill past the field.
        /// </summary>
        private const int MAX_DAILY_TASK_PROG = 65535;
        private const int DAILY_TASK_BONUS_BIT = 0;
        /// <summary>
        /// Weekly tasks use the same packed layout as daily ones: a 16-bit progress field written
        /// with start 1, and a claim flag at WEEK_TASK_BONUS_BIT.
        /// </summary>
        private const int WEEK_TASK_PROG_BITS = 16;
        /// <summary>
        /// Clamp used by AddWeeklyTaskProg, equal to the largest 16-bit value.
        /// </summary>
        private const int MAX_WEEK_TASK_PROG = 65535;
        private const int WEEK_TASK_BONUS_BIT = 0;

        #region Unit Quality (单位品质)

        /// <summary>
        /// 单位升品
        /// </summary>
        /// <param name="role"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static void SetUnitQuality(this Role role, UnitEns unit, int quality, bool isCheck = true)
        {
            // prev holds the quality before the change so the quality-up log can show old and new
            // values. When unit.SetQuality returns false (isCheck is passed through to its own
            // validation), the method stops: no record, unlock, profile or log step runs.
            int prev = unit.Quality;
            if (!unit.SetQuality(quality, isCheck))
            {
                return;
            }

            // RecordUnitReachQuality holds the highest unit quality the role has ever reached.
            // Only a strictly greater quality raises it and starts the ReachQuality unlock check.
            // That check is run as a coroutine and not awaited, so it may finish after this method
            // returns.
            int reachQuality = role.GetRecord(RecordKey.RecordUnitReachQuality);
            if (QualityExtension.IsQualityGreater(quality, reachQuality))
            {
                role.SetRecord(RecordKey.RecordUnitReachQuality, quality);
                SingleComponent<UnlockHelper>.Instance.DoUnlock(role.Player, UnlockCondition.ReachQuality).Coroutine();
            }

            // Reads unit.Quality after SetQuality has run rather than the argument, so the
            // world-tree entry uses the value the unit now holds.
            PlayerProfileSystem.AddWorldTreeUnitUpQuality(role.Profile, unit.Config(), unit.Quality);

            LogUtil.UnitQualityUp(role.Player, unit, prev);
            DA.LogUnit(role.Player, unit, (int)EasyLog.LogUnit.TypeAction.UnitUpQuality, 0, "单位升品");
        }

        /// <summary>
        /// 单位升品(逐阶升品)
        /// </summary>
        /// <param name="role"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static void AddUnitQuality(this Role role, UnitEns unit)
        {
            // Raises the unit by one tier. The next tier comes from
            // CollectionUtil.GetNextHeroQuality, and the default isCheck leaves SetUnitQuality
            // free to refuse the step.
            role.SetUnitQuality(unit, SingleComponent<CollectionUtil>.Instance.GetNextHeroQuality(unit.Quality));
        }
        #endregion

        #region Resonate (共鸣)

        public static bool IsResonate(this Role self, long iid)
        {
            // True when ResonanceInfo.CheckUnit reports this instance id as part of the current
            // resonance.
            return self.ResonanceInfo.CheckUnit(iid);
        }

        public static void RefreshResonateLevel(this Role self, bool unlockMax = true)
        {
            // The level is recomputed only after UnlockResonance and before CanResonateMax. Once
            // the max unlock is reached, this refresh is skipped entirely.
            if (!self.IsUnlock(UnlockCondition.UnlockResonance))
                return;

            if (self.IsUnlock(UnlockCondition.CanResonateMax))
                return;

            // oldLevel is captured before RefreshHeroResonance so the level log can record the
            // level before and after the refresh.
            int oldLevel = self.ResonanceInfo.UnitLevel;

            self.ResonanceInfo.RefreshHeroResonance(unlockMax);

            DA.LogResonanceUnitLevel(self.Player, self.ResonanceInfo.UnitLevel, oldLevel, self.ResonanceInfo.UnitLevel);
        }

        public static void SetResonateMaxLevel(this Role self, int level, int step)
        {
            // Nothing happens unless SetResonateLevel reports a change. After a change, the
            // resonating units are refreshed, the client is told only if TryRefreshResonateUnits
            // also reports a change, and the change is logged with the level held before the call.
            var prev = self.ResonanceInfo.UnitLevel;
            if (self.ResonanceInfo.SetResonateLevel(level, step))
            {
                if (self.ResonanceInfo.TryRefreshResonateUnits())
                {
                    self.AddExtraMessage(ClientEx.ResonanceRefreshUnits);
                }

                DA.LogResonanceUnitLevel(self.Player, self.ResonanceInfo.UnitLevel, prev, self.ResonanceInfo.UnitLevel);
            }
        }
        #endregion

        #region Others

        /// <summary>
        /// Adds a REFRESH_OBJECT server message carrying the object's key and a read-only snapshot
        /// of its data as an extra message on the role.
        /// </summary>
        private static void SendRefreshObject(this Role role, string key, DData data)
        {
            role.AddExtraMessage(ServerMessage.REFRESH_OBJECT, key, data);
        }

        public static void SendRefreshObject(this Role role, string key)
        {
            // A key with no matching IRoleObject sends nothing.
            var dObj = role.GetDObject<IRoleObject>(key);
            if (dObj != null)
                role.SendRefreshObject(key, dObj.GetReadOnlyData());
        }
        public static void SendChanged(this IRoleObject self)
        {
            // Lets a role object report its own change: Domain is the owning role and DataKey the
            // key it is stored under, so the client receives the same payload the public
            // SendRefreshObject would build.
            self.Domain.SendRefreshObject(self.DataKey, self.GetReadOnlyData());
        }

        /// <summary>
        /// Adds a REFRESH_CONTAINER extra message carrying the container key and the given payload.
        /// </summary>
        private static void SendRefreshContainer(this Role role, string key, DData data, bool whole)
        {
            role.AddExtraMessage(ServerMessage.REFRESH_CONTAINER, key, data);
        }

        public static void SendRefreshContainer(this Role role, string key)
        {
            // Sends the read-only data of the whole container. A key with no container sends
            // nothing.
            var dObj = role.GetDContainer<IRoleContainer>(key);
            if (dObj != null)
                role.SendRefreshContainer(key, dObj.GetReadOnlyData(), true);
        }
        public static void SendChanged(this IRoleContainer self, string index)
        {
            // Sends a single entry: the payload pairs the index with that entry's data. An index
            // that has no entry is sent with a null value under that index.
            var entity = self.Query(index);
            self.Domain.SendRefreshContainer(self.DataKey, new DData(index, entity?.GetReadOnlyData()), false);
        }

        public static void AddActivityProgValue(this Role role, int id, int value)
        {
            // An activity id the role does not hold is ignored without error.
            Activity activity = role.GetActivity(id);
            if (activity != null)
                activity.AddProgressValue(value);
        }

        /// <summary>
        /// 补发积压的包裹邮件
        /// </summary>
        /// <param name="role"></param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void FlushBagMail(this Role role)
        {
            MailComponentSystem.FlushBagMail(SingleEntity<MailComponent>.Instance, role);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DData ExportBonus(this Role role)
        {
            // Exports the accumulated role.Rewards, the same data that ExportBonus(result) places
            // under _bonus.
            return role.Rewards.Export();
        }

        public static void ExportBonus(this Role role, DData result)
        {
            // _bonus is written only when at least one reward was listed, so a response with no
            // grants carries no _bonus key.
            if (role.Rewards.Count > 0)
            {
                result.Set("_bonus", role.ExportBonus());
            }
        }
        public static void SetMaxPower(this Role self, long power) {
            // Max power only rises: a power not greater than MaxPower leaves both the figure and
            // the dirty flag unchanged. Marking Notice_MaxPower lets the next DoFlushDirtyAction
            // push the new value to the power rankings.
            if (power > self.MaxPower) {
                self.Figure.MaxPower = power;
                self.SetActionDirty(Notice.Notice_MaxPower);
            }
        }

        public static void ExportPower(this Role role, DData result, long power = 0)
        {
            // An explicit positive power is exported as given and leaves DirtyPower alone.
            // Otherwise a pending DirtyPower is exported once and reset to 0, so the same value is
            // not sent twice. With neither, _power is omitted.
            if (power > 0)
            {
                result.Set("_power", power);
            }
            else if (role.DirtyPower > 0)
            {
                result.Set("_power", role.DirtyPower);
                role.DirtyPower = 0;
            }
        }

        public static void AddReward(this Role role, ItemType type, long num, int magicType = 0)
        {
            // magicType 1 grants without listing: the entry is kept out of role.Rewards. Every
            // AddReward overload and the adders built on them follow the same rule.
            if (magicType != 1)
            {
                role.Rewards.Add(type, num, magicType);
            }
        }

        /// <summary>
        /// Same magicType 1 rule, for a whole BonusInfo.
        /// </summary>
        public static void AddReward(this Role role, BonusInfo info, int magicType = 0)
        {
            if (magicType != 1)
            {
                role.Rewards.Add(info, magicType);
            }
        }

        /// <summary>
        /// Same rule, for a grant identified by class id and count.
        /// </summary>
        public static void AddReward(this Role role, int classId, long num, int magicType = 0)
        {
            if (magicType != 1)
            {
                role.Rewards.Add(classId, num, magicType);
            }
        }

        /// <summary>
        /// Same rule, also keyed by instance id, which units and parts use because each has its own
        /// iid.
        /// </summary>
        public static void AddReward(this Role role, long iid, int classId, long num, int magicType = 0)
        {
            if (magicType != 1)
            {
                role.Rewards.Add(iid, classId, num, magicType);
            }
        }

        public static void ExportArtMsg(this Role role, DData result)
        {
            // Writes the collected artifact trigger messages as an array under _artifact and then
            // clears them, so each message reaches the client in one response only.
            if (role.ArtifactTriggers.Count > 0)
            {
                result.Set("_artifact", role.ArtifactTriggers.ToArray());
                role.ArtifactTriggers.Clear();
            }
        }

        public static void AddArtifactMsg(this Role role, string msg)
        {
            // Duplicate messages are dropped, so one trigger text is sent once per flush however
            // often it fires.
            if (!role.ArtifactTriggers.Contains(msg))
                role.ArtifactTriggers.Add(msg);
        }
        #endregion

        #region Voucher (代金券)
        public static void AddVoucher(this Role role, long value, string logFrom, int magicType = 0)
        {
            // Non-positive values do nothing. The balance is raised first, then the grant is
            // listed, the voucher refresh extra message is added, and the log records the new
            // balance with the amount gained.
            if (value > 0)
            {
                role.Charge.Voucher += value;

                role.AddReward(ItemType.Voucher, value, magicType);

                role.AddExtraMessage(ClientEx.UpdateVoucher);

                LogUtil.LogVoucher(role, role.Charge.Voucher, value, logFrom, true);
            }
        }

        public static void AddFakeMoney(this Role role, long value, string logFrom, int magicType = 0)
        {
            // Grants vouchers through AddVoucher. Unless VER.UseVoucherAsCash is set, it also
            // grants adventure exp equal to ChargeConfig.GetVipExp(value), cast to int, from the
            // same source and magicType.
            if (value > 0)
            {
                role.AddVoucher(value, logFrom, magicType);

                if (!VER.UseVoucherAsCash)
                {
                    role.AddAdventureExp((int)ChargeConfig.GetVipExp(value), logFrom, magicType);
                }
            }
        }

        #endregion

        #region AdventureExp (冒险经验)
        public static void AddAdventureExp(this Role role, int value, string logFrom, int magicType = 0)
        {
            // Non-positive values, and players flagged IsInReviewHide, gain nothing, not even a
            // reward entry.
            if (value > 0)
            {
                if (role.Player.IsInReviewHide)
                {
                    return;
                }

                ChargeData charge = role.Charge;
                // Exp is a running total: the loop compares the whole total with each level's Exp
                // threshold and nothing is subtracted on level-up, so thresholds are cumulative.
                charge.Exp += value;

                int minLvl = charge.Level;
                // At MaxId no level-up is attempted, but the exp added above is kept and the
                // reward below is still listed.
                var maxLevel = AdventureConfigCategory.Instance.MaxId;
                if (minLvl < maxLevel)
                {
                    int exp = charge.Exp;
                    AdventureConfig lvCfg = AdventureConfigCategory.Instance.Get(minLvl + 1);
                    // Climbs one level for each next config whose threshold the total has reached,
                    // applying that level's attributes at each step. The loop ends at the first
                    // unmet threshold or when no config exists past the last level. Example: level
                    // 3 with total 250, level 4 at 200 and level 5 at 300, ends at level 4.
                    while (lvCfg != null)
                    {
                        if (exp < lvCfg.Exp)
                        {
                            break;
                        }
                        minLvl++;
                        role.RefreshAdventureAttr(lvCfg, false);
                        lvCfg = AdventureConfigCategory.Instance.Get(minLvl + 1);
                    }
                    // SetVipLevel runs only when at least one level was gained, so a gain that
                    // crosses no threshold sends no VIP update and starts no unlock check.
                    if (minLvl != charge.Level)
                    {
                        role.SetVipLevel(minLvl, exp);
                    }
                }

                // Listed under the AthenaExp item id with the raw value, whether or not a level
                // was gained.
                role.AddReward(ItemConstId.AthenaExp, value, magicType);
            }
        }

        public static void SetVipLevel(this Role role, int level, int exp)
        {
            // Level and exp are stored, and VIP attributes are recomputed, before the client
            // messages are added. The ReachVipLevel unlock check is started as a coroutine and not
            // awaited.
            role.Charge.Level = level;
            role.Charge.Exp = exp;
            role.CultivateData.RefreshVIPAttr();
            // 更新在线玩家VIP等级，英雄属性
            role.AddExtraMessage(ClientEx.UpdateVipLevel);
            role.AddExtraMessage(ClientEx.RefreshPowers, (long)PowerType.Vip);
            SingleComponent<UnlockHelper>.Instance.DoUnlock(role.Player, UnlockCondition.ReachVipLevel).Coroutine();
        }
        #endregion

        #region Diamond (钻石)

        public static void UseVoucher(this Role role, long value, string logFrom)
        {
            // Expects the balance to have been verified with CheckVoucher beforehand; the
            // subtraction itself does not check. VoucherTimes counts spends, one per call whatever
            // the size.
            if (value > 0)
            {
                role.Charge.Voucher -= value;
                role.Charge.VoucherTimes++;
                role.AddExtraMessage(ClientEx.UpdateVoucher);

                LogUtil.LogVoucher(role, role.Charge.Voucher, value, logFrom, false);
            }
        }

        public static void AddDiamond(this Role role, long value, string logFrom, int magicType = 0)
        {
            // Besides the balance, SerProfile.GainDiamond keeps a running total of all diamonds
            // gained, which spending never lowers.
            if (value > 0)
            {
                role.Profile.Diamond += value;

                role.AddReward(ItemType.Diamond, value, magicType);

                role.AddExtraMessage(ClientEx.UpdateDiamond);

                // GainDiamond is raised after the reward and client message are added but before
                // the log, which records the new balance.
                role.SerProfile.GainDiamond += value;

                LogUtil.LogDiamond(role, role.Profile.Diamond, value, logFrom, true);
            }
        }

        public static void UseDiamond(this Role role, int value, string logFrom)
        {
            // Takes an int, unlike AddDiamond. The balance should be checked beforehand with
            // CheckDiamond. SerProfile.UseDiamond accumulates total spending.
            if (value > 0)
            {
                role.Profile.Diamond -= value;

                role.AddExtraMessage(ClientEx.UpdateDiamond);
                role.SerProfile.UseDiamond += value;

                LogUtil.LogDiamond(role, role.Profile.Diamond, value, logFrom, false);
            }
        }
        #endregion

        #region Gold (金币)

        public static void AddGold(this Role role, long value, string logFrom, int magicType = 0)
        {
            if (value > 0)
            {
                // checked arithmetic turns a long overflow into OverflowException. The handler
                // logs the old balance and value and pins Gold at long.MaxValue, so the grant
                // still completes with a capped balance instead of wrapping to a negative number.
                try
                {
                    role.Profile.Gold = checked(role.Profile.Gold + value);
                }
                catch (OverflowException e)
                {
                    role.LogError($"金币溢出 {role.Profile.Gold},{value}\n{e}");
                    role.Profile.Gold = long.MaxValue;
                }

                role.AddReward(ItemType.Gold, value, magicType);

                role.AddExtraMessage(93, magicType);

                LogUtil.LogGold(role, role.Profile.Gold, value, logFrom, true);
            }
        }

        public static void UseGold(this Role role, long value, string logFrom)
        {
            if (value > 0)
            {
                // The balance should be checked beforehand with CheckGold; the subtraction itself
                // does not check.
                role.Profile.Gold -= value;

                role.AddExtraMessage(ClientEx.UpdateGold);

                LogUtil.LogGold(role, role.Profile.Gold, value, logFrom, false);
            }
        }
        #endregion

        #region UnitExp (英雄经验)
        public static void AddUnitExp(this Role role, long value, string logFrom, int magicType = 0)
        {
            if (value > 0)
            {
                // Same overflow handling as AddGold: an overflowing sum is logged and UnitExp is
                // pinned at long.MaxValue.
                try
                {
                    role.Profile.UnitExp = checked(role.Profile.UnitExp + value);
                }
                catch (OverflowException e)
                {
                    role.LogError($"英雄经验溢出 {role.Profile.UnitExp},{value}\n{e}");
                    role.Profile.UnitExp = long.MaxValue;
                }

                role.AddReward(ItemType.UnitExp, value, magicType);

                role.AddExtraMessage(ClientEx.UpdateUnitExp);

                LogUtil.LogUnitExp(role, role.Profile.UnitExp, value, logFrom, true);
            }
        }

        public static void UseUnitExp(this Role role, long value, string logFrom)
        {
            if (value > 0)
            {
                // The balance should be checked beforehand with CheckUnitExp.
                role.Profile.UnitExp -= value;

                role.AddExtraMessage(ClientEx.UpdateUnitExp);

                LogUtil.LogUnitExp(role, role.Profile.UnitExp, value, logFrom, false);
            }
        }
        #endregion

        #region Exp (经验)

        public static void AddExp(this Role role, long value, string logFrom, int magicType = 0)
        {
            if (value > 0)
            {
                // Player exp goes through Player.InternalAddExp, and only the reward entry is
                // added here. logFrom is not passed on, so no resource log is written by this
                // method.
                role.Player.InternalAddExp(value);

                role.AddReward(ItemType.Exp, value, magicType);
            }
        }
        #endregion 

        #region Relic (至宝)
        public static void AddRelic(this Role role, int classId, int amount, string logFrom, int magicType = 0)
        {
            // Zero or negative amounts, and class ids with no RelicConfig, grant nothing. A
            // missing config is reported through Log.Error.
            if (amount <= 0)
                return;

            RelicConfig config = RelicConfigCategory.Instance.Get(classId);
            if (config == null)
            {
                Log.Error($"Bad {nameof(RelicConfig)} of {classId}");
                return;
            }

            // The first copy of an unowned relic creates it: one unit of amount is used to make
            // the RelicEns keyed by the class id string, its figure is updated, the ReachRelic
            // unlock runs, and exactly 1 is listed and logged.
            if (!role.HasRelic(classId))
            {
                amount -= 1;

                var info = role.Relics.New(classId.ToString(), new DData()) as RelicEns;

                info.UpdateFigure();

                role.AddReward(classId, 1, magicType);
                role.DoUnlock(UnlockCondition.ReachRelic);

                LogUtil.LogRelic(role, classId, 1, 1, logFrom, true);

                // 至宝物品日志
                DA.LogRelic(role.Player, info, "至宝获取", 0);
            }

            // Every copy beyond the one that created the relic becomes Piece_Relic items, one for
            // one. Example: 3 copies of an unowned relic create it and add 2 pieces; 3 copies of
            // an owned relic add 3 pieces.
            if (amount > 0)
            {
                role.AddItemByClassId(ItemConstId.Piece_Relic, amount, logFrom, magicType);
            }
        }
        #endregion

        #region Artifact （收藏品）

        /// <summary>
        /// 添加收藏品 ，碎片
        /// </summary>
        /// <param name="role"></param>
        /// <param name="classId"></param>
        /// <param name="amount"></param>
        /// <param name="logFrom"></param>
        public static bool AddCollection(this Role role, int classId, int amount, string logFrom, int magicType = 0)
        {

            // Returns true only when this call created the collection entry. False means nothing
            // was granted (bad amount or id), or only pieces were added.
            if (amount <= 0)
                return false;

            CollectionConfig config = CollectionConfigCategory.Instance.Get(classId);
            if (config == null)
            {
                Log.Error($"Bad artifact of {classId}");
                return false;
            }
            // While review hiding applies, the collection is swapped for its ReviewReplace id, or
            // a fixed fallback id when none is set. The rest of the method works on the
            // replacement id but keeps the original config for quality and decompose values.
            if (SingleComponent<CollageHelper>.Instance.HideInReview(role.Player, classId))
            {
                classId = config.ReviewReplace > 0 ? config.ReviewReplace : 20085; // 审核期更换外观
            }

            bool haveArtifact = false;
            // First copy: the entry is created under the class id string, 1 is listed and logged,
            // and one unit of amount is used.
            if (!role.Collections.Contains(classId))
            {
                haveArtifact = true;
                amount -= 1;
                DData data = new DData();
                role.Collections.New(classId.ToString(), data);

                role.AddReward(classId, 1, magicType);
                LogUtil.LogArtifact(role, classId, 1, 1, logFrom, true);
            }


            // Surplus copies become pieces: each copy is worth
            // CommonConfig.ArtifactPiece[config.Quality] pieces of the id returned by
            // ItemHelper.GetPieceId. Example: 3 copies of an owned collection whose quality maps
            // to 10 give 30 pieces.
            if (amount > 0)
            {
                CollectionEns artifact = role.Collections.Get(classId);
                CollectionGrowConfig artifactGrowCfg = CollectionGrowConfigCategory.Instance.Get(config.Quality);
                classId = ItemHelper.GetPieceId(classId);
                // When listing is allowed, the copies are listed under the collection's own id
                // tagged CollectionDrop, and the pieces are added with magicType 1 so they are not
                // listed a second time. With magicType 1 the pieces are added with 1 and nothing
                // is listed.
                if (magicType != 1)
                {
                    role.Rewards.Add(artifact.ID, amount, (int)RewardInfo.MagicType.CollectionDrop);
                    amount *= CommonConfig.ArtifactPiece[config.Quality];
                    role.AddItem(classId, amount, logFrom, 1);
                }
                else
                {
                    amount *= CommonConfig.ArtifactPiece[config.Quality];
                    role.AddItem(classId, amount, logFrom, magicType);
                }

                // Only for the ruin-draw source, when the collection is already at its quality's
                // MaxStar and the stele's AutoDecompose is on: the pieces just added are spent
                // again and the decompose item is given instead, DItemNum for each piece, with
                // magicType 1.
                if (logFrom == "遗迹抽奖" && artifact.Star >= artifactGrowCfg.MaxStar && role.CollectionStele.AutoDecompose)
                {
                    CollectionConfig k = CollectionConfigCategory.Instance.Get(artifact.ID);
                    role.CostItem(classId, amount, "收藏品自动分解");
                    role.GiveBonus(config.DItem, config.DItemNum * amount, "收藏品分解", 1, 0);
                }
            }
            return haveArtifact;
        }

        #endregion

        #region Subject(契物)

        /// <summary>
        /// 添加契物 , 碎片= 拥有数
        /// </summary>
        /// <param name="role"></param>
        /// <param name="classId"></param>
        /// <param name="amount"></param>
        /// <param name="logFrom"></param>
        /// <param name="magicType"></param>
        public static bool AddThrone(this Role role, int classId, int amount, string logFrom, int magicType = 0)
        {
            // Non-positive amounts and unknown throne ids return false; an unknown id is also
            // reported through Log.Error.
            if (amount <= 0)
            {
                return false;
            }

            ThroneConfig config = ThroneConfigCategory.Instance.Get(classId);
            if (config == null)
            {
                Log.Error($"Bad Throne of {classId}");
                return false;
            }

            bool haveThrone = false;
            // New throne: a ThroneEns is created under the class id string and 1 is listed. Only
            // this one copy is created; any further copies in the same call are not converted and
            // are reported by the check after this branch.
            if (!role.Thrones.Contains(classId))
            {
                haveThrone = true;
                amount -= 1;
                DData data = new DData();
                var throneEns = role.Thrones.New(classId.ToString(), data) as ThroneEns;
                role.AddReward(classId, 1, magicType);

                ThroneConfig throneConfig = ThroneConfigCategory.Instance.Get(classId);
                // A new throne whose quality is at or above 4, as ranked by QualityExtension, also
                // refreshes the client progress of task 1078.
                if (throneConfig != null && QualityExtension.IsQualityGreaterOrEqual(throneConfig.Quality, 4))
                {
                    role.RefreshTaskProg(TaskPoolIdDefine.PropItem_1078);
                }

                //埋点
                DA.LogThroneGain(throneEns, "契物合成" == logFrom);

                //分支任务——契物数量
                role.AddTaskRecord(TaskPoolIdDefine.EveningWind_Task_1108, 1);
            }
            else
            {
                // Owned throne: every copy becomes GetComposeNum(quality) pieces of the throne's
                // piece id, and amount drops to 0. This branch also returns true. Example: 2
                // copies with a compose number of 5 give 10 pieces.
                int count = ThroneStarConfigCategory.Instance.GetComposeNum(config.Quality);
                int pieceId = ItemHelper.GetPieceId(classId);
                role.GiveBonus(pieceId, amount * count, logFrom, magicType, 0);
                haveThrone = true;
                amount = 0;
            }

            if (amount > 0)
            {
                Log.Error($"Repeat addition Throne of {classId} : {amount}");
            }
            return haveThrone;
        }

        #endregion

        #region Unit (单位)
        public static bool AddUnit(this Role role, int classId, int amount, string logFrom, int magicType = 0,
            int quality = 0, int ensType = 0, bool noRecord = false, int level = 0, int rollbackRecord = 0)
        {
            // Returns false for a non-positive amount or an unknown class id. Component units are
            // handed to AddPart and count as success when it returns a non-zero iid.
            if (amount <= 0)
                return false;

            UnitConfig config = UnitConfigCategory.Instance.Get(classId);
            if (config == null)
            {
                return false;
            }

            if (config.IsComponent)
            {
                return role.AddPart(classId, logFrom, quality, amount, magicType, ensType) != 0;
            }

            // A requested quality above the unit's configured maximum is refused and logged.
            if (UnitQualityConfigCategory.Instance.GetExceedMaxQuality(classId, quality))
            {
                Log.Error($"获取单位失败: {classId}，设置品质{quality}");
                return false;
            }

            // A quality below the config's base quality is raised to that base.
            if (QualityExtension.IsQualitySmaller(quality, config.Quality))
            {
                quality = config.Quality;
            }

            // Each copy is its own UnitEns under a freshly built iid. The DData stores only fields
            // that differ from defaults: Quality when not the base, Step when ensType is positive,
            // and Level and RollbackRecord when positive.
            for (int i = 0; i < amount; i++)
            {
                var data = new DData();

                long iid = role.BuildIID();

                data.Set("UnitId", classId);
                if (quality != config.Quality)
                {
                    data.Set(DataKey.Quality, quality);
                }
                if (ensType > 0)
                {
                    data.SetInt(DataKey.Step, ensType);
                }
                if (level > 0)
                {
                    data.SetInt(DataKey.Level, level);
                }
                if (rollbackRecord > 0)
                {
                    data.SetInt(DataKey.RollbackRecord, rollbackRecord);
                }
                var unit = role.UnitContainer.New(RadixHelper.UID(iid), data) as UnitEns;

                // Only units for which IsNormal holds run GainUnit's acquisition bookkeeping;
                // other units are still stored, listed and logged.
                if (unit.IsNormal())
                {
                    role.GainUnit(classId, quality, 1, noRecord);
                }

                role.AddReward(iid, classId, 1, magicType);

                // The flag passed to AddNewUnitIId is true only for the first copy created by this
                // call.
                role.Player.AddNewUnitIId(unit.IID, i == 0);

                LogUtil.LogUnit(role, unit, role.UnitContainer.GetCount(classId), 1, logFrom, true);
            }

            // The container refresh message and the resonance level-limit refresh run once after
            // all copies, not once per copy.
            role.AddExtraMessage(ClientEx.UpdateUnitContainer);

            role.ResonanceInfo.RefreshLevelLimit();
            return true;
        }

        public static long AddPart(this Role role, int classId, string logFrom, int quality, int amount, int magicType = 0, int ensType = 0, bool upDataPower = false, long rewardSeed = 0)
        {
            // The class id is resolved in two ways: as a unit config directly, or as an item whose
            // GetUnitConfig names one. configId is the unit id used for storage and checks, while
            // classId stays as given for the reward entry. Every refusal returns 0; success
            // returns the part's iid.
            int configId = classId;
            UnitConfig config = UnitConfigCategory.Instance.Get(classId);
            if (config == null)
            {
                var partItem = ItemConfigCategory.Instance.Get(classId);
                config = partItem?.GetUnitConfig();
                if (config == null)
                {
                    return 0;
                }
                configId = config.Id;
            }

            // Deprecated part ids are refused, and the full request context is logged.
            if (UnitConfigCategory.IsDeprecatedPartId(configId))
            {
                Log.Error($"废弃组件拒绝获取: role={role.Guid}, unit={configId}, reward={classId}, quality={quality}, amount={amount}, seed={rewardSeed}, from={logFrom}");
                return 0L;
            }

            // Channel gate for part-type units. On the PatagoniaReview server only ids that
            // IsPartExUnit recognises pass. On any other channel an id flagged IsPartExId is
            // refused.
            GameChannel serverChannel = (GameChannel)VER.Channel;
            bool isPartEx = PartExConfigCategory.Instance.IsPartExId(configId);
            bool isPataExSource = PartExConfigCategory.Instance.IsPartExUnit(configId);
            bool partChannelMatchPass = serverChannel == GameChannel.PatagoniaReview ? isPataExSource : !isPartEx;
            if (config.UnitType.IsPart() && !partChannelMatchPass)
            {
                Log.Error($"组件渠道不匹配，拒绝获取: role={role.Guid}, unit={configId}, type={config.UnitType}, serverChannel={serverChannel}, accountChannel={role.Player.ChannelType}, from={logFrom}");
                return 0L;
            }

            // A quality above the part's configured maximum is refused with 0.
            if (UnitQualityConfigCategory.Instance.GetExceedMaxQuality(configId, quality))
            {
                Log.Error($"获取单位失败: {configId}，设置品质{quality}");
                return 0;
            }

            if (QualityExtension.IsQualitySmaller(quality, config.Quality))
            {
                quality = config.Quality;
            }

            UnitEns unit;
            // Parts stack: one UnitEns per configId and quality. An existing stack gains amount
            // and returns its iid after the same bookkeeping as a new stack, except the team
            // upgrade and power refresh.
            if ((unit = role.UnitContainer.GetPart(configId, quality)) != null)
            {
                unit.Num += amount;

                if (unit.IsNormal())
                {
                    role.GainUnit(configId, quality, amount);
                }

                role.AddReward(unit.IID, classId, amount, magicType);

                LogUtil.LogUnit(role, unit, unit.Num, amount, logFrom, true);

                // 组件获得成就
                role.AddRecord(RecordKey.TypeAndPlusQualityPartUpgrade, quality, amount);

                //分支任务
                role.RefreshTaskProg(TaskPoolIdDefine.DragonFall_Task_1059);

                role.AddExtraMessage(ClientEx.UpdateUnitContainer);

                return unit.IID;
            }

            var data = new DData();

            // New stack: a fresh iid, with data holding the unit id plus the optional quality and
            // step.
            long iid = role.BuildIID();

            // 添加数据
            data.Set("UnitId", configId);
            if (quality != config.Quality)
            {
                data.Set(DataKey.Quality, quality);
            }
            if (ensType > 0)
            {
                data.SetInt(DataKey.Step, ensType);
            }

            // Army-type parts start at the role's level; other types store no level here.
            if (config.UnitType == UnitType.Army)
            {
                data.SetInt(DataKey.Level, role.Level);
            }

            unit = role.UnitContainer.New(RadixHelper.UID(iid), data) as UnitEns;

            // The new stack holds the whole amount.
            unit.Num = amount;

            // When this quality is better than the highest recorded for configId under
            // RecordComponentReachQuality, each team that has this unit id in a non-zero slot
            // receives the new stack through UnitUp.
            int reachQuality = role.GetRecord(RecordKey.RecordComponentReachQuality, configId);

            if (QualityExtension.GetQualityDelta(quality, reachQuality) > 0)
            {
                foreach (TeamEns teamEns in role.Player.TeamContainer.Values)
                {
                    if (teamEns.HasUnitId(configId))
                    {
                        int slot = teamEns.GetSlotByUnitId(configId);
                        if (slot != 0)
                        {
                            teamEns.UnitUp(slot, unit);
                        }
                    }
                }
            }

            if (unit.IsNormal())
            {
                role.GainUnit(configId, quality, amount);
            }

            role.AddReward(iid, classId, amount, magicType);

            LogUtil.LogUnit(role, unit, unit.Num, amount, logFrom, true);

            // 组件获得成就
            role.AddRecord(RecordKey.TypeAndPlusQualityPartUpgrade, quality, amount);

            //分支任务
            role.RefreshTaskProg(TaskPoolIdDefine.DragonFall_Task_1059);

            role.AddExtraMessage(ClientEx.UpdateUnitContainer);
            // Only callers passing upDataPower (AddItemByClassId does) recompute part attributes
            // and add a part power refresh.
            if (upDataPower)
            {
                role.CultivateData.RefreshPartAddtionAttr();
                role.AddExtraMessage(ClientEx.RefreshPowers, (long)PowerType.Part);
            }

            return iid;
        }

        public static bool AddSpecialUnit(this Role role, ref long iid, int classId, int amount, string logFrom, int ensType, int magicType = 0, int quality = 0)
        {
            // Special units live in SpecialUnit, not UnitContainer, and skip GainUnit, team and
            // resonance handling. Non-hero special units are unique: if one already exists the
            // call fails, otherwise amount is forced to 1.
            if (amount <= 0)
                return false;

            UnitConfig config = UnitConfigCategory.Instance.Get(classId);
            if (config == null)
            {
                return false;
            }

            if (!config.IsHero)
            {
                if (role.UnitContainer.HasUnit(classId))
                {
                    return false;
                }

                amount = 1;
            }

            if (QualityExtension.IsQualitySmaller(quality, config.Quality))
            {
                quality = config.Quality;
            }

            for (int i = 0; i < amount; i++)
            {
                var data = new DData();

                // iid is a ref parameter overwritten on every copy, so after several copies the
                // caller holds only the last iid created.
                iid = role.BuildIID();

                data.Set("UnitId", classId);
                if (quality != config.Quality)
                {
                    data.Set(DataKey.Quality, quality);
                }
                if (ensType > 0)
                {
                    data.SetInt(DataKey.Step, ensType);
                }

                var unit = role.SpecialUnit.New(RadixHelper.UID(iid), data) as UnitEns;

                role.AddReward(iid, classId, 1, magicType);

                LogUtil.LogSpecialUnit(role, unit, role.SpecialUnit.GetCount(classId), 1, logFrom, true);
            }

            return true;
        }

        public static void GainUnit(this Role role, int classId, int quality = 0, int num = 1, bool noRecord = false)
        {
            // Acquisition bookkeeping called by AddUnit, AddPart and AutoDimissUnit. The class id
            // is expected to have a UnitConfig. A quality of 0 means the config's base quality.
            UnitConfig config = UnitConfigCategory.Instance.Get(classId);
            role.Player.GainNewUnit(config);
            role.Player.AfterRefreshUnitQuality(config, quality > 0 ? quality : config.Quality, noRecord);
            // Gaining an orange-or-better unit re-derives the resonance level, but only once the
            // resonance level is already above 1.
            if (QualityExtension.IsQualityGreaterOrEqual(config.Quality, Quality.Orange) && role.ResonanceInfo.UnitLevel > 1) {
                role.RefreshResonateLevel();
            }

            // 单位头像
            int icon = FigureItemConfigCategory.Instance.GetUnitIcon(classId);
            // Grants the unit's head icon when one is configured and not yet owned.
            if (icon > 0 && !role.Profile.HasHeadIcon(icon))
            {
                role.Profile.SetGotHeadIcon(icon);
            }

            // MonsterKilled under the class id counts copies ever gained. Before the first one is
            // recorded, a hero-gain gift push is tried, and unless noRecord is set the world-tree
            // first-unit entry is added.
            if (!role.HasRecord(RecordKey.MonsterKilled, classId))
            {
                GiftPackComponentSystem.TryPushHeroGain(SingleComponent<GiftPackComponent>.Instance, role, classId);

                if (!noRecord)
                {
                    PlayerProfileSystem.AddWorldTreeFirstUnit(role.Profile, config);
                }
            }

            // noRecord suppresses both the count and the first-unit profile entry, so a later gain
            // without noRecord is still treated as the first.
            if (!noRecord)
            {
                role.AddRecord(RecordKey.MonsterKilled, classId, num);
            }
        }

        public static void AutoDimissUnit(this Role role, int unitId, int quality, string logFrom)
        {
            // The dismiss config is looked up by the UnitQuality family base plus quality; with no
            // config nothing happens. Otherwise the unit counts as gained for records and
            // first-gain effects without being stored, and its dismiss coins, dust and unit exp
            // are given instead.
            UnitDismissConfig dismissConfig = UnitDismissConfigCategory.Instance.Get((int)UnitDismissConfig.FamilyType.UnitQuality + quality);
            if (dismissConfig != null)
            {
                role.GainUnit(unitId, 0, 1);
                role.GiveBonus(1017, dismissConfig.DismissCoin, logFrom);
                role.GiveBonus(ItemConstId.Dust, dismissConfig.HeroDust, logFrom);
                role.GiveBonus(ItemConstId.UnitExp, dismissConfig.UnitExp, logFrom);
            }
        }

        public static void RemoveUnit(this Role role, long iid, string logFrom, bool giveBonus = true, bool rollbackHoly = true)
        {
            // Public removal that also removes the unit from saved team presets.
            role.RemoveUnitInternal(iid, logFrom, giveBonus, rollbackHoly, true);
        }

        public static void RemoveUnitWithoutTeamPreset(this Role role, long iid, string logFrom, bool giveBonus = true, bool rollbackHoly = true)
        {
            // Same removal, but saved team presets are left unchanged.
            role.RemoveUnitInternal(iid, logFrom, giveBonus, rollbackHoly, false);
        }

        private static void RemoveUnitInternal(this Role role, long iid, string logFrom, bool giveBonus, bool rollbackHoly, bool cleanTeamPreset)
        {
            // An unknown iid does nothing. GetUnit also searches SpecialUnit, but the final Remove
            // acts on UnitContainer.
            var unit = role.GetUnit(iid);
            if (unit == null)
                return;

            #region 清除队伍的预设记录
            // Only heroes are stored in presets. Each preset's Teams is rebuilt without this iid,
            // with the lambda mapping the removed iid to the unit's class id and anything else to
            // 0. Only a changed preset is written back, with SchemaVersion set to current and
            // Version incremented.
            if (cleanTeamPreset) {
                UnitConfig unitConfig = unit.Config();
                if (unitConfig?.UnitType.IsHero() == true) {
                    var removedUnitIds = new HashSet<long> { iid };
                    foreach (TeamPresetEns team in role.TeamPresets.Values) {
                        List<DData> newTeams = TeamPresetSnapshotService.RemoveUnitReferences(
                            team.Teams,
                            removedUnitIds,
                            out bool changed,
                            value => value == iid ? unit.UnitId : 0);
                        if (changed) {
                            team.Teams = newTeams;
                            team.SchemaVersion = TeamPresetEns.CurrentSchemaVersion;
                            team.Version++;
                        }
                    }
                }
            }
            #endregion 清除队伍的预设记录

            // 下阵
            TeamContainerExtension.TeamDown(role, unit);

            // 清除英雄在防守中的信息
            role.HomeGuardInfo.DownUnit(unit.IID);

            // 死亡净化
            var type = UnitConfigCategory.Instance.GetUnitType(unit.UnitId);
            // Non-part units go through RebirthUnit with giveBonus passed on, then may roll back
            // holy items and awakening.
            if (!type.IsPart())
            {
                role.Player.RebirthUnit(iid, false, true, giveBonus);

                // 净化圣道具(保证最高品的英雄能返回唯一圣道具)
                if (rollbackHoly && QualityExtension.IsQualityGreaterOrEqual(unit.Quality, 44))
                {
                    // For quality 44 and above, the holy item is rolled back only when no other
                    // unit of the same class id has equal or higher quality, so the single holy
                    // item stays while a unit that can still hold it remains.
                    var findSameQualityUnit = false;
                    var sameUnits = role.GetUnitList(unit.UnitId);
                    if (sameUnits.Count > 1)
                    {
                        for (int i = 0; i < sameUnits.Count; i++)
                        {
                            var aid = sameUnits[i];
                            if (aid != iid)
                            {
                                var same = role.GetUnit(aid);
                                if (QualityExtension.IsQualitySmallerOrEqual(unit.Quality, same.Quality))
                                {
                                    findSameQualityUnit = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (!findSameQualityUnit)
                        role.Player.RollbackHolyItem(unit.UnitId, logFrom);
                }

                // Awakening is rolled back for quality 5 and above, as ranked by QualityExtension.
                if (QualityExtension.IsQualityGreaterOrEqual(unit.Quality, 5))
                    role.Player.RollbackAwaken(unit.IID);
            }

            // 大结局剧情关联处理
            if (unit.Linked > 0)
            {
                var link = role.GetUnit(unit.Linked);
                link.Link = 0;
                unit.Link = 0;
            }
            if (unit.Link > 0)
            {
                var link = role.GetUnit(unit.Link);
                link.Linked = 0;
                unit.Link = 0;
            }
            if (unit.SpiritRealmLinked > 0)
            {
                var link = role.GetUnit(unit.SpiritRealmLinked);
                link.SpiritRealmLink = 0;
                unit.SpiritRealmLink = 0;
                if (link != null)
                {
                    link.RefreshSpiritRealmLink();
                    link.RefreshGrow();
                }
            }

            if (unit.SpiritRealmLink > 0)
            {
                var link = role.GetUnit(unit.SpiritRealmLink);
                link.SpiritRealmLinked = 0;
                unit.SpiritRealmLink = 0;
            }

            // Thrones and both emblem slots are taken off before the container entry is removed,
            // while the unit is still reachable by iid.
            role.Player.TakeOffThrone(unit.IID, true);
            role.Player.TakeOffEmblem(unit.EmblemSlot1, unit.IID, true);
            role.Player.TakeOffEmblem(unit.EmblemSlot2, unit.IID, true);

            // Resonance membership is sampled before ResonateUnitDown runs, so the hero resonance
            // is rebuilt after the removal only when this unit was part of it.
            bool rebuildResonance = role.ResonanceInfo.UnitInResonance(iid);

            if (unit.IsNormal())
                role.Player.ResonateUnitDown(iid);
            role.AddExtraMessage(ClientEx.UpdateUnitContainer);

            role.UnitContainer.Remove(RadixHelper.UID(iid));

            // The level limit is refreshed after the entry is gone, so it is computed from the
            // remaining units.
            role.ResonanceInfo.RefreshLevelLimit();

            if (rebuildResonance)
                role.ResonanceInfo.RefreshHeroResonance();


            // The logged count is how many units of this class id remain after the removal.
            LogUtil.LogUnit(role, unit, role.UnitContainer.GetCount(unit.UnitId), 1, logFrom, false);
        }

        public static void RemoveSpecialUnit(this Role role, long iid, string logFrom)
        {
            // Special units only leave their team and the SpecialUnit container; the rebirth,
            // equipment and resonance steps of RemoveUnitInternal do not apply.
            var unit = role.SpecialUnit.GetSpecialUnit(iid);
            if (unit == null)
                return;

            // 下阵
            role.TeamDown(unit);

            role.SpecialUnit.Remove(RadixHelper.UID(iid));

            LogUtil.LogUnit(role, unit, role.SpecialUnit.GetCount(unit.UnitId), 1, logFrom, false);
        }
        #endregion

        #region Item (道具)
        public static void AddChips(this Role role, int classId, int amount, string logFrom, int magicType = 0)
        {
            if (amount <= 0)
                return;

            // 收藏品如果满星，直接兑换钥匙
            ChipType chipType = ItemConfigCategory.Instance.GetChipType(classId);
            // Collection chips from the ruin draw, for a collection already at its MaxStar with
            // AutoDecompose on, never enter the bag. The decompose item is given directly,
            // DItemNum per chip with magicType 1, the chips are listed as CollectionKeyExchange,
            // and the method returns. Every other chip is added as a plain item.
            if (chipType == ChipType.Collection)
            {
                // Maps the chip id back to its collection id, which is both the collection key and
                // the CollectionConfig id.
                var artifactPieceItemId = ItemHelper.GetPieceItemId(classId);
                var artifact = role.Collections.Get(artifactPieceItemId);
                if (logFrom == "遗迹抽奖" && artifact != null)
                {
                    CollectionGrowConfig artifactGrowCfg = CollectionGrowConfigCategory.Instance.Get(artifact.GetQuality());
                    if (artifact.Star >= artifactGrowCfg.MaxStar && role.CollectionStele.AutoDecompose)
                    {
                        CollectionConfig k = CollectionConfigCategory.Instance.Get(artifactPieceItemId);
                        role.GiveBonus(k.DItem, k.DItemNum * amount, "收藏品分解", 1, 0);
                        role.Rewards.Add(classId, amount, (int)RewardInfo.MagicType.CollectionKeyExchange);
                        return;
                    }
                }
                role.AddItem(classId, amount, logFrom, magicType);
            }
            else
            {
                role.AddItem(classId, amount, logFrom, magicType);
            }
        }
        private static bool CheckArtifactFullStar(this Role role, int artifactId)
        {
            // True when the role owns the collection and its star has reached MaxStar in the grow
            // config for its quality. An unowned collection is never full.
            CollectionEns artifact = role.Collections.Get(artifactId);
            if (artifact != null)
            {
                int quality = artifact.GetQuality();
                CollectionGrowConfig artifactGrowCfg = CollectionGrowConfigCategory.Instance.Get(quality);
                if (artifact.Star >= artifactGrowCfg.MaxStar)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool CheckShapeFullStar(this Role role, int itemId)
        {
            // Maps the item to its shape id, then compares the owned shape's star with the
            // config's maximum. An unowned shape is not full.
            var shapeId = ShapesConfigCategory.Instance.GetShape(itemId);
            var shapeEns = role.ShapeContainer.Get(shapeId);
            if (shapeEns != null)
            {
                var config = ShapesConfigCategory.Instance.Get(shapeId);
                return shapeEns.Star >= config.GetMaxStar();
            }

            return false;
        }

        #region 头像、头像框、聊天气泡称号
        public static void AddFigureItem(this Role role, int classId, string logFrom, int magicType = 0, long seed = 0)
        {
            // Dispatches on the figure's ChildType; an unknown id is logged and grants nothing.
            // Head icons and chat frames are granted once, and a repeat only logs a warning with
            // nothing listed. Titles go to AddAppellation and return, because that method lists
            // and logs on its own.
            FigureItemConfig cfg = FigureItemConfigCategory.Instance.Get(classId);
            if (cfg == null)
            {
                Log.Error($"Bad item of {classId} when {nameof(AddFigureItem)}");
                return;
            }
            switch (cfg.ChildType)
            {
                case (int)FigureItemConfig.FigureItemType.Head: //头像
                    {
                        if (role.Profile.HasHeadIcon(classId))
                        {
                            Log.Warning($"重复获得头像：{classId}");
                            return;
                        }
                        role.Profile.SetGotHeadIcon(classId);
                        DA.LogFigure(role.Player, (int)EasyLog.LogFigure.FigureType.Icon, classId, (int)EasyLog.LogFigure.General.Get);
                    }
                    break;
                case (int)FigureItemConfig.FigureItemType.HeadFrame: //头像框
                    {
                        var fc = FigureItemConfigCategory.Instance.Get(classId);
                        // A head frame already owned may be granted again only when it is
                        // time-limited. SetGotHeadFrame receives seed as the expiry, and its
                        // result decides whether anything is logged and listed. A false result
                        // returns with nothing listed.
                        if (role.Profile.HasHeadFrame(classId))
                        {
                            if (fc?.IsTimeLimit() != true)
                            {
                                Log.Warning($"重复获得头像框：{classId}");
                                return;
                            }
                        }
                        bool isNewFrame = role.Profile.SetGotHeadFrame(classId, (int)seed); // seed是过期时间
                        if (isNewFrame)
                        {
                            DA.LogFigure(role.Player, (int)EasyLog.LogFigure.FigureType.Frame, classId, (int)EasyLog.LogFigure.General.Get);
                        }
                        else
                        {
                            return;
                        }
                    }
                    break;
                case (int)FigureItemConfig.FigureItemType.ChatFrame: //聊天气泡
                    {
                        if (role.Profile.HasChatFrame(classId))
                        {
                            Log.Warning($"重复获得聊天气泡：{classId}");
                            return;
                        }
                        role.Profile.SetGotChatFrame(classId);
                        DA.LogFigure(role.Player, (int)EasyLog.LogFigure.FigureType.Bubble, classId, (int)EasyLog.LogFigure.General.Get);
                    }
                    break;
                case (int)FigureItemConfig.FigureItemType.Title: //称号
                    {
                        role.AddAppellation(classId, logFrom, 0, seed);
                    }
                    return;
                default:
                    Log.Error($"Not support of {nameof(FigureItemConfig.FigureItemType)}({cfg.ChildType})");
                    return;
            }
            // Reached only by the head icon, head frame and chat frame branches; titles and
            // unknown types have returned already.
            role.AddReward(classId, 1, magicType);
            LogUtil.LogItem(role, classId, 1, 1, logFrom, true);
        }
        #endregion

        #region 装扮
        public static void AddDressItem(this Role role, int classId, string logFrom, int magicType = 0)
        {
            // An unknown dress id is logged and grants nothing.
            UnitDressConfig cfg = UnitDressConfigCategory.Instance.Get(classId);
            if (cfg == null)
            {
                Log.Error($"The prop does not exist");
                return;
            }
            // Already owned: when ConvItem and ConvNum are set the dress converts to that item
            // with magicType 1, listed as TransSkin unless magicType is 1. Otherwise an error is
            // logged. Both cases log the item with status argument 2 instead of 1 and return.
            if (role.Profile.GetHaveDress(cfg.SaveKey))
            {
                if (cfg.ConvItem > 0 && cfg.ConvNum > 0)
                {
                    role.GiveBonus(cfg.ConvItem, cfg.ConvNum, "转化皮肤", 1);
                    if (magicType != 1)
                    {
                        role.AddReward(classId, 1, (int)RewardInfo.MagicType.TransSkin);
                    }
                }
                else
                {
                    role.LogError($"already own {nameof(UnitDressConfig)} of {classId}");
                }
                LogUtil.LogItem(role, classId, 2, 1, logFrom, true);
                return;
            }

            // A new dress is recorded by its SaveKey, also unlocks the matching head icon if any,
            // and recomputes dress attributes and power before being listed.
            role.Profile.AddDress(cfg.SaveKey);
            int icon = FigureItemConfigCategory.Instance.GetUnitIcon(classId);
            if (icon > 0 && !role.Profile.HasHeadIcon(icon))
            {
                role.Profile.SetGotHeadIcon(icon);
            }
            role.CultivateData.RefreshDressAddtionAttr();
            role.AddExtraMessage(ClientEx.RefreshPowers, (long)PowerType.Dress);
            role.AddReward(classId, 1, magicType);

            LogUtil.LogItem(role, classId, 1, 1, logFrom, true);
        }


        public static bool RecoveryDressItem(this Role role, int removeKey, int unitid)
        {
            // Returns false when the dress key is not owned.
            if (!role.Profile.GetHaveDress(removeKey))
            {
                Log.Error($"玩家{role.Guid}没有皮肤{removeKey}");
                return false;
            }
            // If the unit has any dress set, it is reset to 0, and when that unit is in the role's
            // team its appearance is refreshed. Ownership is then cleared and dress attributes and
            // power are recomputed.
            if (role.Profile.GetDress(unitid) != 0)
            {
                role.Profile.SetDress(unitid, 0);
                var teamEns = role.GetTeam();
                if (teamEns != null)
                {
                    var unitEns = teamEns.GetUnitByUnitId(unitid);
                    if (unitEns != null)
                    {
                        unitEns.RefreshDress();
                    }
                }
            }
            PlayerProfile.HaveDress.Set(role.Profile, removeKey, false);
            role.CultivateData.RefreshDressAddtionAttr();
            role.AddExtraMessage(ClientEx.RefreshPowers, (long)PowerType.Dress);
            Log.Error($"玩家{role.Guid}回收皮肤{removeKey}成功！！！");
            return true;
        }
        #endregion

        #region 获得奖励
        public static void AddAppellation(this Role role, int classId, string logFrom, int magicType = 0, long time = 0, bool rec = true)
        {
            // Rejects ids whose config is missing or is not a Title.
            FigureItemConfig cfg = FigureItemConfigCategory.Instance.Get(classId);
            if (cfg == null || cfg.ChildType != (int)FigureItemConfig.FigureItemType.Title)
            {
                Log.Error($"Bad item of {classId} when {nameof(AddAppellation)}");
                return;
            }

            // With rec set, expired titles are reclaimed first, so an expired copy is already gone
            // before the ownership check below.
            if (rec)
                role.TryRecoveryAppellation();

            // Owned title: a title without a time limit is refused with a warning. For time-limit
            // type 1, a positive time below TimeLimit extends Time by TimeLimit − time. Example:
            // TimeLimit 86400 and time 3600 add 82800.
            AppellationEns ens = role.Appellation.GetEns(cfg.Id);
            if (ens != null)
            {
                if (!cfg.IsTimeLimit())
                {
                    Log.Warning($"重复获得无现时称号：{classId}");
                    return;
                }
                if (cfg.TimeLimitType == 1 && time < cfg.TimeLimit && time > 0)
                {
                    ens.Time += cfg.TimeLimit - (int)time;
                }
            }
            else
            {
                // New title by TimeLimitType. Type 0 is created with no Time. Type 1 expires
                // TimeLimit after DateMgr.Game.Now, shortened by a positive time, and is refused
                // when time is not below a positive TimeLimit. Type 2 takes its expiry from
                // GetTimeLimitValue. Any other type creates nothing but still reaches the listing
                // below.
                switch (cfg.TimeLimitType)
                {
                    case 0:
                        {
                            ens = role.Appellation.New(classId.ToString(), new DData()) as AppellationEns;
                        }
                        break;
                    case 1:
                        {
                            if (time >= cfg.TimeLimit && cfg.TimeLimit > 0)
                            {
                                Log.Error($"Bad item of {classId} when {nameof(AddAppellation)}");
                                return;
                            }
                            ens = role.Appellation.New(classId.ToString(), new DData()) as AppellationEns;

                            if (cfg.TimeLimit > 0)
                            {
                                // Example: Now 1000, TimeLimit 600 and time 100 give Time 1500.
                                // With time 0 the full TimeLimit applies.
                                ens.Time = DateMgr.Game.Now + cfg.TimeLimit - (time > 0 ? (int)time : 0);
                            }
                        }
                        break;
                    case 2:
                        {
                            ens = role.Appellation.New(classId.ToString(), new DData()) as AppellationEns;
                            ens.Time = (int)cfg.GetTimeLimitValue(role.Player);
                        }
                        break;
                    default:
                        break;
                }
            }
            role.AddExtraMessage(ClientEx.UpdateAppellationContainer);
            role.AddReward(classId, 1, magicType);
            LogUtil.LogItem(role, classId, 1, 1, logFrom, true);

        }
        #endregion

        #region 临时资源
        public static void AddFakeItem(this Role role, int classId, int amount, string logFrom, int magicType = 0)
        {
            // Fake items are only listed in the reward list; nothing is stored on the role.
            role.AddReward(classId, amount, magicType);
        }
        #endregion

        //专门用来过滤的地方
        private static int PreAddItem(this Role role, int classId, int amount, string logFrom, int magicType = 0)
        {
            // Filter step before the bag. The result is the amount still to store: 0 means the
            // grant was fully handled elsewhere or refused. An unknown id is logged and refused.
            var idCfg = ItemConfigCategory.Instance.Get(classId);
            if (idCfg == null)
            {
                role.LogError($"Bad item({classId}) to add, please check!!!");
                return 0;
            }
            // An item that is not usable but exists as a box is opened at once through UseBox
            // instead of being stored.
            if (!idCfg.IsUse && BoxConfigCategory.Instance.Exists(classId))
            {
                role.UseBox(classId, amount, logFrom, out _, magicType);
                return 0;
            }

            //素材的特殊存取
            if (classId == ItemConstId.AthenaExp)
            {
                AddAdventureExp(role, amount, logFrom, magicType);
                return 0;
            }

            if (ActivitiesConfigCategory.Instance.ContainsItem(classId))
            {
                role.AddActivityItem(classId, amount, logFrom, magicType);
                return 0;
            }
            if (ThemesConfigCategory.Instance.ContainsItem(classId))
            {
                role.AddThemeItem(classId, amount, logFrom, magicType);
                return 0;
            }
            if (ThemeWeekCardConfigCategory.Instance.ContainsItem(classId))
            {
                role.AddWeekCard(classId, amount, logFrom, magicType);
                return 0;
            }
            if (classId == ItemConstId.CampWarToken || classId == ItemConstId.CampWarAuctionToken)
            {
                // Camp-war tokens go to the camp-war service. When its handler is missing the
                // tokens are dropped and 0 is still returned.
                var campwar = SingleComponent<PlayServiceComponent>.Instance.GetHandler<CampWarServiceProxy>(PlayServiceType.CAMPWAR);
                if (campwar == null)
                    return 0;
                campwar.AddToken(role, classId, amount, logFrom, magicType);
                return 0;
            }
            if (classId == ItemConstId.ZoneCupVoteCoin)
            {
                role.AddZoneCupVoteCoin(amount, logFrom);
                return 0;
            }
            if (classId == ItemConstId.ZoneLegionCupVoteCoin)
            {
                role.AddZoneLegionCupVoteCoin(amount, logFrom);
                return 0;
            }

            // Legion activity is credited, but nothing returns here, so the item also continues to
            // the bag.
            if (classId == ItemConstId.Activity)
            {
                role.AddLegionActive(amount, logFrom);
            }
            // Reward board points are capped at the player's maximum: amount is cut to the room
            // left. Example: max 1000, holding 950, adding 80 stores 50. Holding the max or more
            // gives 0 or less, and AddItem stops.
            if (classId == ItemConstId.RewardBoardPoints)
            {
                var max = role.Player.GetMaxRewardBoardPoints();
                var num = role.GetItemNum(ItemConstId.RewardBoardPoints);
                if (num + amount > max)
                {
                    amount = max - num;
                }
            }
            return amount;
        }

        /// <summary>
        /// 把多个指定道具添加到Role
        /// </summary>
        /// <param name="role">Role</param>
        /// <param name="classId">道具ID</param>
        /// <param name="amount">数量</param>
        /// <param name="logFrom">来源</param>
        public static void AddItem(this Role role, int classId, int amount, string logFrom, int magicType = 0)
        {
            // Checks run in order: amount, review hiding, config, then PreAddItem, which may
            // redirect the grant or shrink the amount.
            if (amount <= 0)
                return;

            if (SingleComponent<ItemHelper>.Instance.HideInReview(role.Player, classId))
            {
                return;
            }

            var config = ItemConfigCategory.Instance.Get(classId);
            if (config == null)
            {
                role.LogError($"Bad item({classId}) to add, please check!!!");
                return;
            }

            amount = role.PreAddItem(classId, amount, logFrom, magicType);
            if (amount <= 0)
                return;

            /* 目前策略：
             * 限制数量=0(默认值)
             * 必须确保背包内的物品总叠加数不高于500
             * 背包满时，物品转到溢出道具页签
             */
            int newItemsCount = 0;
            // Items with a stack limit: existing stacks are topped up to Limit first, new stacks
            // of at most Limit are opened while bag cells remain, and any remainder goes to the
            // overflow bag. NoSpace items ignore the cell count.
            if (config.Limit > 0)
            {
                int limit = config.Limit;
                int remainingAmount = amount;
                var items = role.Items.FindByClassId(classId);
                if (items != null)
                {
                    foreach (ItemEns item in items)
                    {
                        if (item.Amount < limit)
                        {
                            // Example: Limit 99, stacks holding 90 and 99, adding 30: the first
                            // stack takes 9, the second takes none, and 21 are left for a new
                            // stack.
                            int itemFillAmount = Math.Min(remainingAmount, limit - item.Amount);
                            remainingAmount -= itemFillAmount;
                            item.Amount += itemFillAmount;
                            role.AddExtraMessage(ClientEx.UpdateItem, item.IID);
                        }
                        if (remainingAmount <= 0)
                        {
                            break;
                        }
                    }
                }

                if (remainingAmount > 0)
                {
                    // roomCount is the number of free cells; each new stack uses one. NoSpace
                    // items get int.MaxValue, so they never overflow.
                    int roomCount = config.NoSpace ? Int32.MaxValue : ItemHelper.MAX_ITEM_LIMIT - role.GetUsedSpace();

                    while (roomCount > 0)
                    {
                        int delta = Math.Min(remainingAmount, limit);

                        role.Items.Add(role.BuildGUID(),
                            new DData("ClassId", classId, DataKey.Num, delta));

                        roomCount--;

                        remainingAmount -= delta;
                        
                        if (remainingAmount <= 0)
                            break;
                    }

                    if (remainingAmount > 0)
                    {
                        role.AddToOverflowBag(classId, remainingAmount, magicType);
                    }
                }

                // newItemsCount is what went into the bag. Overflowed items are listed separately
                // by AddToOverflowBag with the Mail tag.
                newItemsCount = amount - remainingAmount;
            }
            else
            {
                // Items without a stack limit keep a single stack keyed by the class id. A new
                // stack needs a free cell unless the item is NoSpace; otherwise the whole amount
                // overflows.
                ItemEns item = role.Items.GetItem(classId);
                if (item != null)
                {
                    item.Amount += amount;

                    role.AddExtraMessage(ClientEx.UpdateItem, item.IID);
                    newItemsCount = amount;
                }
                else if (!config.NoSpace && role.GetUsedSpace() >= ItemHelper.MAX_ITEM_LIMIT)
                { 
                    // 背包满，丢溢出背包
                    role.AddToOverflowBag(classId, amount, magicType);
                }
                else
                {
                    role.Items.Add(RadixHelper.UID(classId),
                        new DData("ClassId", classId, DataKey.Num, amount));

                    newItemsCount = amount;
                }
            }

            // Only the bagged amount is listed and logged, together with the new total held.
            if (newItemsCount > 0)
            {
                role.AddReward(classId, newItemsCount, magicType);
                
                LogUtil.LogItem(role, classId, role.GetItemNum(classId), newItemsCount, logFrom, true);
            }
        }

        /// <summary>
        /// 把吧多个装备添加到Role
        /// </summary>
        /// <param name="role">Role</param>
        /// <param name="classId">道具ID</param>
        /// <param name="amount">数量</param>
        /// <param name="logFrom">来源</param>
        public static void AddEquip(this Role role, int classId, int amount, string logFrom, int magicType = 0)
        {
            if (amount <= 0)
                return;

            var config = ItemConfigCategory.Instance.Get(classId);
            if (config == null)
            {
                role.LogError($"Bad equip({classId}) to add, please check!!!");
                return;
            }
            // OwnMaxEquip keeps the highest equip quality ever obtained and is only raised.
            if (config.Quality > role.GetRecord(RecordKey.OwnMaxEquip))
            {
                role.SetRecord(RecordKey.OwnMaxEquip, config.Quality);
            }
            // Gold-or-better equips take one cell each, while lower ones stack on one entry per
            // class id and need one cell in total. When free cells are fewer than needed, as many
            // as fit are created and the rest overflow. Example: 5 gold equips with 3 free cells
            // create 3 and overflow 2.
            int needIndex = config.Quality.IsQualityGreaterOrEqual(Quality.Gold) ? amount : 1;
            int cellRemain = ItemHelper.MAX_ITEM_LIMIT - role.GetUsedSpace();
            if (cellRemain < needIndex)
            {
                int actAdd = System.Math.Max(cellRemain, 0);
                role.AddToOverflowBag(classId, amount - actAdd, magicType);
                amount = actAdd;
            }
            if (amount > 0)
            {
                Quality quality = ItemConfigCategory.Instance.GetItemQuality(classId);
                for (int i = 0; i < amount; i++)
                {
                    EquipEns equipInfo;
                    // Gold-or-better equips each get their own instance with a generated id and
                    // level 1; lower ones stack through AddBagEquip.
                    if (quality.IsGreaterOrEqual(Quality.Gold))
                    {
                        long guid = IdGenerater.GenerateId();
                        equipInfo = role.Equips.New(RadixHelper.UID(guid), new DData("ClassId", classId, DataKey.Num, 1, DataKey.Level, 1)) as EquipEns;
                    }
                    else
                    {
                        equipInfo = role.AddBagEquip(classId, false);
                    }
                    if (magicType != 1)
                    {
                        role.Rewards.Add(equipInfo.IID, equipInfo.ClassId, 1, magicType);
                    }
                    // Equips from synthesis sources are logged with the EquipCompose open way, and
                    // all others as Other.
                    if (logFrom == "装备合成" || logFrom == "装备一键合成")
                    {
                        LogUtil.LogEquip(role, equipInfo, role.Equips.GetCount(classId), 1, logFrom, (int)EasyLog.LogEquip.OpenWayType.EquipCompose, true);
                    }
                    else
                    {
                        LogUtil.LogEquip(role, equipInfo, role.Equips.GetCount(classId), 1, logFrom, (int)EasyLog.LogEquip.OpenWayType.Other, true);
                    }
                }

                // The daily task 1120 record counts only gold-or-better equips, while the quality
                // total record counts every equip added.
                if (config.Quality.IsQualityGreaterOrEqual(Quality.Gold))
                {
                    role.AddTaskRecord(TaskPoolIdDefine.DailyTask_Task_1120, amount);
                }

                role.AddRecord(RecordKey.TypeAndQualityEquipTotal, config.Quality, amount);

                role.RefreshTaskProg(TaskPoolIdDefine.EveningWind_Task_1050);
            }
        }

        public static EquipEns AddBagEquip(this Role role, int classId, bool isLock = false)
        {
            // Stackable equip entry keyed by the class id: an existing entry gains 1, otherwise it
            // is created with amount 1.
            string iid = RadixHelper.UID(classId);
            EquipEns equipInfo;
            if (role.Equips.Contains(iid))
            {
                equipInfo = role.Equips.Get(classId);
                equipInfo.Amount++;
            }
            else
            {
                equipInfo = role.Equips.New(iid, new DData("ClassId", classId, DataKey.Num, 1)) as EquipEns;
            }

            // Lock is only set when isLock is true; a false argument leaves an existing lock in
            // place.
            if (isLock)
            {
                equipInfo.Lock = isLock;
            }


            return equipInfo;
        }

        /// <summary>
        /// 给玩家随机添加若干类物品
        /// </summary>
        /// <param name="role">Role</param>
        /// <param name="classId">道具ID</param>
        /// <param name="amount">数量</param>
        /// <param name="from">来源</param>
        public static void AddRandomItem(this Role role, int classId, int amount, string from, int magicType = 0)
        {
            if (amount <= 0)
                return;

            // An unknown id is logged and nothing is rolled.
            var config = ItemConfigCategory.Instance.Get(classId);
            if (config == null)
            {
                role.LogError($"Bad random item({classId}) to add, please check!!!");
                return;
            }

            var unlcokQimingSlot = role.IsSlotUnlock(UnlockCondition.UnlockQimingSlot);

            // Rolls the item's random contents for amount uses, passing whether the Qiming slot is
            // unlocked, then grants each resulting class id and count through the full dispatcher.
            // A null result grants nothing.
            var dict = ItemConfigCategory.Instance.GetRandomItems(config, amount, null, unlcokQimingSlot);
            if (dict != null)
            {
                foreach (var kv in dict)
                {
                    role.AddItemByClassId(kv.Key, kv.Value, from, magicType: magicType);
                }
            }
        }

        public static void AddShape(this Role role, int classId, int amount, string from, int magicType = 0)
        {
            // Before UnlockShape, shapes are kept as plain items.
            if (PlayerExtension.IsUnlock(role.Player, UnlockCondition.UnlockShape))
            {
                var shapeConfig = ShapesConfigCategory.Instance.GetConfig(classId);
                // After the unlock, an unowned shape is unlocked once and listed with the full
                // amount.
                if (!role.ShapeContainer.IsShapeUnlock(shapeConfig.Id))
                {
                    role.ShapeContainer.AddItemShape(classId);
                    role.AddReward(classId, amount, magicType);
                }
                else
                {

                    // An owned shape turns into pieces: the quality's compose number for each
                    // copy. A quality with no ShapeChipConfig is logged and grants nothing.
                    // Example: 2 copies with a compose number of 10 give 20 pieces.
                    var pieceId = ItemHelper.GetPieceId(classId);
                    var quality = (int)ItemConfigCategory.Instance.GetItemQuality(classId);

                    ShapeChipConfig pieceCfg = ShapeChipConfigCategory.Instance.Get(quality);
                    if (pieceCfg == null)
                    {
                        Log.Error($"尝试使用不存在的品质形态: {classId}---{quality}！");
                        return;
                    }
                    amount = pieceCfg.GetComposeNum() * amount;
                    role.AddItem(pieceId, amount, from, magicType);
                }
            }
            else
            {
                role.AddItem(classId, amount, from, magicType);
            }
        }

        public static void AddEmblem(this Role role, long seed, int classId, int amount, string from, int magicType = 0)
        {
            // A non-positive amount or an unknown id grants nothing.
            if (amount <= 0)
                return;

            var config = ItemConfigCategory.Instance.Get(classId);
            if (config == null)
            {
                role.LogError($"Bad Emblem({classId}) to add, please check!!!");
                return;
            }

            {
                // Each copy first checks bag capacity. On the first failure the current and all
                // remaining copies go to the overflow bag with the seed, and the method stops.
                for (int i = 0; i < amount; i++)
                {
                    // 檢查背包數量
                    if (!PlayerExtension.CheckBagAmount(role.Player, classId, 1))
                    {
                        role.AddToOverflowBag(seed, classId, amount - i, magicType);
                        return;
                    }

                    EmblemEns emblemInfo = null;
                    string itemName = "纹章";
                    EmblemConfig eConfig = EmblemConfigCategory.Instance.GetConfig(classId);
                    var emblemType = eConfig.EmblemType;
                    // wz emblems are always new instances, under the seed as iid when one is
                    // given, and Generate fills them. sh emblems stack by id and are handled
                    // below.
                    switch (emblemType)
                    {
                        case EmblemType.wz: //纹章
                            {
                                string iid = RadixHelper.UID(seed > 0 ? seed : IdGenerater.GenerateId());
                                emblemInfo = role.Emblems.New(iid, new DData("ClassId", classId, DataKey.Num, 1)) as EmblemEns;
                                emblemInfo.Generate();
                            }
                            break;
                        case EmblemType.sh: //圣痕
                            {
                                itemName = "圣痕";
                                long emblemId = 0;
                                int emblemConfigId = 0;
                                int newSubKey = 0;
                                // A class id of at least 100000 is used as the sh key itself.
                                // Otherwise the key is built from the class id and a sub key taken
                                // from the seed, or from a randomly chosen skill id when there is
                                // no seed.
                                if (classId >= 100000)
                                {
                                    emblemConfigId = classId;
                                    newSubKey = EmblemEnsExtension.GetSubKey(classId);
                                    emblemId = classId;
                                }
                                else
                                {
                                    newSubKey = seed > 0 ? EmblemEnsExtension.GetSubKey(seed) : EmblemSkillConfigCategory.Instance.GetRandomSkill(0).Id;
                                    emblemConfigId = EmblemEnsExtension.BuildKey(classId, newSubKey);
                                    emblemId = seed > 0 ? seed : emblemConfigId;
                                }

                                // An existing sh entry gains 1. A new one is created with its
                                // skill at eConfig.SkillLv.
                                emblemInfo = role.Emblems.Get(emblemId);
                                if (emblemInfo == null)
                                {
                                    emblemInfo = role.Emblems.New(RadixHelper.UID(emblemId), new DData("ClassId", emblemConfigId, DataKey.Num, 1)) as EmblemEns;
                                    emblemInfo.AddSkill(0, newSubKey, eConfig.SkillLv);
                                }
                                else
                                {
                                    emblemInfo.Amount += 1;
                                }
                            }
                            break;
                    }

                    // Listed under the emblem's own iid and class id; for sh this is the built
                    // key, not the class id passed in.
                    if (magicType != 1)
                    {
                        role.Rewards.Add(emblemInfo.IID, emblemInfo.ClassId, 1, magicType);
                    }

                    role.AddRecord(RecordKey.EmblemTotal, emblemInfo.ClassId, 1);

                    DA.LogEmblem(role.Player, seed > 0 ? (int)EmblemLog.LogEmblem.EmblemGetType.SlotGet : (int)EmblemLog.LogEmblem.EmblemGetType.Get, emblemInfo.ClassId, emblemInfo.Index, emblemInfo.GetQuality(), 0, emblemInfo.Level, 0, role.Profile.EmblemValue, null, emblemInfo.GetLogSkills(), from, itemName);
                    Log_Emblem.Track(role, emblemInfo.ClassId, emblemInfo.Level, emblemInfo.Amount, (int)EmblemLog.LogEmblem.GetType.get, from);

                }
            }
        }

        private static void AddItemByClassId(this Role role, int classId, int amount, string from, int magicType = 0, long seed = 0)
        {
            // Grants by class id. Config tables are checked in a fixed order (collection, throne,
            // unit, figure, relic, engram forge), then the ItemConfig's type picks the adder. When
            // an id appears in several tables, the first match wins, so the order decides the
            // result.
            if (amount <= 0)
                return;

            // 收藏品
            if (CollectionConfigCategory.Instance.Contains(classId))
            {
                role.AddCollection(classId, amount, from, magicType);
                return;
            }

            // 契物
            if (ThroneConfigCategory.Instance.Contains(classId))
            {
                role.AddThrone(classId, amount, from, magicType);
                return;
            }

            // 单位
            if (UnitConfigCategory.Instance.Contains(classId))
            {
                // For units, seed is passed through as the quality argument.
                role.AddUnit(classId, amount, from, magicType, (int)seed, 0, false, level: 0);
                return;
            }

            // 头像，头像框，聊天气泡，称号
            if (FigureItemConfigCategory.Instance.Contains(classId))
            {
                role.AddFigureItem(classId, from, magicType, seed);
                return;
            }

            // 至宝
            if (RelicConfigCategory.Instance.Contains(classId))
            {
                role.AddRelic(classId, amount, from, magicType);
                return;
            }

            // 图纸（铸造）
            if (EngramForgeItemConfigCategory.Instance.Contains(classId))
            {
                role.AddEngramForge(seed, classId, amount, from, magicType);
                return;
            }

            ItemConfig config = ItemConfigCategory.Instance.Get(classId);
            // Ids with no ItemConfig are treated as type Currency for the checks below.
            var type = config?.ItemType ?? ItemType.Currency;
            // 物品类
            if (ItemType.Part.Is(type))
            {
                // Parts are added at the item's configured quality with upDataPower set, so part
                // attributes and power are refreshed.
                if (config != null)
                    role.AddPart(classId, from, config.Quality, amount, magicType, 0, true, 0);
                return;
            }
            // Avatar items whose child type is head clothing are dresses and go to AddDressItem.
            if (config != null && (int)config.ItemType == (int)EasyLog.LogItem.ItemType.Avatar && config.ChildType == (int)EasyLog.LogAvatar.ClothesType.Head)
            {
                role.AddDressItem(classId, from, magicType);
                return;
            }
            // 资源类
            if (ItemType.Fake.Is(type))
            {
                role.AddFakeItem(classId, amount, from, magicType);
                return;
            }

            // 装备碎片
            if (ItemType.Chip.Is(type))
            {
                AddChips(role, classId, amount, from, magicType);
                return;
            }

            if (ItemType.Shape.Is(type))
            {
                role.AddShape(classId, amount, from, magicType);
                return;
            }

            if (ItemType.Emblem.Is(type))
            {
                role.AddEmblem(seed, classId, amount, from, magicType);
                return;
            }

            // 货币类
            if (ItemType.Diamond.Is(type))
            {
                role.AddDiamond(amount, from, magicType);
                return;
            }
            if (ItemType.Gold.Is(type))
            {
                role.AddGold(amount, from, magicType);
                return;
            }
            if (ItemType.Voucher.Is(type))
            {
                role.AddVoucher(amount, from, magicType);
                return;
            }
            if (ItemType.Exp.Is(type))
            {
                role.AddExp(amount, from, magicType);
                return;
            }
            if (ItemType.UnitExp.Is(type))
            {
                role.AddUnitExp(amount, from, magicType);
                return;
            }

            if (ItemType.Equip.Is(type))
            {
                role.AddEquip(classId, amount, from, magicType);
                return;
            }

            // Gift-like types that are not usable items are rolled as random content at once.
            // Usable ones fall through and stay in the bag as items.
            if ((ItemType.Material |
                  ItemType.SlotUpgrade |
                  ItemType.UnionSkin |
                  ItemType.ItemGift |
                  ItemType.GeniusStore |
                  ItemType.Hundred).Is(type))
            {
                if (config == null || !config.IsUse)
                {
                    // 随机礼包
                    role.AddRandomItem(classId, amount, from, magicType: magicType);
                    return;
                }
            }

            // Anything not matched above goes to the bag through AddItem and its PreAddItem
            // filter.
            role.AddItem(classId, amount, from, magicType);
        }

        /// <summary>
        /// 把物品塞入溢出道具中
        /// </summary>
        /// <param name="role"></param>
        /// <param name="classId">物品classId</param>
        private static void AddToOverflowBag(this Role role,  int classId, int count, int magicType)
        {
            // Overflow without an instance id.
            role.AddToOverflowBag(0, classId, count, magicType);
        }

        /// <summary>
        /// 把物品塞入溢出道具中
        /// </summary>
        /// <param name="role"></param>
        /// <param name="iid">道具IID</param>
        /// <param name="classId">物品classId</param>
        private static void AddToOverflowBag(this Role role, long iid, int classId, int count, int magicType)
        {
            // With a positive iid the overflow entry keeps it, as when AddEmblem passes its seed.
            // Either way the overflow is listed tagged Mail unless magicType is 1.
            if (iid > 0)
            {
                role.OverflowItems.Add(iid, classId, count, 0);
                if (magicType != 1)
                {
                    role.Rewards.Add(iid, classId, count, (int)RewardInfo.MagicType.Mail);
                }
            }
            else
            {
                role.OverflowItems.Add(classId, count, 0);
                if (magicType != 1)
                {
                    role.Rewards.Add(classId, count, (int)RewardInfo.MagicType.Mail);
                }
            }
        }

        #region 发送奖励
        public static bool SendBonus(this Role role, BonusInfo bonus, string title, string content, string from, string logFrom, int magicType = 0)
        {
            // A non-null CheckBonus result means the bag cannot take the bonus. The whole bonus is
            // then mailed instead of partly granted, and false is returned. True means it was
            // granted directly.
            var warn = role.CheckBonus(bonus);
            if (warn != null)
            {
                MailComponentSystem.Post(Mail.Personal.Create(title, content, from).SetAttach(bonus, logFrom), role.Guid);

                // Listing and the notice are skipped for magicType 1. A mail data error code is
                // shown as itself, and any other warning as Mail_BagFull.
                if (magicType != 1)
                {
                    role.AddReward(bonus, (int)RewardInfo.MagicType.Mail);
                    role.Player.Notice(warn != SmartCode.MailDataErrorCode ? "Mail_BagFull" : SmartCode.MailDataErrorCode);
                }

                return false;
            }

            role.GiveBonus(bonus, logFrom, magicType);

            return true;
        }

        public static bool SendBonus(this Role role, IList<BonusInfo> bonus, string title, string content, string from, string logFrom, int magicType = 0)
        {
            // Same as the single-bonus overload, checked and mailed as one set: either every entry
            // is granted or the whole list is mailed.
            var warn = role.CheckBonus(bonus);
            if (warn != null)
            {
                MailComponentSystem.Post(Mail.Personal.Create(title, content, from).SetAttach(bonus, logFrom), role.Guid);

                if (magicType != 1)
                {
                    foreach (var b in bonus)
                    {
                        role.AddReward(b, (int)RewardInfo.MagicType.Mail);
                    }

                    role.Player.Notice(warn != SmartCode.MailDataErrorCode ? "Mail_BagFull" : SmartCode.MailDataErrorCode);
                }

                return false;
            }

            role.GiveBonus(bonus, logFrom, magicType);

            return true;
        }
        #endregion
        #region 获得道具
        public static void GiveBonus(this Role role, BonusInfo bonusInfo, string logFrom, int magicType = 0, long seed = 0)
        {
            // Routes by the bonus type first, using its class id, amount and the given seed.
            role.GiveBonus(bonusInfo.Type, bonusInfo.ClassId, bonusInfo.Amount, logFrom, magicType, seed);
        }

        public static void GiveBonus(this Role role, IList<BonusInfo> bonusInfos, string logFrom, int magicType = 0)
        {
            if (bonusInfos != null)
            {
                foreach (var bonus in bonusInfos)
                {
                    // Each entry passes its own Seed. A null list grants nothing.
                    role.GiveBonus(bonus.Type, bonus.ClassId, bonus.Amount, logFrom, magicType, bonus.Seed);
                }
            }
        }

        public static void GiveBonus(this Role role, RewardInfo reward, string logFrom, int magicType = 0, long seed = 0)
        {
            // The four currencies go to their long-valued adders with the reward's own Magic; the
            // magicType argument is not used.
            switch (reward.Id)
            {
                case ItemConstId.Gold:
                    role.AddGold(reward.Num, logFrom, reward.Magic);
                    break;
                case ItemConstId.UnitExp:
                    role.AddUnitExp(reward.Num, logFrom, reward.Magic);
                    break;
                case ItemConstId.Exp:
                    role.AddExp(reward.Num, logFrom, reward.Magic);
                    break;
                case ItemConstId.Diamond:
                    role.AddDiamond(reward.Num, logFrom, reward.Magic);
                    break;
                default:
                    // Other ids are converted with Convert.ToInt32, which throws OverflowException
                    // for values outside int, and dispatched by class id with reward.Magic.
                    var amount = Convert.ToInt32(reward.Num);
                    role.GiveBonus(reward.Id, amount, logFrom, reward.Magic, seed);
                    break;
            }
        }

        /// <summary>
        /// Gives the base Rewards, then ExtRewards. Each entry's own Magic decides listing. A null
        /// argument or empty maps grant nothing.
        /// </summary>
        public static void GiveBonus(this Role role, RewardInfos rewards, string logFrom, int magicType = 0)
        {
            if (rewards != null)
            {
                if (rewards.Rewards?.Count > 0)
                {
                    foreach (var reward in rewards.Rewards.Values)
                    {
                        role.GiveBonus(reward, logFrom);
                    }
                }

                if (rewards.ExtRewards?.Count > 0)
                {
                    foreach (var reward in rewards.ExtRewards.Values)
                    {
                        role.GiveBonus(reward, logFrom);
                    }
                }
            }
        }

        public static void GiveBonus(this Role role, int classId, int amount, string logFrom, int magicType = 0, long seed = 0)
        {
            // Grant by class id through the central dispatcher.
            role.AddItemByClassId(classId, amount, logFrom, magicType, seed);
        }

        public static void GiveBonus(this Role role, ItemType type, int amount, string logFrom, int magicType = 0)
        {
            // Finds the class id that stands for the type, then uses the typed overload.
            int classId = ItemConfigCategory.Instance.ItemType2ID(type);
            role.GiveBonus(type, classId, amount, logFrom, magicType);
        }

        public static void GiveBonus(this Role role, ItemType type, int classId, int amount, string logFrom, int magicType = 0, long seed = 0)
        {
            // Type-first dispatch: known types call their adder directly, and SetFigure picks a
            // dress for head-clothing items and a figure otherwise. Any other type falls back to
            // the class-id dispatcher.
            switch (type)
            {
                case ItemType.Diamond:
                    role.AddDiamond(amount, logFrom, magicType);
                    break;
                case ItemType.Gold:
                    role.AddGold(amount, logFrom, magicType);
                    break;
                case ItemType.UnitExp:
                    role.AddUnitExp(amount, logFrom, magicType);
                    break;
                case ItemType.Voucher:
                    role.AddVoucher(amount, logFrom, magicType);
                    break;
                case ItemType.Exp:
                    role.AddExp(amount, logFrom, magicType);
                    break;
                case ItemType.Collection:
                    role.AddCollection(classId, amount, logFrom, magicType);
                    break;
                case ItemType.Thrones:
                    role.AddThrone(classId, amount, logFrom, magicType);
                    break;
                case ItemType.Unit:
                    role.AddUnit(classId, amount, logFrom, magicType, (int)seed);
                    break;
                case ItemType.Equip:
                    role.AddEquip(classId, amount, logFrom, magicType);
                    break;
                case ItemType.SetFigure:
                    // An item with no ItemConfig is treated as a figure.
                    ItemConfig conf = ItemConfigCategory.Instance.Get(classId);
                    if (conf == null || conf.ChildType != (int)EasyLog.LogAvatar.ClothesType.Head)
                    {
                        role.AddFigureItem(classId, logFrom, magicType, seed);
                    }
                    else
                    {
                        if (conf.ChildType == (int)EasyLog.LogAvatar.ClothesType.Head)
                        {
                            role.AddDressItem(classId, logFrom, magicType);
                        }
                    }
                    break;
                case ItemType.Fake:
                    role.AddFakeItem(classId, amount, logFrom, magicType);
                    break;
                case ItemType.Relic:
                    role.AddRelic(classId, amount, logFrom, magicType);
                    break;
                default:
                    role.AddItemByClassId(classId, amount, logFrom, magicType, seed);
                    break;
            }
        }

        #endregion

        #region 宝箱
        /// <summary>
        /// 使用宝箱
        /// </summary>
        /// <param name="role"></param>
        /// <param name="id">道具ID</param>
        /// <param name="amount">数量</param>
        /// <param name="logFrom">来源</param>
        /// <param name="rewardDict">输出奖励集合</param>
        public static int UseBox(this Role role, int id, int amount, string logFrom, out Dictionary<int, int> rewardDict, int magicType = 0, bool needUseLimit = false)
        {
            // Returns how many boxes were opened and fills rewardDict with class id to total
            // amount. A non-positive amount opens none and gives a null dictionary.
            if (amount <= 0)
            {
                rewardDict = null;
                return 0;
            }
            BoxGroupConfig box = BoxConfigCategory.Instance.GetConfig(id);
            switch (box.BoxType)
            {
                // These four types share the weighted random path.
                case BoxType.Poolbox:
                case BoxType.Indeterminatebox:
                case BoxType.ZeroPointBox: // 如果一次性0点礼包不用同一道具
                case BoxType.ResetRandomBox: // 限时宝箱
                    return role.UseRandomBox(id, amount, logFrom, out rewardDict, magicType, needUseLimit);
                case BoxType.Obtainbox:
                    return role.UseObtainBox(id, amount, logFrom, out rewardDict, magicType, needUseLimit);
                // Time boxes report the full amount as opened and give no reward dictionary.
                case BoxType.FX_Coupon:
                case BoxType.EngramForge:
                    rewardDict = null;
                    role.UseTimeBox(id, amount, logFrom, magicType);
                    return amount;
                default:
                    Log.Error($"宝箱【{id}】使用错误，不存在该类型");
                    rewardDict = null;
                    return 0;
            }
        }

        private static int UseRandomBox(this Role role, int id, int amount, string logFrom,
            out Dictionary<int, int> rewardDict, int magicType = 0, bool needUseLimit = false)
        {
            // Opens random boxes in slices. baseCount is how many picks one box makes
            // (config.Count, at least 1).
            rewardDict = new Dictionary<int, int>();

            BoxGroupConfig config = BoxConfigCategory.Instance.GetConfig(id);
            int baseCount = 1;
            if (config != null && config.Count > 0)
                baseCount = config.Count;

            // Pooled list; it must be released on every exit, as both return paths below do.
            var weightList = Pools.GetList<int>();

            var items = config.GetItems();

            bool needRandomLimit = false;
            // Creates the per-role limited-drop record on first use, so weights and the cooldown
            // writes below can rely on it.
            if (role.DrawInfo.BoxRandomRecord == null)
                role.DrawInfo.BoxRandomRecord = new DData();
            // Initial weights, with the cooldown step capped at 10 boxes.
            role.GetRandomBoxWeights(items, weightList, ref needRandomLimit, true, Math.Min(amount, 10));

            int useAmount = 0;
            int lastUsedCapacity = 0;
            int sliceCount = amount;
            while (useAmount < amount)
            {
                // With needUseLimit, opening stops as soon as the bag is full, and slice sizes
                // follow the free cells.
                if (needUseLimit)
                {
                    int usedSpace = role.GetUsedSpace();
                    if (usedSpace >= ItemHelper.MAX_ITEM_LIMIT)
                    { 
                        // 背包满了
                        break;
                    }

                    if (needRandomLimit)
                    {
                        sliceCount = Math.Min(amount - useAmount, 10);
                        lastUsedCapacity = usedSpace;
                    }

                    // When used space has grown since the last slice, the next slice is sized to
                    // fit: ceil(free cells / baseCount), capped by the boxes left. Example: limit
                    // 500, used 480, baseCount 3 gives ceil(20/3) = 7 boxes. Otherwise the slice
                    // doubles, capped by the boxes left.
                    if (lastUsedCapacity < usedSpace) // 切分多抽区间，比如满格的时候要避免抽到超出槽位上限的物品
                    {
                        // ceil(空槽位数 / 抽成的ItemClass种数)
                        sliceCount = Math.Min(amount - useAmount, (int)Math.Ceiling((float)(ItemHelper.MAX_ITEM_LIMIT - usedSpace) / baseCount));
                        lastUsedCapacity = usedSpace;
                    }
                    else // 随机种数太多，sliceCount降低导致多次抽卡，所以加大sliceCount
                    {
                        sliceCount = Math.Min(amount - useAmount, sliceCount * 2);
                    }
                }
                else if (needRandomLimit)
                {
                    // Without the bag limit, boxes with limited drops are opened at most 10 at a
                    // time, so weights can be recomputed between slices.
                    sliceCount = Math.Min(amount - useAmount, 10);
                }


                // Picks sliceCount × baseCount times by weight. Each result pairs an item index
                // with how often it was picked, and that count is multiplied by the item's Amount.
                // A null result logs, releases the list and returns 0, even when earlier slices
                // were already granted.
                var rIndex = RandomX.I.SelectMulti(weightList, sliceCount * baseCount);
                if (rIndex == null)
                {
                    role.LogError($"Can't random select box item of {id}");
                    Pools.Release(weightList);
                    return 0;
                }

                foreach (KeyValuePair<int, int> result in rIndex)
                {
                    var mType = magicType;
                    BoxConfig info = items[result.Key];
                    int classId = info.ClassId;
                    int amo = info.Amount * result.Value;
                    rewardDict.AddValue(classId, amo);

                    role.GiveBonus(classId, amo, logFrom, mType, info.Seed);

                    // A drawn limited item stores its RandomLimit under its record id. That makes
                    // its weight 0 until GetRandomBoxWeights counts the record back down.
                    if (info.RandomLimit != 0)
                        role.DrawInfo.BoxRandomRecord.SetInt(info.RandomRecordId.ToString(), info.RandomLimit);

                    // 传闻
                    if (info.Broadcast)
                    {
                        // Items flagged Broadcast announce the draw with the role's name, item and
                        // amount.
                        Api.Horn.SendDist(HornType.RandomBox, role.Name, info.Type, info.ClassId, amo);
                    }
                }


                // sliceCount never exceeds the boxes left, so useAmount ends at amount unless the
                // bag fills first.
                useAmount += sliceCount;

                // Weights are recomputed only when limited drops exist and boxes remain, so
                // cooldowns set in this slice apply to the next.
                if (needRandomLimit && useAmount < amount)
                {
                    role.GetRandomBoxWeights(items, weightList, ref needRandomLimit, true, Math.Min(amount - useAmount, 10));
                }
            }

            Pools.Release(weightList);

            return useAmount;
        }

        public static void GetRandomBoxWeights(this Role role, List<BoxConfig> items, List<int> weights, ref bool needRandomLimit, bool needRecord, int stepUse)
        {
            // Fills weights in parallel with items (same index), using 0 for entries that must not
            // be drawn.
            weights.Clear();

            // Until the Qiming slot is unlocked, Charger units and ids with no item config cannot
            // be drawn.
            var needHeroCheck = !role.IsSlotUnlock(UnlockCondition.UnlockQimingSlot);
            foreach (var item in items)
            {
                if (needHeroCheck)
                {
                    var config = ItemConfigCategory.Instance.Get(item.ClassId);
                    if (config == null || config.UnitType == UnitType.Charger)
                    {
                        weights.Add(0);
                        continue;
                    }
                }

                if (SingleComponent<ItemHelper>.Instance.HideInReview(role.Player, item.ClassId))
                {
                    weights.Add(0);
                    continue;
                }

                // needRandomLimit is set once any limited item appears, which switches
                // UseRandomBox to slices of at most 10 boxes.
                if (item.RandomLimit != 0)
                {
                    var recordValue = role.DrawInfo.BoxRandomRecord.QueryInt(item.RandomRecordId.ToString(), 0);
                    if (!needRandomLimit)
                        needRandomLimit = true;

                    // A positive record means the item is cooling down: its weight is 0, and with
                    // needRecord the record drops by stepUse. Example: record 25 with stepUse 10
                    // leaves 15. The item becomes drawable again once the record is no longer
                    // positive.
                    if (recordValue > 0)
                    {
                        weights.Add(0);
                        if (!needRecord)
                            continue;
                        role.DrawInfo.BoxRandomRecord.SetInt(item.RandomRecordId.ToString(), recordValue - stepUse);
                        role.DrawInfo.BoxRandomRecord = role.DrawInfo.BoxRandomRecord;
                        continue;
                    }
                }
                weights.Add(item.Weight);
            }
        }

        private static int UseObtainBox(this Role role, int id, int amount, string logFrom, out Dictionary<int, int> rewardDict, int magicType = 0, bool needUseLimit = false)
        {
            // Gives every box item, Amount × sliceCount × count, for each slice.
            rewardDict = new Dictionary<int, int>();

            BoxGroupConfig config = BoxConfigCategory.Instance.GetConfig(id);

            int count = 1;
            if (config != null && config.Count > 0)
                count = config.Count;

            var items = config.GetItems();

            int useAmount = 0;
            int lastUsedCapacity = 0;
            int sliceCount = amount;
            while (useAmount < amount)
            {
                if (needUseLimit)
                {
                    int usedSpace = role.GetUsedSpace();
                    if (usedSpace >= ItemHelper.MAX_ITEM_LIMIT)
                    {
                        // 背包满了
                        break;
                    }

                    // Same free-cell slicing as UseRandomBox, but divided by the number of items,
                    // since each box yields all of them. Example: 3 items, 10 free cells gives
                    // slices of ceil(10/3) = 4 boxes.
                    if (lastUsedCapacity < usedSpace) // 切分多抽区间，比如满格的时候要避免抽到超出槽位上限的物品
                    {
                        // ceil(空槽位数 / 抽成的ItemClass种数)
                        sliceCount = Math.Min(amount - useAmount, (int)Math.Ceiling((float)(ItemHelper.MAX_ITEM_LIMIT - usedSpace) / items.Count));
                        lastUsedCapacity = usedSpace;
                    }
                    else // 随机种数太多，sliceCount降低导致多次抽卡，所以加大sliceCount
                    {
                        sliceCount = Math.Min(amount - useAmount, sliceCount * 2);
                    }
                }

                // Example: an item with Amount 2, count 1 and a slice of 5 boxes gives 10 of that
                // item.
                foreach (BoxConfig info in items)
                {
                    int classId = info.ClassId;
                    int amo = info.Amount * sliceCount * count;
                    rewardDict.AddValue(classId, amo);

                    role.GiveBonus(classId, amo, logFrom, magicType, info.Seed);
                }

                useAmount += sliceCount;
            }

            return useAmount;
        }

        private static void UseTimeBox(this Role role, int id, int amount, string logFrom, int magicType = 0)
        {
            // Each box item maps to a Player box method, scaled by amount. Ids other than the five
            // handled are ignored. Coin boxes also pass whether this is an FX_Coupon box.
            BoxGroupConfig config = BoxConfigCategory.Instance.GetConfig(id);
            var items = config.GetItems();
            foreach (BoxConfig info in items)
            {
                int classId = info.ClassId;
                switch (classId)
                {
                    case ItemConstId.Gold:
                        role.Player.UseCoinBox(info.Amount * amount, config.BoxType.Is(BoxType.FX_Coupon));
                        break;
                    case ItemConstId.UnitExp:
                        role.Player.UseUnitExpBox(info.Amount * amount);
                        break;
                    case ItemConstId.Dust:
                        role.Player.UseDustBox(info.Amount * amount);
                        break;
                    case ItemConstId.Exp:
                        role.Player.UseExpBox(info.Amount * amount);
                        break;
                    // ResidentEngram is granted directly as Amount × amount × 60.
                    case ItemConstId.ResidentEngram:
                        role.Player.GiveBonus(classId, info.Amount * amount * 60, "打开宝箱");
                        break;
                }
            }
        }
        #endregion

        #region 消费道具
        public static void CostItem(this Role role, int classId, int amount, string logFrom, bool addThemeProg = true)
        {
            // Spends by class id; non-positive amounts do nothing. Currencies go to their Use
            // methods, with no theme progress and no item log.
            if (amount <= 0)
                return;

            switch (classId)
            {
                case ItemConstId.Gold: // 金币
                    role.UseGold(amount, logFrom);
                    break;
                case ItemConstId.Diamond: // 钻石
                    role.UseDiamond(amount, logFrom);
                    break;
                case ItemConstId.UnitExp: // 英雄经验
                    role.UseUnitExp(amount, logFrom);
                    break;
                default:
                    // A shortfall is only logged with the missing count; whatever CostItem removed
                    // stays removed.
                    var excessNum = role.Items.CostItem(classId, amount);
                    if (excessNum > 0)
                    {
                        role.LogError($"使用道具{classId}数量不足，缺{excessNum}个");
                    }

                    // Theme CostItem progress counts the requested amount, unless addThemeProg is
                    // false.
                    if (addThemeProg)
                    {
                        role.AddThemeProg(ThemeTaskType.CostItem, amount, classId);
                    }

                    LogUtil.LogItem(role, classId, role.GetItemNum(classId), amount, logFrom, false);
                    break;
            }
        }

        public static void DropItem(this Role role, int classId, string logFrom)
        {
            // Removes all of the class id held. The log is written only when something was
            // dropped, with 0 left.
            var num = role.Items.DropItem(classId);
            if (num > 0)
            {
                LogUtil.LogItem(role, classId, 0, num, logFrom, false);
            }
        }

        public static void DropItem(this Role role, ItemEns item, string logFrom)
        {
            // Removes one specific entry by its index and logs that entry's amount along with the
            // count left.
            if (role.Items.Remove(item.Index) != null)
            {
                LogUtil.LogItem(role, item.ClassId, role.GetItemNum(item.ClassId), item.Amount, logFrom, false);
            }
        }

        public static void CostEquip(this Role role, string index, int amount, string logFrom)
        {
            // Non-positive amounts do nothing; the index is passed through RadixHelper.UID before
            // CostEquip.
            if (amount <= 0)
                return;

            role.Equips.CostEquip(RadixHelper.UID(index), amount, logFrom);
        }

        public static void Cost(this Role role, BonusInfo bonus, string logFrom)
        {
            // Spends one bonus by type. Vouchers go to UseVoucher, and everything else except
            // Equip through CostItem by class id.
            switch (bonus.Type)
            {
                case ItemType.Diamond:
                    role.UseDiamond(bonus.Amount, logFrom);
                    break;
                case ItemType.Gold:
                    role.UseGold(bonus.Amount, logFrom);
                    break;
                case ItemType.Voucher:
                    role.UseVoucher(bonus.Amount, logFrom);
                    break;
                // Equip-type bonuses are not spent by this method.
                case ItemType.Equip:
                    break;
                default:
                    role.CostItem(bonus.ClassId, bonus.Amount, logFrom);
                    break;
            }
        }

        public static void Cost(this Role role, IList<BonusInfo> list, string logFrom)
        {
            foreach (BonusInfo bonus in list)
            {
                role.Cost(bonus, logFrom);
            }
        }

        public static void Cost(this Role self, int[] items, int[] nums, string logFrom)
        {
            // items and nums are parallel arrays, and nums must be at least as long as items.
            for (var i = 0; i < items.Length; i++)
            {
                self.Cost(items[i], nums[i], logFrom);
            }
        }

        public static void Cost(this Role self, int classId, int amount, string logFrom)
        {
            // Gold and Diamond are special-cased here; UnitExp reaches CostItem, which handles it
            // as a currency too.
            switch (classId)
            {
                case ItemConstId.Gold: // 金币
                    self.UseGold(amount, logFrom);
                    break;
                case ItemConstId.Diamond: // 钻石
                    self.UseDiamond(amount, logFrom);
                    break;
                default:
                    self.CostItem(classId, amount, logFrom);
                    break;
            }
        }
        #endregion
        #endregion

        public static void SetUnlock(this Role role, int id, bool flag = true)
        {
            // Stores the flag and sends the id in an UpdateUnlock extra message; no unlock check
            // runs.
            role.Profile.SetUnlock(id, flag);

            role.AddExtraMessage(ClientEx.UpdateUnlock, id);
        }

        public static void SetAllUnlock(this Role role)
        {
            // Sets every unlock up to UnlockCondition.Max in the profile, with no client message.
            role.Profile.SetAllUnlock(UnlockCondition.Max);
        }

        /// <summary>
        /// The mail title is localised once, when the static fields are initialised. The content
        /// key stays unlocalised and is formatted for each title removed.
        /// </summary>
        static string Mail_AppellationRecovery = Mail.Localize("Mail_AppellationRecovery");
        static string Mail_AppellationRecoveryCont = "Mail_AppellationRecoveryCont";

        public static void TryRecoveryAppellation(this Role role)
        {
            // Expired time-limited titles are collected first and removed after the loop, so the
            // container is not changed while it is being enumerated.
            AppellationContainer container = role.Player.Appellation;
            List<string> removeIds = new List<string>();
            foreach (AppellationEns ens in container.Values)
            {
                var cfg = FigureItemConfigCategory.Instance.Get(int.Parse(ens.Index));
                if (cfg == null)
                    continue;
                if (cfg.IsTimeLimit())
                {
                    // A title expires when its Time is at or before now; titles without a time
                    // limit are never collected.
                    if (ens.Time - DateMgr.Game.Now <= 0)
                    {
                        removeIds.Add(ens.Index);
                    }
                }
            }
            if (removeIds.Count == 0)
                return;
            foreach (string s in removeIds)
            {

                // An equipped expired title is unequipped (Title 0) before removal, and the player
                // is mailed an important notice naming each title removed.
                if (role.Player.Figure.Title.ToString() == s)
                {
                    role.Player.Figure.Title = 0;
                }

                container.Remove(s);

                // 发送邮件邮件
                MailComponentSystem.Post(Mail.Personal.Create(Mail_AppellationRecovery, Mail.Localize(Mail_AppellationRecoveryCont, "Item_Name_" + s)).SetImportant(), role.Player.Guid);
            }
            // Title attributes and power are refreshed only when at least one title was removed.
            role.Player.Role.CultivateData.RefreshAppellationAddtionAttr();
            role.Player.AddExtraMessage(ClientEx.RefreshPowers, (int)PowerType.Title);

        }
        static string Mail_HeadRecovery = Mail.Localize("Mail_HeadRecovery");
        static string Mail_HeadRecoveryCont = "Mail_HeadRecoveryCont";
        public static DData TryRecoveryHead(this Role role)
        {
            // Returns ResponseUtil.Success when the profile has no limited frames. Otherwise a
            // DData that holds Num, the count removed, when any expired.
            DData result = new DData();
            List<string> removeIds = new List<string>();
            // 时限类头像特殊处理
            DData data = role.Profile.LimitedHead;
            if (data == null)
                return ResponseUtil.Success;
            foreach (KeyValuePair<string, object> pair in data)
            {
                long time = data.QueryLong(pair.Key, 0);
                // Each entry stores an expiry time; a value of 0 or less never expires.
                if (DateMgr.Game.Now >= time && time > 0)
                {
                    removeIds.Add(pair.Key);
                }
            }
            if (removeIds.Count != 0)
            {
                foreach (string s in removeIds)
                {
                    // The frame id is rebuilt from the stored key by adding a fixed base. An
                    // equipped expired frame falls back to that base id.
                    int iid = int.Parse(s) + 36001;
                    if (role.Figure.Frame == iid)
                    {
                        role.Figure.Frame = 36001;
                    }
                    data.Remove(s);
                    role.Profile.LimitedHead = data;

                    // Clears the frame ownership flag, then mails an important notice naming the
                    // frame.
                    PlayerProfile.HeadFrameFlags.Set(role.Profile, int.Parse(s), false);

                    // 发送邮件邮件
                    MailComponentSystem.Post(Mail.Personal.Create(Mail_HeadRecovery, Mail.Localize(Mail_HeadRecoveryCont, $"Item_Name_{iid}")).SetImportant(), role.Guid);
                }
                result.SetInt(ParamKey.Num, removeIds.Count);
            }
            return result;
        }

        public static void RefreshChainGift(this Role self, int befroreLevel)
        {
            // Handles chain-gift themes whose main condition is player level. No configs means
            // nothing to do.
            List<ThemesConfig> themeCfgList = ThemesConfigCategory.Instance.GetThemeList((int)ThemesType.ChainGift);
            if (themeCfgList == null) {
                return;
            }

            foreach (ThemesConfig themeCfg in themeCfgList) {
                ThemesConfig mainThemeCfg = themeCfg.Group.Main;
                //刷新时长
                if (themeCfg.Group.Main.CondType == (int)ThemesConfig.ThemeCond.Lv) {
                    // A missing theme is first synced through its handler; if it is still missing
                    // it is skipped.
                    Theme theme = self.GetTheme(themeCfg.Id);
                    if (theme == null) {
                        IThemeHandler handler = SingleComponent<ThemeComponent>.Instance.GetHandler(themeCfg.Id);
                        handler.Sync(self);
                        theme = self.GetTheme(themeCfg.Id);
                        if (theme == null) {
                            continue;
                        }
                    }
                    // Resets the end time only when this level-up just crossed the condition:
                    // beforeLevel < CondValue ≤ Level. Example: CondValue 30 resets on 29 to 31,
                    // but not on 30 to 31.
                    if (self.Level >= mainThemeCfg.CondValue && mainThemeCfg.CondValue > befroreLevel) {
                        theme.EndTime = DateMgr.Game.GetOffsetTime(DateMgr.Game.Now, mainThemeCfg.Duration, mainThemeCfg.DurationUnit);
                    }
                }
            }
        }

        public static void RefreshHeroBoost(this Role self, int befroreLevel)
        {
            // Same crossing rule for hero-boost themes, on either of two level conditions, and
            // only for themes whose main config is unlocked.
            List<ThemesConfig> themeCfgList = ThemesConfigCategory.Instance.GetThemeList((int)ThemesType.HeroBoost);
            if (themeCfgList == null) {
                return;
            }

            foreach (ThemesConfig themeCfg in themeCfgList) {
                ThemesConfig mainThemeCfg = themeCfg.Group.Main;
                if (mainThemeCfg.CondType == (int)ThemesConfig.ThemeCond.Lv || mainThemeCfg.CondType2 == (int)ThemesConfig.ThemeCond.Lv) {
                    if (mainThemeCfg.IsUnlock(self)) {
                        Theme theme = self.GetTheme(themeCfg.Id);
                        if (theme == null) {
                            IThemeHandler handler = SingleComponent<ThemeComponent>.Instance.GetHandler(themeCfg.Id);
                            handler.Sync(self);
                            theme = self.GetTheme(themeCfg.Id);
                            if (theme == null) {
                                continue;
                            }
                        }
                        // The first condition wins; the second is checked only when the first did
                        // not just cross.
                        if (mainThemeCfg.CondType == (int)ThemesConfig.ThemeCond.Lv && self.Level >= mainThemeCfg.CondValue && mainThemeCfg.CondValue > befroreLevel) {
                            theme.EndTime = DateMgr.Game.GetOffsetTime(DateMgr.Game.Now, mainThemeCfg.Duration, mainThemeCfg.DurationUnit);
                        } else if (mainThemeCfg.CondType2 == (int)ThemesConfig.ThemeCond.Lv && self.Level >= mainThemeCfg.CondValue2 && mainThemeCfg.CondValue2 > befroreLevel) {
                            theme.EndTime = DateMgr.Game.GetOffsetTime(DateMgr.Game.Now, mainThemeCfg.Duration, mainThemeCfg.DurationUnit);
                        }
                    }
                }
            }
        }

        public static void RefreshHeroBoostCharge(this Role self, long beforeCharge)
        {
            // Same as RefreshHeroBoost, but the crossing is on total charged: beforeCharge <
            // CondValue ≤ TotalCharged.
            List<ThemesConfig> themeCfgList = ThemesConfigCategory.Instance.GetThemeList((int)ThemesType.HeroBoost);
            if (themeCfgList == null) {
                return;
            }

            foreach (ThemesConfig themeCfg in themeCfgList) {
                ThemesConfig mainThemeCfg = themeCfg.Group.Main;
                if (mainThemeCfg.CondType == (int)ThemesConfig.ThemeCond.Charge || mainThemeCfg.CondType2 == (int)ThemesConfig.ThemeCond.Charge) {
                    if (mainThemeCfg.IsUnlock(self)) {
                        Theme theme = self.GetTheme(themeCfg.Id);
                        if (theme == null) {
                            IThemeHandler handler = SingleComponent<ThemeComponent>.Instance.GetHandler(themeCfg.Id);
                            handler.Sync(self);
                            theme = self.GetTheme(themeCfg.Id);
                            if (theme == null) {
                                continue;
                            }
                        }
                        // Example: condition 500 with a charge going from 300 to 600 resets the
                        // end time; from 500 to 600 it does not.
                        if (mainThemeCfg.CondType == (int)ThemesConfig.ThemeCond.Charge && self.Charge.TotalCharged >= mainThemeCfg.CondValue && mainThemeCfg.CondValue > beforeCharge) {
                            theme.EndTime = DateMgr.Game.GetOffsetTime(DateMgr.Game.Now, mainThemeCfg.Duration, mainThemeCfg.DurationUnit);
                        } else if (mainThemeCfg.CondType2 == (int)ThemesConfig.ThemeCond.Charge && self.Charge.TotalCharged >= mainThemeCfg.CondValue2 && mainThemeCfg.CondValue2 > beforeCharge) {
                            theme.EndTime = DateMgr.Game.GetOffsetTime(DateMgr.Game.Now, mainThemeCfg.Duration, mainThemeCfg.DurationUnit);
                        }
                    }
                }
            }
        }

        #region 钻石大冒险
        public static DData DoDiamondAdvWheel(this Player player)
        {
            // Weights and values are parallel arrays: a weighted pick chooses an index, and
            // values[index] is the diamond amount.
            int[] weights = CommonConfig.DiamondAdventureWheelWeght;
            int[] values = CommonConfig.DiamondAdventureWheelValue;
            DData result = new DData();

            // The diamonds are granted, added to the run's total, and returned with the exported
            // bonus and the chosen index.
            int index = RandomX.I.Select(weights, -1);
            int num = values[index];

            player.GiveBonus(ItemType.Diamond, ItemConstId.Diamond, num, "钻石大冒险");
            player.DiamondAdventure.GetDiamond += num;
            DData bonus = player.Role.ExportBonus();

            result.Set(DataKey.Bonus, bonus);
            result.Set(DataKey.Index, index);

            // 进入下一层
            player.DiamondAdventure.State = DiamondAdventureInfo.StateType.Prev;
            // Moves the state to Prev and adds one progress to the run's task 2.
            player.DiamondAdventure.AddTaskValue(2, 1);

            DA.LogDiamondAdventureBattle(player, 100, DateMgr.Game.GetWeekStartTime(), player.DiamondAdventure.Level, player.DiamondAdventure.InNode - 1, player.DiamondAdventure.InNode, true);
            return result;
        }

        public static DData DoDiamondAdvBox(this Player player)
        {
            // Same as the wheel, but returns Num instead of Index and adds no task progress.
            int[] weights = CommonConfig.DiamondAdventureBoxWeght;
            int[] values = CommonConfig.DiamondAdventureBoxValue;
            DData result = new DData();
            int index = RandomX.I.Select(weights, -1);
            int num = values[index];

            player.GiveBonus(ItemType.Diamond, ItemConstId.Diamond, num, "钻石大冒险");
            player.DiamondAdventure.GetDiamond += num;
            DData bonus = player.Role.ExportBonus();

            result.Set(DataKey.Bonus, bonus);
            result.Set(DataKey.Num, num);
            player.DiamondAdventure.State = DiamondAdventureInfo.StateType.Prev;

            DA.LogDiamondAdventureBattle(player, 100, DateMgr.Game.GetWeekStartTime(), player.DiamondAdventure.Level, player.DiamondAdventure.InNode - 1, player.DiamondAdventure.InNode, true);
            return result;
        }
        #endregion

        /// <summary>
        /// 更新天梯战力
        /// </summary>
        /// <param name="self"></param>
        /// <param name="power"></param>
        public static void UpdatePvpPower(this Role self, long power)
        {
            // Stores PvP power, updates the ladder at once, and marks Notice_Pvp dirty.
            self.Figure.PvpPower = power;
            LadderComponent.Instance.UpdatePower(self, power);
            self.SetActionDirty(Notice.Notice_Pvp);
        }

        /// <summary>
        /// 影响排行榜数据（Boss排名等）
        /// </summary>
        /// <param name="role">发送角色</param>
        public static void FlushDirtyAction(this Role role) {
            // Flushes dirty team units, then processes dirty notices. Any exception is logged and
            // not rethrown, so EndProcess continues.
            try {
                role.Team.FlushDirtyUnit();
                role.DoFlushDirtyAction();
            } catch (Exception e) {
                Log.Error(e);
            }
        }
        private static void DoFlushDirtyAction(this Role role)
        {
            // Each block runs only when CheckActionDirty reports its notice. The max-power block
            // feeds the power and zone power rankings, a theme ranking, the arena data refresh,
            // lode unlocks and a global attribute. A failure there is logged without stopping the
            // notices after it.
            if (role.CheckActionDirty(Notice.Notice_MaxPower))
            {
                try
                {
                    var power = role.Figure.MaxPower;
                    Api.Rank.TryInsert(role, RankId.Power, power);
                    Api.Rank.TryInsert(role, RankId.ZonePower, power);
                    SingleComponent<ThemeComponent>.Instance.TryInsertRankByType(role, 29, power);
                    role.AddExtraMessage(ClientEx.UpdateDestinyArenaData);

                    // 检查可用矿洞（实力val）
                    role.Lodes.TryUnlockLode();

                    Player player = role.Player;
                    // Capped at int.MaxValue before the cast, because the global attribute takes
                    // an int.
                    player.SetGlobalAttrRecord(GlobalAttrRequire.MaxPower, power > int.MaxValue ? int.MaxValue : (int)power);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }

            // The zone hero power ranking uses the value SerProfile keeps for it.
            SerProfileInfo spInfo = role.SerProfile;
            if (role.CheckActionDirty(Notice.Notice_ZoneHeroPower))
            {
                Api.Rank.TryInsert(role, RankId.ZoneHeroPower, spInfo.RankZoneHeroPower);
            }
            if (role.CheckActionDirty(Notice.Notice_HeroPower))
            {
                // Races 1 to HeroPower_Max − 1 each have their own notice at Notice_HeroPower + i
                // and ranking at RankId.HeroPower + i − 1. The generic flag set by
                // SetHeroPowerRankDirty gates the scan.
                for (int i = 1; i < (int)RankId.HeroPower_Max; i++)
                {
                    if (role.CheckActionDirty((int)Notice.Notice_HeroPower + i))
                    {
                        Api.Rank.TryInsert(role, (int)RankId.HeroPower + i - 1, spInfo.GetRankHeroPower(i));
                    }
                }
                // The Other bucket reads race index 31 from SerProfile.
                if (role.CheckActionDirty((int)Notice.Notice_HeroPower_Other))
                {
                    Api.Rank.TryInsert(role, (int)RankId.HeroPowerOther, spInfo.GetRankHeroPower(31));
                }
            }
            if (role.CheckActionDirty(Notice.Notice_TeamPower))
            {
                // Cross team power is posted to the zones only when the role has a cross team.
                TeamEns team = role.GetTeam(TeamType.Cross);
                if (team != null)
                {
                    Api.Zone.PostZones(AddZoneRankFlag.Type, new DData("guid", role.Guid, "power", team.Power));
                }
            }
            // The deleted-mail list is pushed only to a connected player.
            if (role.CheckActionDirty(Notice.Notice_Mail_Deleted))
            {
                if (role.Player.IsConnected)
                    role.SendMailDeleted();
            }
        }

        public static void SendMailDeleted(this Role role)
        {
            // Sends the deleted mail list when SerProfile has one.
            var list = role.SerProfile.GetDeletedMails();
            if (list != null)
            {
                role.SendMessage(OpCode.MailDeleted, new DData(ParamKey.List, list));
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetHeroPowerRankDirty(this Role role, int race)
        {
            // Sets both the generic and the race-specific flag, because DoFlushDirtyAction checks
            // the generic one before scanning races.
            role.SetActionDirty(Notice.Notice_HeroPower);
            role.SetActionDirty((int)Notice.Notice_HeroPower + race);
        }

        public static void EndProcess(this Role role, DData result)
        {
            // Dirty actions are flushed first, then the player's extra messages, the _update
            // export, bonus, power and artifact messages are written into result in that order.
            role.FlushDirtyAction();

            // _extra is written only when there is at least one extra message.
            var extra = role.Player.EndProcess();
            if (extra != null && extra.Length > 0)
            {
                result.Set("_extra", extra);
            }

            result.Set("_update", role.ExportToUpdate());
            role.ExportBonus(result);
            role.ExportPower(result);
            role.ExportArtMsg(result);
        }

        /// <summary>
        /// 纸牌投票币增加
        /// </summary>
        /// <param name="role"></param>
        /// <param name="num"></param>
        /// <param name="logFrom"></param>
        public static void AddZoneCupVoteCoin(this Role role, int num, string logFrom)
        {
            // Adds num as given and logs the new balance.
            role.ZoneCup.VoteCoin += num;
            LogUtil.LogItem(role, ItemConstId.ZoneCupVoteCoin, role.ZoneCup.VoteCoin, num, logFrom, true);
        }

        /// <summary>
        /// 纸牌投票币减少
        /// </summary>
        /// <param name="role"></param>
        /// <param name="num"></param>
        /// <param name="logFrom"></param>
        public static void SubZoneCupVoteCoin(this Role role, int num, string logFrom)
        {
            // Subtracts num as given and logs the new balance.
            role.ZoneCup.VoteCoin -= num;
            LogUtil.LogItem(role, ItemConstId.ZoneCupVoteCoin, role.ZoneCup.VoteCoin, num, logFrom, false);
        }

        /// <summary>
        /// 军团跨服战投票币增加
        /// </summary>
        /// <param name="role"></param>
        /// <param name="num"></param>
        /// <param name="logFrom"></param>
        public static void AddZoneLegionCupVoteCoin(this Role role, int num, string logFrom)
        {
            SingleComponent<LegionCupMatchComponent>.Instance.GetInfo(role).VoteCoin += num;
            LogUtil.LogItem(role, ItemConstId.ZoneLegionCupVoteCoin, role.LegionCupRoleInfo.VoteCoin, num, logFrom, true);
        }

        /// <summary>
        /// 军团跨服战投票币减少
        /// </summary>
        /// <param name="role"></param>
        /// <param name="num"></param>
        /// <param name="logFrom"></param>
        public static void SubZoneLegionCupVoteCoin(this Role role, int num, string logFrom)
        {
            role.LegionCupRoleInfo.VoteCoin -= num;
            LogUtil.LogItem(role, ItemConstId.ZoneLegionCupVoteCoin, role.LegionCupRoleInfo.VoteCoin, num, logFrom, false);
        }

        public static void Awake(this Role self)
        {
            // Prepare runs first and Update and Init last, so Init sees the profile and every
            // container already awake.
            self.Prepare();
            PlayerProfileSystem.Awake(self.Profile);
            self.Items.Awake();
            self.UnitContainer.Awake();
            self.Teams.Awake();
            self.RewardBoard.Awake();
            self.Collections.Awake();
            self.SecretMapNodeContainer.Awake();
            self.SecretMapAssignContainer.Awake();
            self.ShapeContainer.Awake();
            self.ResonanceInfo.Awake();
            self.HolyItems.Awake();
            self.Trial.Awake();
            self.SpecialUnit.Awake();
            self.HeroSpiritContainer.Awake();
            self.Update();
            self.Init();
        }

        public static bool CheckVoucher(this Role role, long value)
        {
            // Negative values are refused; a value equal to the balance passes.
            if (value >= 0 && role.Charge.Voucher >= value)
                return true;
            return false;
        }

        public static bool CheckDiamond(this Role role, long value)
        {
            // Same rule for diamonds.
            if (value >= 0 && role.Profile.Diamond >= value)
                return true;
            return false;
        }

        public static bool CheckUnitExp(this Role role, long value)
        {
            // Same rule for unit exp.
            if (value >= 0 && role.Profile.UnitExp >= value)
                return true;
            return false;
        }

        public static bool CheckGold(this Role role, long value)
        {
            // Same rule for gold.
            if (value >= 0 && role.Profile.Gold >= value)
                return true;
            return false;
        }

        #region Activities 活动

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Activity GetActivity(this Role role, int id)
        {
            return role.Activities.Get(id);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Activity GetActivity(this Role role, string index)
        {
            return role.Activities.Get(index);
        }

        public static T GetActivity<T>(this Role role, int id) where T : Activity
        {
            return role.Activities.Get<T>(id);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasActivity(this Role role, int id)
        {
            return role.Activities.Contains(id);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasActivity(this Role role, string index)
        {
            return role.Activities.Contains(index);
        }

        #endregion

        #region Themes 主题
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetTheme(this Role self, int id)
        {
            return self.Themes.Get(id);
        }

        public static T GetTheme<T>(this Role self, int id) where T : Theme
        {
            return self.Themes.Get(id) as T;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetTheme(this Role self, string index)
        {
            return self.Themes.Get(index);
        }

        public static T GetTheme<T>(this Role self, string index) where T : Theme
        {
            return self.Themes.Get(index) as T;
        }

        public static Theme GetThemeByType(this Role self, int type)
        {
            // Returns the first theme the role holds among the configs of this type, in config
            // list order, or null.
            List<ThemesConfig> cfgList = ThemesConfigCategory.Instance.GetThemeList(type);
            if (cfgList != null)
                foreach (ThemesConfig cfg in cfgList)
                {
                    
                    Theme theme = self.Themes.Get(cfg.Id);
                    if (theme != null)
                        return theme;
                }
            return null;
        }

        public static Theme GetThemeMainByType(this Role self, int type)
        {
            // Looks up each config's group main id instead of the config id.
            List<ThemesConfig> cfgList = ThemesConfigCategory.Instance.GetThemeList(type);
            
            if (cfgList != null)
                foreach (ThemesConfig cfg in cfgList)
                {
                    Theme theme = self.Themes.Get(cfg.Group.Main.Id);
                    if (theme != null)
                        return theme;
                }
            return null;
        }

        public static ThemesConfig GetThemeConfigByType(this Role self, int type)
        {
            // Returns the matching config rather than the theme.
            List<ThemesConfig> cfgList = ThemesConfigCategory.Instance.GetThemeList(type);
            if (cfgList != null)
                foreach (ThemesConfig cfg in cfgList)
                {
                    Theme theme = self.Themes.Get(cfg.Id);
                    if (theme != null)
                        return cfg;
                }
            return null;
        }
        #endregion

        #region 营地争夺战
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ThemeCampWar GetThemeCampWar(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.CampWar) as ThemeCampWar;
        }
        #endregion
        #region 连锁礼包
        public static List<Theme> GetThemeChainGift(this Role self)
        {
            // Collects chain gifts that are open, whose main config is unlocked, and that are not
            // sold out.
            var result = new List<Theme>();
            var themeCfgList = ThemesConfigCategory.Instance.GetThemeList((int)ThemesType.ChainGift);
            if(themeCfgList != null)
            {
                foreach(var themeCfg in themeCfgList)
                {
                    // Themes whose main is the Base theme type are skipped.
                    if(themeCfg.Group.Main.ThemeId != (int)ThemeType.Base)
                    {
                        var cGift = self.Themes.Get<ThemeChainGift>(themeCfg.Id);
                        if(cGift != null)
                        { 
                            if (cGift.IsOpening() && 
                                cGift.GetConfig().Group.Main.IsUnlock(self) &&                              
                                !IsChainGiftSellout(cGift))
                            {
                                result.Add(cGift);
                            }
                        }
                    }
                }
            }
            return result;
        }        

        public static bool IsChainGiftSellout(ThemeChainGift theme)
        {
            var category = theme.GetCategory() as ChainGiftConfigCategory;
            var cfg = theme.GetConfig();
            // Mutex configs use the group the player chose when one is set; otherwise group 1.
            var group = cfg.Mutex && theme.SelectGroup != 0 ? theme.SelectGroup : 1;
            var cGroup = category.GetGroup(group);
            // Sold out when every config in the group is sold out. A missing or empty group also
            // counts as sold out.
            if(cGroup?.Count > 0)
            {
                foreach (var cc in cGroup.Configs)
                {
                    if (!theme.IsSellout(cc.No))
                        return false;
                }
            }
            return true;
        }

        #endregion

        #region 英雄升级礼包
        public static List<Theme> GetThemeHeroBoostGift(this Role self)
        {
            // Same filter as the chain gift list, applied to hero-boost themes.
            var result = new List<Theme>();
            var themeCfgList = ThemesConfigCategory.Instance.GetThemeList((int)ThemesType.HeroBoost);
            if(themeCfgList != null)
            {
                foreach(var themeCfg in themeCfgList)
                {
                    var theme = self.Themes.Get(themeCfg.Id);
                    if(theme != null)
                    { 
                        if (theme.IsOpening() && 
                            theme.GetConfig().Group.Main.IsUnlock(self) &&
                            theme.GetConfig().Group.Main.ThemeId != (int)ThemeType.Base &&
                            !IsHeroBoostGiftSellout(theme))
                        {
                            result.Add(theme);
                        }
                    }
                }
            }
            return result;
        }
        
        public static bool IsHeroBoostGiftSellout(Theme theme)
        {
            // Sold out when every config in the category is sold out; an empty category counts as
            // sold out.
            var category = theme.GetCategory();
            var cfg = theme.GetConfig();
            foreach (ThemeConfig mc in category.GetAll())
            {
                if (!theme.IsSellout(mc.No))
                    return false;
            }
            return true;
        }

        #endregion

        #region 七乐图
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetThemeSevenJoy(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.SevenJoy);
        }
        #endregion

        #region 每日挑战Boss
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetThemeDailyBoss(this Role self)
        {
            return null;

        }

        #endregion

        #region 英雄商店
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetThemeHeroShop(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.HeroShop);
        }
        #endregion

        #region 英雄活动主界面
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetThemeHeroMain(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.HeroActiveMain);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetThemeHeroMain2(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.HeroActiveMain2);
        }
        #endregion
        #region 芯能活动主界面
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetThemeShapeMain(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.ShapeActiveMain);
        }
        #endregion
        #region 契物活动主界面
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetThemeThroneMain(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.ThroneActiveMain);
        }
        #endregion
        /// <summary>
        /// 狂欢主界面
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetCarnivalMain(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.CarnivalMain);
        }

        /// <summary>
        /// 领奖箱
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ThemeVip GetCarnivalPass(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.CarnivalPass) as ThemeVip;
        }

        #region 冲锋
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetRallyMain(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.RallyMain);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static RallyRush GetRallyRush(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.RallyRush) as RallyRush;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static RallyMatch GetRallyMatch(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.RallyMatch) as RallyMatch;
        }

        #endregion

        #region 美味世界
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetYummyMain(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.YummyMain);
        }
        #endregion

        #region 限时特惠活动
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetMarketMain(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.GrowingMarketMain);
        }
        #endregion

        #region 折扣特惠活动（韩服）
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetKRMarketMain(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.KRMarket);
        }
        #endregion
        #region 冰雪项目
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetIceSnow(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.IceSnowMain);
        }

        /// <summary>
        /// 惊喜活动 可能是直运礼包 可能是冰雪盲盒
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IceSnowSurprise GetIceSnowSurprise(this Role self)
        {
            // The cast gives null when the Gashapon theme is of another class.
            // GetSpringOutingSurprise reads the same theme type.
            Theme theme = self.GetThemeByType((int)ThemesType.Gashapon);
            if (theme != null)
            {
                return theme as IceSnowSurprise;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// 惊喜活动 可能是春游礼包 可能是春游盲盒
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static SpringOutingSurprise GetSpringOutingSurprise(this Role self)
        {
            // Reads the same Gashapon theme as GetIceSnowSurprise; the cast decides which kind the
            // role has.
            Theme theme = self.GetThemeByType((int)ThemesType.Gashapon);
            if (theme != null)
            {
                return theme as SpringOutingSurprise;
            }
            return null;
        }

        #region 新.春游活动
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetSpring(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.Spring);
        }


        #endregion



        #region 万圣节活动

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetHalloween(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.Halloween);
        }

        #endregion
        #region 周年庆活动

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetAnniversary(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.Anniversary);
        }

        #endregion
        #region 虚空搏击
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static VoidClashBattle GetVoidClash(this Role self)
        {
            Theme theme = self.GetThemeByType((int)ThemesType.VoidClash);
            if (theme != null)
            {
                return theme as VoidClashBattle;
            }
            return null;
        }
        #endregion
        /// <summary>
        /// 主题中是否有对应Id的主体
        /// </summary>
        /// <param name="classId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasTheme(this Role self, int id)
        {
            return self.Themes.Contains(id);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasTheme(this Role self, string index)
        {
            return self.Themes.Contains(index);
        }

        #region 海浪行动

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetThemeKuroshio(this Role self, int type)
        {
            return self.GetThemeByType(type);
        }

        #endregion 海浪行动

        #region 春游

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetSpringOuting(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.SpringOuting);
        }

        #endregion 春游

        #region 神临
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetThemeGodFall(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.GodFall);
        }
        #endregion

        #region 回归领取
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Theme GetThemeWelcomeBackMain(this Role self)
        {
            return self.GetThemeByType((int)ThemesType.WelcomeBackMain);
        }
        #endregion

        #region Shops 商店
        public static PlayShop GetShop(this Role role, int id)
        {
            return role.Shops.Get(id);
        }

        public static T GetShop<T>(this Role role, int id) where T : PlayShop
        {
            return role.Shops.Get<T>(id);
        }

        public static bool HasShop(this Role role, int id)
        {
            return role.Shops.Contains(id);
        }
        #endregion

        #region Unlock 解锁
        public static bool IsUnlock(this Role role, int id)
        {
            // A disabled unlock config forces false even when the profile has the flag. An id with
            // no config falls back to the profile flag.
            var cfg = SingleComponent<UnlockHelper>.Instance.GetConfig(id, false);
            if (cfg != null && cfg.Disable)
            {
                return false;
            }

            // Review hiding also forces false.
            return role.Profile.IsUnlock(id) && !SingleComponent<UnlockHelper>.Instance.HideInReview(role.Player, id);
        }

        public static bool IsSlotUnlock(this Role role, int id)
        {
            return role.Profile.IsSlotUnlock(id);
        }

        public static int GetPassChapter(this Role role)
        {
            // BattleChapter is the chapter being played. While its BattleLevel has not passed the
            // chapter's level count, the last fully passed chapter is the previous one. Example:
            // chapter 5 with 10 levels gives 4 at BattleLevel 4 and 5 at BattleLevel 11.
            int chapter = role.Profile.BattleChapter;
            var maxLevel = SingleComponent<LevelHelper>.Instance.GetLevelNum(chapter);
            if (role.Profile.BattleLevel <= maxLevel)
            {
                chapter -= 1;
            }
            return chapter;
        }

        public static bool IsPassLevel(this Role role, int chapter, int level)
        {
            // Any earlier chapter counts as passed. In the current chapter, levels below
            // BattleLevel are passed. Example: chapter 3 at BattleLevel 6: level 5 is passed,
            // level 6 is not.
            int chapterOfRole = role.Profile.BattleChapter;

            if (chapter < chapterOfRole)
            {
                return true;
            }

            return chapterOfRole == chapter && level < role.Profile.BattleLevel;
        }

        public static void GetFrontChapterLevel(int chapter, int chapterLevel, ref int bChapter, ref int bLevel)
        {
            // Gives the level before (chapter, chapterLevel). Level 1 steps back to the last level
            // of the previous chapter, and chapter 1 level 1 gives chapter 0 level 1. Example: (4,
            // 1) gives (3, level count of chapter 3); (4, 7) gives (4, 6).
            bChapter = chapterLevel == 1 ? chapter - 1 : chapter;
            if (bChapter == 0)
            {
                bLevel = 1;
            }
            else
            {
                bLevel = chapterLevel == 1 ? SingleComponent<LevelHelper>.Instance.GetLevelNum(bChapter) : chapterLevel - 1;
            }
        }
        #endregion

        //判断方法 传入时间时 计算给定时间是否在月卡有效期内 没传计算当前时间的可行性
        public static bool IsInMonthCard(this Role role, long time = 0)
        {
            // A time of 0 or less means now. The card is valid while time is strictly before the
            // deadline.
            if (time <= 0)
            {
                time = DateMgr.Game.Now;
            }
            return time < role.Charge.MonthCardDeadLine;
        }

        //判断方法 传入时间时 计算给定时间是否在战象卡有效期内 没传计算当前时间的可行性
        public static bool IsInSeasonCard(this Role role, long time = 0)
        {
            if (time <= 0)
            {
                time = DateMgr.Game.Now;
            }
            return time < role.Charge.SeasonCardDeadLine;
        }

        // 是否在广告特权中
        public static bool IsInAdsPrivilege(this Role role, long time = 0)
        {
            // Each of these wrappers checks one FeatureDepart key through IsInFeatureCard.
            return role.IsInFeatureCard(FeatureDepart.AdsPrivilege, time);
        }

        // 是否在勘探特权中
        public static bool IsInExploreCard(this Role role, long time = 0)
        {
            return role.IsInFeatureCard(FeatureDepart.ExploreCard, time);
        }

        // 是否在抽卡特权中
        public static bool IsInRaceDrawCard(this Role role, long time = 0)
        {
            return role.IsInFeatureCard(FeatureDepart.RaceDrawCard, time);
        }

        // 是否在芯能特权中
        public static bool IsInShapeCard(this Role role, long time = 0)
        {
            return role.IsInFeatureCard(FeatureDepart.ShapeCard, time);
        }

        // 是否在收藏品卡中
        public static bool IsInCollectionCard(this Role role, long time = 0)
        {
            return role.IsInFeatureCard(FeatureDepart.CollectionCard, time);
        }

        // 是否在奖励板卡中
        public static bool IsInRewardBoardCard(this Role role, long time = 0)
        {
            return role.IsInFeatureCard(FeatureDepart.RewardBoardCard, time);
        }

        // 是否在幻想有声卡中
        public static bool IsInFantasyCard(this Role role, long time = 0) {
            return role.IsInFeatureCard(FeatureDepart.FantasyCard, time);
        }

        // 是否在武魂商城折扣中
        public static bool IsInHeroSpiritCard(this Role role, long time = 0) {
            return role.IsInFeatureCard(FeatureDepart.HeroSpiritCard, time);
        }

        // 判断通用战卡是否有效
        public static bool IsInFeatureCard(this Role role, string key, long time = 0) {
            // A time of 0 or less means now.
            if (time <= 0) {
                time = DateMgr.Game.Now;
            }
            long deadTime = role.Charge.GetFeatureCardDeadLine(key);
            // A deadline of −1 means permanent; otherwise the card is valid strictly before the
            // deadline.
            return deadTime == -1 || time < deadTime;
        }

        // 是否过期
        public static bool IsFeatureCardExpire(this Role role, string key, int checkDay = 3) {
            // True within checkDay days after expiry: now in (D, D + 86400·checkDay]. Example:
            // checkDay 3 covers the 259200 seconds after D. Permanent cards never count as
            // expired.
            long deadTime = role.Charge.GetFeatureCardDeadLine(key);
            if (deadTime == -1) {
                return false;
            }
            return deadTime < DateMgr.Game.Now && (deadTime + 86400 * checkDay) >= DateMgr.Game.Now;
        }

        // 是否即将到期
        public static bool IsFeatureCardAdvent(this Role role, string key, int checkDay) {
            // True when expiry falls within the next checkDay days: now < D ≤ now +
            // 86400·checkDay. Permanent cards are never about to expire.
            long deadTime = role.Charge.GetFeatureCardDeadLine(key);
            if (deadTime == -1) {
                return false;
            }
            return DateMgr.Game.Now < deadTime && (DateMgr.Game.Now + 86400 * checkDay) >= deadTime;
        }

        #region Charge 充值
        /// <summary>
        /// 已付费
        /// </summary>
        /// <param name="self">本对象</param>
        /// <returns>付费额</returns>
        public static long GetChargedScore(this ChargeData self)
        {
            // Under VER.UseChargedScore the score is the VIP exp value of the total charged;
            // otherwise the game-side charge total.
            if (VER.UseChargedScore)
            {
                return ChargeConfig.GetVipExp(self.TotalCharged);
            }

            return self.TotalGameCharged;
        }

        /// <summary>
        /// Same choice for a single day's charge.
        /// </summary>
        public static int GetChargedScore(this DailyData self)
        {
            if (VER.UseChargedScore)
            {
                return ChargeConfig.GetVipExp(self.Charge);
            }

            return self.GameCharge;
        }

        /// <summary>
        /// 充值BUFF是否可用
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static bool IsChargeBuffEnable(this Role self)
        {
            // The buff applies until the role has passed all levels of chapters 1 to 10. bossLevel
            // is their total level count, and a count of 0 keeps it enabled. Example: 100 levels
            // in those chapters keeps it on while TotalPassLevel < 100.
            int unlockChapter = 11;
            int bossChapter = unlockChapter;
            int bossLevel = SingleComponent<LevelHelper>.Instance.GetTotalLevelCount(bossChapter - 1);
            int passChapter = self.TotalPassLevel;
            return (bossLevel == 0 || passChapter < bossLevel);
        }

        /// <summary>
        /// 刷新充值BUFF
        /// </summary>
        public static void RefreshChargeBuff(this Role self)
        {
            // Nothing changes while the buff is disabled.
            int curPay = self.Profile.ChargeBuffPay;
            if (!self.IsChargeBuffEnable())
            {
                return;
            }
            long totalCharged = self.Charge.TotalCharged;
            ChargeBuffConfig cfg = ChargeBuffConfigCategory.Instance.Get(curPay + 1);
            // Advances the tier while total charged reaches the next tier's Pay, resetting both
            // use counters at each step. It stops at the first unmet tier or missing config.
            // Example: tier 1 now, tier 2 at 100, tier 3 at 500, charged 300: ends at tier 2 with
            // the counters reset.
            while (true)
            {
                cfg = ChargeBuffConfigCategory.Instance.Get(curPay + 1);
                if (cfg == null || totalCharged < cfg.Pay) //达到阈值 更新档（置0）
                {
                    break;
                }
                curPay++;
                self.Profile.ChargeBuffTimes = 0;
                self.Profile.ChargeBuffTowerTimes = 0;
            }
            self.Profile.ChargeBuffPay = curPay;
        }

        /// <summary>
        /// 扣除充值BUFF次数
        /// </summary>
        public static void AddChargeBuffTimes(this Role self, TeamType teamType)
        {
            // With no tier, or once the buff is disabled, any leftover tier and counters are
            // cleared.
            int curPay = self.Profile.ChargeBuffPay;
            if (curPay <= 0 || !self.IsChargeBuffEnable())
            {
                if (curPay > 0)
                {
                    self.Profile.ChargeBuffPay = 0;
                    self.Profile.ChargeBuffTimes = 0;
                    self.Profile.ChargeBuffTowerTimes = 0;
                }
                return;
            }

            // Only Summon battles count a use.
            if (teamType == TeamType.Summon)
            {
                self.Profile.ChargeBuffTimes++;
            }
        }

        /// <summary>
        /// 获取充值BUFF比例
        /// </summary>
        public static (Fix64 value, Fix64 acc) GetChargeBuff(this Role self, TeamType teamType)
        {
            // Returns zeros unless a tier is active, the buff is enabled, the team is Summon and
            // the tier config exists.
            Fix64 value = 0;
            Fix64 acc = 0;
            if (self.Profile.ChargeBuffPay <= 0 || !self.IsChargeBuffEnable())
            {
                return (value, acc);
            }
            if (teamType != TeamType.Summon)
            {
                return (value, acc);
            }
            ChargeBuffConfig cfg = ChargeBuffConfigCategory.Instance.Get(self.Profile.ChargeBuffPay);
            if (cfg == null)
            {
                return (value, acc);
            }
            int times = 0;
            int maxTimes = 0;

            times = self.Profile.ChargeBuffTimes;
            maxTimes = cfg.Times;
            // While uses remain, value is the tier's Value and acc is times / maxTimes of it.
            // Example: Value 0.3 with 2 of 5 used gives acc 0.12. Once uses are spent both are
            // zero.
            if (times < maxTimes)
            {
                value = cfg.Value;
                acc = maxTimes <= 0 ? Fix64.zero : times * value / maxTimes;
            }
            return (value, acc);
        }
        #endregion

        #region ChargeBuffV2
        /// <summary>
        /// 刷新充值Buff2 次数
        /// </summary>
        public static void RefreshDailyChargeBuff2(this Role self, int pay)
        {
            // Turns a payment into buff uses for each config the role's level qualifies for.
            // Nothing happens for non-positive pay or on the Review channel.
            if (pay <= 0)
            {
                return;
            }
            if (VER.Channel == (int)GameChannel.Review)
            {
                return;
            }

            // Daily data holds, per config id, m for pay not yet converted, t for uses earned
            // today, and u for uses spent today.
            DData data = self.Daily.ChargeBuff2Data;
            if (data == null)
            {
                data = new DData();
            }
            foreach (IConfig config in ChargeBuff2ConfigCategory.Instance.GetAll())
            {
                var cfg = config as ChargeBuff2Config;
                // Configs above the role's level get nothing from this payment.
                if (self.Level < cfg.Level)
                {
                    continue;
                }
                string key = cfg.Id.ToString();
                DData subData = data.QueryData(key);
                if (subData == null)
                {
                    subData = new DData();
                }
                // Each full cfg.Value of accumulated pay earns one use, capped at Upper, and only
                // the pay converted is removed from m. Example: Value 100, m 30, pay 250: m
                // becomes 280, 2 uses are earned, and 80 is kept.
                int mod = subData.QueryInt("m", 0);
                mod += pay;
                int num = mod / cfg.Value; //增加次数

                if (num > 0)
                {
                    int cNum = subData.QueryInt("t", 0);
                    if (cNum < cfg.Upper)
                    {
                        cNum = Math.Min(cfg.Upper, cNum + num);
                        mod -= num * cfg.Value;

                        subData.SetInt("t", cNum);
                        subData.SetInt("m", mod);
                    }
                }
                // The sub entry is stored back for every qualifying config.
                data.SetData(key, subData);
            }

            self.Daily.ChargeBuff2Data = data;
        }

        /// <summary>
        /// 刷新充值Buff2 次数
        /// </summary>
        public static void RefreshChargeBuff2(this Role self)
        {
            // No daily data means nothing to carry over.
            DData data = self.Daily.ChargeBuff2Data;
            if (data == null)
            {
                return;
            }
            int times = self.Profile.ChargeBuff2Times;

            foreach (IConfig config in ChargeBuff2ConfigCategory.Instance.GetAll())
            {
                var cfg = config as ChargeBuff2Config;
                string key = cfg.Id.ToString();
                DData subData = data.QueryData(key);
                if (subData != null)
                {
                    // Today's unused uses (t − u) are added to the profile counter slot cfg.No,
                    // capped at Upper. The daily data is then cleared. PreUpdateDaily calls this,
                    // so unused uses carry into later days.
                    int num = subData.QueryInt("t", 0) - subData.QueryInt("u", 0);
                    if (num > 0)
                    {
                        int cNum = MathUtil.GetNumByNo(times, cfg.No);
                        cNum = Math.Min(cNum + num, cfg.Upper);
                        times = MathUtil.SetNumByNo(times, cfg.No, cNum);
                    }
                }
            }

            self.Profile.ChargeBuff2Times = times;
            self.Daily.ChargeBuff2Data = null;
        }

        private static int CheckChargeBuff2BattleType(int battleType)
        {
            // HandOutWin shares the HandOutLose config, so both outcomes use one pool of uses.
            if (battleType == (int)BattleType.HandOutWin)
            {
                return (int)BattleType.HandOutLose;
            }
            return battleType;
        }

        /// <summary>
        /// 扣除充值BUFF次数
        /// </summary>
        public static void AddChargeBuff2Times(this Role self, int battleType)
        {
            // Uses one buff use for the battle type. A type with no config does nothing.
            int times = self.Profile.ChargeBuff2Times;
            battleType = CheckChargeBuff2BattleType(battleType);
            ChargeBuff2Config cfg = ChargeBuff2ConfigCategory.Instance.Get(battleType);
            if (cfg == null)
            {
                return;
            }
            var num = MathUtil.GetNumByNo(times, cfg.No);

            // Uses carried in the profile slot are spent first.
            if (num > 0)
            {
                num--;
                times = MathUtil.SetNumByNo(times, cfg.No, num);
                self.Profile.ChargeBuff2Times = times;
                return;
            }
            DData data = self.Daily.ChargeBuff2Data;
            if (data == null)
            {
                data = new DData();
            }

            string key = cfg.Id.ToString();
            DData subData = data.QueryData(key);
            if (subData == null)
            {
                subData = new DData();
            }
            // Only when the carried slot is empty is a daily use spent, by raising u. With none
            // left nothing changes.
            int all = subData.QueryInt("t", 0);
            int used = subData.QueryInt("u", 0);
            int remain = all - used;
            if (remain <= 0) //已无次数
            {
                return;
            }
            used++;
            subData.SetInt("u", used); //增加使用次数
            data.SetData(key, subData);
            self.Daily.ChargeBuff2Data = data;
        }


        /// <summary>
        /// 获取充值Buff2 次数
        /// </summary>
        public static int GetChargeBuff2Times(this Role self, int battleType)
        {
            // Available uses are the carried slot plus today's t − u, capped at Upper. A type with
            // no config, or a role below the config's level, gets 0.
            battleType = CheckChargeBuff2BattleType(battleType);
            ChargeBuff2Config cfg = ChargeBuff2ConfigCategory.Instance.Get(battleType);
            if (cfg == null)
            {
                return 0;
            }
            if (self.Level < cfg.Level)
            {
                return 0;
            }
            // A carried slot already at Upper returns Upper without reading daily data.
            int times = self.Profile.ChargeBuff2Times;
            var cNum = MathUtil.GetNumByNo(times, cfg.No);
            if (cNum >= cfg.Upper)
            {
                return cfg.Upper;
            }
            // Example: carried 2, t 3, u 1 and Upper 5 give 4.
            DData data = self.Daily.ChargeBuff2Data;
            if (data == null)
            {
                return cNum;
            }
            string key = cfg.Id.ToString();
            DData subData = data.QueryData(key);
            if (subData == null)
            {
                return cNum;
            }
            cNum += subData.QueryInt("t", 0) - subData.QueryInt("u", 0);

            return Math.Min(cNum, cfg.Upper);
        }


        /// <summary>
        /// 获取充值BUFF2数值
        /// </summary>
        public static Fix64 GetChargeBuff2(this Role self, int battleType)
        {
            // Buff value is Init + Grow × available uses, and 0 when no uses remain. Example: Init
            // 0.1, Grow 0.05 and 4 uses give 0.3.
            battleType = CheckChargeBuff2BattleType(battleType);
            int num = GetChargeBuff2Times(self, battleType);
            if (num <= 0)
            {
                return 0;
            }
            ChargeBuff2Config cfg = ChargeBuff2ConfigCategory.Instance.Get(battleType);
            if (cfg == null)
            {
                return 0;
            }

            // The battle type was already mapped above, so the same config is used as for the
            // count.
            return num * cfg.Grow + cfg.Init;
        }
        #endregion

        #region Daily 日常数据

        /// <summary>
        /// 更新天日常数据
        /// </summary>
        /// <param name="self">角色</param>
        /// <param name="force">强制刷新</param>
        public static void UpdateDaily(this Role self, long now, bool force = false)
        {
            // Daily.Update decides whether a new day has begun, or force applies; only then does
            // the daily reset run.
            if (self.Daily.Update(now, force))
            {
                self.OnUpdateDaily();
            }
        }

        public static void PreUpdateDaily(this Role self, DailyData daily, int day)
        {
            // Records activity history and the last active value from the given DailyData, lets
            // charge and explore take their daily summaries, and carries unused ChargeBuff2 uses
            // into the profile.
            self.Profile.UpdateRecent7DaysActiveHistory(daily, day);
            self.Profile.LastActive = daily.Active;
            self.Charge.PreUpdateDaily(daily);
            self.Explore.PreUpdateDaily(daily, day);
            self.RefreshChargeBuff2();
        }

        /// <summary>
        /// 刷新日常数据
        /// </summary>
        /// <param name="self">角色</param>
        private static void OnUpdateDaily(this Role self)
        {
            // Daily reset: counts a login day, balances the figure, clears DailyRecord, then
            // resets each subsystem.
            self.Profile.LoginDays++;

            self.Figure.Balance();

            (self.DailyRecord as DObject).Clear();

            self.LadderInfo.UpdateDaily();
            self.Activities.UpdateDaily();
            self.Themes.UpdateDaily();
            self.Shops.UpdateDaily();
            // Runs after DailyRecord was cleared, so the daily task starts again at progress 1.
            SetDailyTaskProg(self, TaskPoolIdDefine.Daily);
            self.Charge.UpdateDaily();

            self.Lodes.UpdateDaily();
            self.Legion.UpdateDaily();
            
            self.Friends.UpdateDaily();  

            self.DiceMapInfo.UpdateDaily();
            self.GloryJourneyInfo.UpdateDaily();
            self.AbyssInfo.UpdateDaily();

            self.ChallengeDungeonInfo.UpdateDaily();

            SingleComponent<DailyBossComponent>.Instance.Sync(self);

            // ServerDay is refreshed before the OnLogin unlock check and the login-day global
            // attribute.
            self.Daily.ServerDay = App.GetOpenDays();
            SingleComponent<UnlockHelper>.Instance.DoUnlock(self.Player, UnlockCondition.OnLogin).Coroutine();

            PlayerExtension.SetGlobalAttrRecord(self.Player, GlobalAttrRequire.LoginDay, self.Profile.LoginDays);

            self.OnUpdateDailyDestinyArena();//每日刷新

            self.DiamondAdventure.UpdateDaily();

            self.CastlePeakInfo.UpdateDaily();

            self.ZoneDanInfo.UpdateDaily();
            self.CastleTrainCampInfo.UpdateDaily();

            self.TohnoInfo.UpdateDaily();

            self.HomeGuardInfo.UpdateDaily();

            self.TrialTowerInfo.UpdateDaily();

            self.Profile.UpdateDaily();

            self.DailyBossInfo.UpdateDaily();

            self.FishingInfo.UpdateDaily();
            
            self.HolyVaultInfo.UpdateDaily();

            self.JobTrialInfo.UpdateDaily();
        }

        /// <summary>
        /// 更新周数据
        /// </summary>
        /// <param name="self">角色</param>
        /// <param name="force">强制刷新</param>
        public static void UpdateWeekly(this Role self, long now, bool force = false)
        {
            // Runs the weekly reset only when Weekly.Update reports a new week, or force applies.
            if (self.Weekly.Update(now, force))
            {
                self.OnUpdateWeekly();
            }
        }

        public static void PreUpdateWeekly(this Role self, WeeklyData weekly)
        {
        }

        /// <summary>
        /// 刷新周数据
        /// </summary>
        /// <param name="self">角色</param>
        private static void OnUpdateWeekly(this Role self)
        {
            // 牌位挑战
            self.LadderInfo.UpdateWeek();

            // Clearing WeeklyRecord also clears weekly task progress and claim flags.
            self.Shops.UpdateWeekly();
            self.Activities.UpdateWeekly();
            (self.WeeklyRecord as DObject).Clear();
            self.Relics.UpdateWeekly();

            self.Legion.UpdateWeekly();

            // 战区段位
            self.ZoneDanInfo.UpdateWeekly();

            self.CastlePeakInfo.UpdateWeekly();

            self.CastleTrainCampInfo.UpdateWeek();

            self.AbyssInfo.UpdateWeekly();
        }

        /// <summary>
        /// 更新月数据
        /// </summary>
        /// <param name="self">角色</param>
        /// <param name="force">强制刷新</param>
        public static void UpdateMonthly(this Role self, long now, bool force = false)
        {
            // Runs the monthly reset only when Monthly.Update reports a new month, or force
            // applies.
            if (self.Monthly.Update(now, force))
            {
                self.OnUpdateMonthly();
            }
        }

        /// <summary>
        /// 刷新月数据
        /// </summary>
        /// <param name="self">角色</param>
        private static void OnUpdateMonthly(this Role self)
        {
            // Monthly resets for activities, shops and abyss.
            self.Activities.UpdateMonthly();

            self.Shops.UpdateMonthly();

            self.AbyssInfo.UpdateMonth();
        }
        #endregion

        #region Task (成就)

        /// <summary>
        /// 获取任务进度
        /// </summary>
        public static int GetTaskProg(this Role role, int id, int arg = 0)
        {
            // Unknown task ids give 0. arg is the task's parameter, such as a quality, race, slot
            // or threshold.
            var taskCfg = TaskPoolConfigCategory.Instance.Get(id);
            if (taskCfg != null)
            {
                // Weekly tasks read the packed weekly record and daily tasks the packed daily
                // record. Every other task is computed per id below.
                if (taskCfg.IsWeekly)
                {
                    return role.GetWeeklyTaskProg(id);
                }
                else if (!taskCfg.IsDaily)
                {
                    // Each case sets prog, and the value is returned only if it is not negative,
                    // so a negative result gives 0.
                    int prog = 0;
                    switch (id)
                    {
                        case 1001://累计登陆天数
                            prog = role.Profile.LoginDays;
                            break;
                        case 1002://征途通关峡谷数
                            prog = role.TotalPassLevel;
                            break;
                        case 1003://玩家等级
                            prog = role.Level;
                            break;
                        case 1071://最大实力值
                            prog = (int)role.Figure.MaxPower;
                            break;
                        case 1004://累计获取一次60橙英雄
                            prog = role.GetRecord(RecordKey.TypeQualityFullStarUnitOwned, (int)Quality.G60Orange);
                            break;
                        case 1006://收藏品总重
                            prog = role.Profile.CollectValue;
                            break;
                        case 1007://拥有紫色以上品质收藏品数量
                            prog = role.Collections.GetQualityCount((int)Quality.ChipMutation);
                            break;
                        case 1080://拥有橙色品质及以上品质收藏品数量
                            prog = role.Collections.GetQualityCount((int)Quality.Legendary);
                            break;
                        case 1009://累计获得天梯最高评分
                            prog = role.LadderInfo.MaxScore;
                            break;
                        case 1010://累计天梯战斗胜利次数
                            prog = role.LadderInfo.WinAmount;
                            break;
                        case 1022://累计天梯战斗次数
                            prog = role.LadderInfo.FightAmount;
                            break;
                        case 1011://试练之塔通关最高层数
                            prog = role.Profile.TowerLevel - 1;
                            break;
                        case 1012://以满星满品去满阶数量达到xx个的英雄种类数
                            // Counts hero kinds whose iterator record for the unit id reaches arg.
                            foreach (var itemId in UnitConfigCategory.Instance.GetAllHero())
                            {
                                if (role.GetRecord(RecordKey.TypeAndPlusQualityUnitIterator, itemId) >= arg)
                                {
                                    prog += 1;
                                }
                            }
                            break;
                        case 1013://累计获得X种族/系Y类型的英雄总数。
                            // Counts hero kinds ever obtained, using the MonsterKilled count kept
                            // by GainUnit.
                            foreach (var itemId in UnitConfigCategory.Instance.GetAllHero())
                            {
                                if (role.HasRecord(RecordKey.MonsterKilled, itemId))
                                {
                                    prog += 1;
                                }
                            }
                            break;
                        case 1014:
                        case 1086:
                        case 1087:
                        case 1088:
                            prog = role.GetRecord(RecordKey.TypeUnitMaxStrengthFateLevel, arg);
                            break;
                        case 1016:
                            // Resonance slots beyond the first two.
                            prog = role.ResonanceInfo.GetUnitSlotCount() - 2;
                            break;
                        case 1018:// "玩家的躯体部件解锁数量";
                            {
                                var cfg = UnitSlotConfigCategory.Instance.Get(arg);
                                // Slot progress is the slot's Index when unlocked, otherwise one
                                // less.
                                prog = role.IsSlotUnlock(cfg.Id) ? cfg.Index : cfg.Index - 1;
                            }
                            break;
                        case 1020://魔物攻略单个boss攻略最高难度
                            prog = role.GetRecord(RecordKey.MaxClearDifficultyOfOneBoss);
                            break;
                        case 1021://试炼之地累计挑战任意系别难度结束后实力值榜单前三名总数量
                            {
                                // Best, that is lowest, rank over the open races; a rank of 0 ends
                                // the search. With no races listed prog stays 0.
                                int minRank = int.MaxValue;
                                for (var i = 0; i < CommonConfig.RaceTowerOpenRaces.Length; i++)
                                {
                                    var race = CommonConfig.RaceTowerOpenRaces[i];
                                    var rank = role.GetRecord(RecordKey.TypeJobTowerTop10, race);
                                    if (minRank > rank)
                                    {
                                        minRank = rank;
                                        if (minRank == 0)
                                        {
                                            break;
                                        }
                                    }
                                }
                                if (minRank < int.MaxValue)
                                {
                                    prog = minRank;
                                }
                            }
                            break;
                        case 1028://秘境过关的次数，不同难度通关秘境是一个新的统计任务
                            prog = role.SecretMapInfo.GetFinishValue(arg);
                            break;
                        case 1029:
                            prog = role.GetRecord(RecordKey.TypeUnitMaxStrengthFateLevel, arg);
                            break;
                        case 1030:
                            prog = role.GetRecord(RecordKey.TypeUnitMaxTalentLevel, arg);
                            break;
                        case 1031:
                            prog = role.GetRecord(RecordKey.TypeAndQualityComponentMaxLevel, arg);
                            break;
                        case 1033:
                            prog = role.ShapeContainer.Count - 1;
                            break;
                        case 1036:
                            prog = role.DrawInfo.TotalRaceTimes;
                            break;
                        case 1037:
                            foreach (UnitEns unit in role.Player.UnitContainer.Values)
                            {
                                prog += unit.GetEquipAmount();
                            }
                            break;
                        case 1039:
                            // 1 when the secret map finish value for arg is at least 100,
                            // otherwise 0.
                            prog = role.SecretMapInfo.GetFinishValue(arg) >= 100 ? 1 : 0;
                            break;
                        case 1040:
                            prog = role.GetRecord(RecordKey.TalentMax);
                            break;
                        case 1041:
                            prog = role.GetRecord(RecordKey.GodmasterHf);
                            break;
                        case 1042:
                            foreach (UnitEns heroInfo in role.UnitContainer.Values)
                            {
                                prog += heroInfo.GetIsEquipQuality(arg, role.Player);
                            }
                            break;
                        case 1043:
                            prog = UnitPictureConfigCategory.Instance.GetActivation(role.Player);
                            break;
                        case 1044:
                            prog = role.GetRecord(RecordKey.GodmasterZdXCount);
                            break;
                        case 1045:
                            prog = role.GetRecord(RecordKey.GodmasterHfXCount);
                            break;
                        case 1046:
                            prog = role.GetRecord(RecordKey.GodmasterHyXCount);
                            break;
                        case 1047:
                            prog = role.GetPassChapter();
                            break;
                        case 1048:
                            prog = role.GetRecord(RecordKey.GodmasterMaxLv);
                            // A missing record counts as level 1.
                            prog = prog == 0 ? 1 : prog;
                            break;
                        case 1038:
                            prog = role.GetRecord(RecordKey.GodmasterColorGodmaster);
                            break;
                        case 1049:
                            prog = role.DrawInfo.TotalNormalTimes;
                            break;
                        case 1035:
                            // The stored custom record plus one.
                            prog = role.GetTaskRecord(id) + 1;
                            break;
                        case 1050:
                            {
                                bool reached = false;
                                // Sums the equip totals for arg and every quality after it in
                                // CollectionUtil's Qualities order. Example: list [a, b, c] with
                                // arg b sums b and c.
                                foreach (int quality in SingleComponent<CollectionUtil>.Instance.Qualities)
                                {
                                    if (quality == arg)
                                    {
                                        reached = true;
                                    }
                                    if (reached)
                                    {
                                        prog += role.GetRecord(RecordKey.TypeAndQualityEquipTotal, quality);
                                    }
                                }
                            }
                            break;
                        case 1057:
                            prog = role.Player.GetUnitJobScore((UnitJob)arg);
                            break;
                        case 1058:
                            prog = role.GetRecord(1531, arg);
                            break;
                        case 1059:
                            prog = role.GetRecord(RecordKey.TypeAndPlusQualityPartUpgrade, arg);
                            break;
                        case 1062:
                            prog = role.GetRecord(1533, arg);
                            break;
                        case 1073:
                            foreach (ThroneEns throne in role.Thrones.Values)
                            {
                                ThroneConfig cfg = ThroneConfigCategory.Instance.Get(throne.ClassId);
                                prog += cfg != null && cfg.Quality == (int)Quality.G40Purple ? 1 : 0;
                            }
                            break;
                        case 1078:
                            foreach (ThroneEns throne in role.Thrones.Values)
                            {
                                ThroneConfig cfg = ThroneConfigCategory.Instance.Get(throne.ClassId);
                                prog += cfg != null && cfg.Quality == (int)Quality.G50Gold ? 1 : 0;
                            }
                            break;
                        case 1074://契物强化达到XX级的个数
                            foreach (ThroneEns throne in role.Thrones.Values)
                            {
                                prog += throne.Level >= arg ? 1 : 0;
                            }
                            break;
                        case 1075:
                            prog = role.Profile.ArtisanLevel;
                            break;
                        case 1076:
                            foreach (ShapeEns shape in role.ShapeContainer.Values)
                            {
                                ShapesConfig config = ShapesConfigCategory.Instance.Get(shape.ClassId);
                                prog += config.Quality == (int)Quality.G40Purple ? 1 : 0;
                            }
                            break;
                        case 1079:
                            foreach (ShapeEns shape in role.ShapeContainer.Values)
                            {
                                ShapesConfig config = ShapesConfigCategory.Instance.Get(shape.ClassId);
                                prog += config.Quality == (int)Quality.G50Gold ? 1 : 0;
                            }
                            break;
                        case 1084:
                        case 1085:
                            prog = role.GetRecord(RecordKey.EmblemTotal, arg);
                            break;
                        case 1089:
                            prog = role.HasRecord(RecordKey.HundredNoSkill) || role.HasRecord(RecordKey.HundredHaveSkill) ? 1 : 0;
                            break;
                        case 1090:
                            prog = role.Profile.WorldTreeLevel;
                            break;
                        case 1092:
                            prog = role.GetRecord(RecordKey.GodmasterColorGodmaster);
                            break;
                        case 1095:
                            prog = role.GetRecord(1071);
                            break;
                        case 1151:
                            prog = role.GetRecord(1093);
                            break;
                        case 1098:
                            prog = role.GetRecord(1062);
                            break;
                        case 1099:
                            prog = role.GetRecord(1072);
                            break;
                        case 1100:
                            prog = role.EngineTalentInfo.Level;
                            break;
                        case 1114:
                            prog = role.GetRecord(1081);
                            break;
                        case 1093:
                            prog = role.IsExercise(arg) ? 1 : 0;
                            break;
                        case 1105:
                            var tohnoLevelConfig = TohnoLevelConfigCategory.Instance.Get(arg);
                            var star = role.TohnoInfo.GetTohnoStarByLevel(tohnoLevelConfig.Chapter, tohnoLevelConfig.SubId);
                            prog = star >= 1? 1 : 0;
                            break;
                        case 1103:
                            prog = UnityEngine.Mathf.Max(TrialTowerExtension.GetStorey(role.TrialTowerInfo, true), TrialTowerExtension.GetStorey(role.TrialTowerInfo, false));
                            break;
                        case 1108:
                            prog = role.Thrones.Count;
                            break;
                        case 1094:
                            // Membership in a legion gives 1; otherwise the custom record is used.
                            prog = role.Legion.Guid != null ? 1 : role.GetTaskRecord(id);
                        break;
                        case 1097:
                            // Region above 2 gives int.MaxValue, which meets any target.
                            prog = role.CastlePeakInfo.Region > 2? int.MaxValue : role.GetTaskRecord(id);
                        break;
                        case 1106:
                            foreach (CollectionEns collection in role.Collections.Values)
                            {
                                prog += collection.Level;
                            }
                            break;
                        case 1123:
                            foreach (FishConfig fishConfig in FishConfigCategory.Instance.Values)
                            {
                                if (fishConfig.Quality == arg)
                                {
                                    FishEns fishEns = role.Fishs.Get(fishConfig.Id);
                                    if (fishEns != null)
                                    {
                                        prog += fishEns.FishExp;
                                    }
                                }
                            }
                            break;
                        case 1124:
                            foreach (LodeEns lode in role.Lodes.Values)
                            {
                                if (lode.Level >= arg)
                                {
                                    prog += 1;
                                }
                            }
                            break;
                        case 1125:
                            int chapterNum = HeroPoetryLevelConfigCategory.Instance.GetChapterNum(arg);

                            // Highest chapter whose reward bit is set, searched from the last
                            // chapter down; 0 when none.
                            for (int chapter = chapterNum; chapter > 0; chapter--)
                            {
                                if (role.HeroPoetryInfo.CheckChapterRewardBit(arg, chapter))
                                {
                                    prog = chapter;
                                    break;
                                }
                            }
                            break;
                        case 1126:
                            prog = role.GetRecord(RecordKey.GetEngramForge);
                            break;
                        case 1127:
                            prog = role.GetRecord(RecordKey.RefineHeroSpiritCallEngramForge, arg);
                            break;
                        case 1128:
                            prog = Math.Max(TrialTowerExtension.GetStorey(role.TrialTowerInfo, true), TrialTowerExtension.GetStorey(role.TrialTowerInfo, false));
                            break;
                        case 1132:
                            prog = role.FishingInfo.FishingLevel;
                            break;
                        case 1131:
                            prog = role.Figure.TitleLevel;
                            break;
                        case 1135:
                            // Combines difficulty, level and stars as difficulty × 10000 + level ×
                            // 100 + stars. Example: 3, 12 and 45 give 31245.
                            prog = role.HolyVaultInfo.Difficulty * 10000 + role.HolyVaultInfo.Level * 100 + role.HolyVaultInfo.TotalStar;
                            break;
                        case 1136: //挑战成就
                            // Level 1 of a chapter after the first is counted as the end of the
                            // previous chapter, (chapter − 1) × 10 + 4. Otherwise chapter × 10 +
                            // level − 1. Example: chapter 3 level 2 gives 31; chapter 3 level 1
                            // gives 24.
                            if(role.ChallengeDungeonInfo.Level == 1 && role.ChallengeDungeonInfo.Chapter > 1)
                            {
                                prog = (role.ChallengeDungeonInfo.Chapter - 1) * 10 + 4;
                            }
                            else
                            {
                                prog = role.ChallengeDungeonInfo.Chapter* 10 + role.ChallengeDungeonInfo.Level - 1;
                            }
                        break;
                        case 1137: // 挑战大章节达成
                            prog = role.ChallengeDungeonInfo.Chapter - 1;
                        break;
                        case 1146: // 攻下x线的BOSS
                            prog = role.GetRecord(RecordKey.CloudPalace, arg);
                        break;
                        case 1148:
                            prog = role.GetRecord(RecordKey.DarkBloodClear);
                        break;
                        default:
                            // Ids with no special case read their custom task record.
                            prog = role.GetTaskRecord(id);
                            break;
                    }
                    if (prog >= 0)
                    {
                        return prog;
                    }
                    return 0;
                }
                else
                {
                    return role.GetDailyTaskProg(id);
                }
            }
            return 0;
        }

        //征途 获取剩余试炼次数
        public static int GetRaceTowerLeftTimes(this Role self, int race)
        {
            return self.GetRecord(RecordKey.TypeJobTowerLeftChallengeCnt, race);
        }

        //判断玩家是否完成争竞场第arg场（从0开始）
        //征途BOSS战使用
        public static bool IsExercise(this Role role, int id)
        {
            return role.Profile.IsExercise(id);
        }

        /// <summary>
        /// 演练
        /// </summary>
        /// <param name="role"></param>
        /// <param name="config"></param>
        /// <param name="prog"></param>
        /// <param name="need"></param>
        public static void GetExerciseRecive(this Role role, ExerciseRewardConfig config, ref int prog, ref int need)
        {
            // prog is added to and need is overwritten, so the caller supplies the starting
            // values.
            List<int> lists = new List<int>();
            switch (config.Type) 
            {
                case (int)ExerciseRewardConfig.UnlockType.PveAll:
                    lists = ExerciseDataConfigCategory.Instance.GetConfigs(ExerciseType.Pve, ExerciseLevelType.Beginning);
                    break;

                case (int)ExerciseRewardConfig.UnlockType.PveAdvance:
                    lists = ExerciseDataConfigCategory.Instance.GetConfigs(ExerciseType.Pve, ExerciseLevelType.Advanced);
                    break;

                case (int)ExerciseRewardConfig.UnlockType.PvpAll:
                    lists = ExerciseDataConfigCategory.Instance.GetConfigs(ExerciseType.Pvp, ExerciseLevelType.Beginning);
                    break;

                case (int)ExerciseRewardConfig.UnlockType.PvpAdvance:
                    lists = ExerciseDataConfigCategory.Instance.GetConfigs(ExerciseType.Pvp, ExerciseLevelType.Advanced);
                    break;

                case (int)ExerciseRewardConfig.UnlockType.All:
                    if (ExerciseDataConfigCategory.Instance.Values != null && ExerciseDataConfigCategory.Instance.Values.Count > 0)
                    {
                        foreach (ExerciseDataConfig item in ExerciseDataConfigCategory.Instance.Values)
                        {
                            if (item != null && role.IsExercise(item.Id))
                            {
                                prog += 1;
                            }
                        }

                        need = ExerciseDataConfigCategory.Instance.Values.Count;
                    }
                    break;
            }

            // Counts finished exercises in the chosen list and sets need to the list size. The All
            // type instead counts every exercise config above.
            if (lists != null && lists.Count > 0)
            {
                foreach (int item in lists)
                {
                    ExerciseDataConfig data = ExerciseDataConfigCategory.Instance.Get(item);
                    if (data != null && role.IsExercise(item))
                    {
                        prog += 1;
                    }
                }

                need = lists.Count;
            }
        }

        /// <summary>
        /// 判断是否已经领取演练
        /// </summary>
        /// <param name="role"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool IsExerciseReward(this Role role, int id)
        {
            return role.Profile.IsExerciseReward(id);
        }

        /// <summary>
        /// 判断服务器成就加速值
        /// </summary>
        /// <param name="self"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool CheckServerAchieveBonus(this Role role, int id)
        {
            return role.Profile.CheckServerAchieveBonus(id);
        }

        /// <summary>
        /// 更新任务里程碑记录
        /// </summary>
        /// <param name="self"></param>
        public static void UpdateTaskAppendBonus(this Role self, int condition, int value)
        {
            // Stamps the current ServerDay under the condition and value key when either the daily
            // or the weekly reward table defines that pair.
            if (TaskDailyRewardConfigCategory.Instance.CheckConditonAndValue(condition, value))
            {
                self.SetRecord(RecordKey.FinishTaskCondition, TaskAppendBonus.BuildKey(condition, value), self.Daily.ServerDay);
            }

            if (TaskWeeklyRewardConfigCategory.Instance.CheckConditonAndValue(condition, value))
            {
                self.SetRecord(RecordKey.FinishTaskCondition, TaskAppendBonus.BuildKey(condition, value), self.Daily.ServerDay);
            }
        }
        #endregion

        public static int GetHeroBagLimit(this Role self)
        {
            // Upper from the bag level config, or 600 when none exists, plus the HeroBagExpansion
            // profit.
            var cfg = UnitBagConfigCategory.Instance.Get(self.Profile.UnitBagLevel);
            int max = cfg?.Upper ?? 600;
            return max + self.GetProfitInt("HeroBagExpansion");
        }

        public static int GetHeroBagLimit(this Player self)
        {
            return self.Role.GetHeroBagLimit();
        }

        public static int GetLadderPayCount(this Role self)
        {
            // 50 plus the LadderPayCount profit.
            return 50 + self.GetProfitInt("LadderPayCount");
        }

        public static int GetLadderPayCount(this Player self)
        {
            return self.Role.GetLadderPayCount();
        }

        public static int GetLodePayCount(this Role self, LodesConfig config)
        {
            // The lode config's Pay plus the LodePayCount profit.
            return config.Pay + self.GetProfitInt("LodePayCount");
        }

        public static int GetLodePayCount(this Player self, LodesConfig config)
        {
            return self.Role.GetLodePayCount(config);
        }

        public static int GetExploreOnceExp(this Role self, int value)
        {
            return self.GetProfit(value, true, "ExploreExp");
        }

        public static int GetExploreOnceExp(this Player self, int value)
        {
            return self.Role.GetExploreOnceExp(value);
        }

        public static int GetExploreOnceGold(this Role self, int value)
        {
            // The month card adds VipCardExploreUnitExpGold × value, taken as int_value, on top of
            // the profit-adjusted gold. Example: value 1000 with a rate of 0.1 adds 100.
            int addValue = 0;
            if (self.IsInMonthCard())
            {
                Fix64 percent = CommonConfig.VipCardExploreUnitExpGold;
                addValue += (int)(percent * value).int_value;
            }
            return self.GetProfit(value, true, "ExploreGold") + addValue;
        }

        public static int GetExploreOnceGold(this Player self, int value)
        {
            return self.Role.GetExploreOnceGold(value);
        }

        public static int GetExploreOnceUnitExp(this Role self, int value)
        {
            int addValue = 0;
            if (self.IsInMonthCard())
            { 
                Fix64 percent = CommonConfig.VipCardExploreUnitExpGold;
                addValue += (int)(percent * value).int_value;
            }
            return self.GetProfit(value, true, "ExploreUnitExp") + addValue;
        }

        public static int GetExploreOnceUnitExp(this Player self, int value)
        {
            return self.Role.GetExploreOnceUnitExp(value);
        }

        public static int GetExploreOnceDust(this Role self, int value)
        {
            // A flat ExploreDustNum bonus is added before the profit, and the season card then
            // multiplies the result by 1 + VipCardExploreDust.
            value += self.ProfitData.GetAttr("ExploreDustNum").int_value;
            Fix64 percent = 0;
            if (self.IsInSeasonCard())
            {
                percent = CommonConfig.VipCardExploreDust;
            }
            return (self.GetProfit(value, true, "ExploreDust") * (1 + percent)).int_value;
        }

        public static int GetExploreOnceDust(this Player self, int value)
        {
            return self.Role.GetExploreOnceDust(value);
        }

        public static int GetExploreOnceDiamond(this Role self, int value)
        {
            return self.GetProfit(value, true, "ExploreDiamond");
        }

        public static int GetExploreOnceDiamond(this Player self, int value)
        {
            return self.Role.GetExploreOnceDiamond(value);
        }

        public static int GetExploreOnceBoxChip(this Role self, int value)
        {
            return self.GetProfit(value, true, "ExploreBox");
        }

        public static int GetExploreOnceBoxChip(this Player self, int value)
        {
            return self.Role.GetExploreOnceBoxChip(value);
        }

        /// <summary>
        /// 最大挖掘时间，单位Minute
        /// </summary>
        /// <param name="self"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int GetExploreMaxTime(this Role self)
        {
            // 720 plus the ExploreMaxTimeValue profit, multiplied by 60, then the ExploreMaxTime
            // profit applied. Example: a profit of 60 gives 46800 before that last step.
            int value = (720 + self.GetProfitInt("ExploreMaxTimeValue")) * 60;
            value = self.GetProfit(value, true, "ExploreMaxTime");
            return value;
        }

        public static int GetExploreMaxTime(this Player self)
        {
            return self.Role.GetExploreMaxTime();
        }

        public static int GetAssignBonusDiamond(this Role self, int value)
        {
            return value;
        }

        public static int GetAssignBonusDiamond(this Player self, int value)
        {
            return self.Role.GetAssignBonusDiamond(value);
        }

        public static int GetAssignBonusStone(this Role self, int value)
        {
            return value;
        }

        public static int GetAssignBonusStone(this Player self, int value)
        {
            return self.Role.GetAssignBonusStone(value);
        }

        public static int GetAssignTime(this Role self, int value)
        {
            return value;
        }

        public static int GetAssignTime(this Player self, int value)
        {
            return self.Role.GetAssignTime(value);
        }

        public static int GetPassLevelGold(this Role self, int value)
        {
            return value;
        }

        public static int GetPassLevelGold(this Player self, int value)
        {
            return self.Role.GetPassLevelGold(value);
        }

        public static int GetPassLevelExp(this Role self, int value)
        {
            return value;
        }

        public static int GetPassLevelExp(this Player self, int value)
        {
            return self.Role.GetPassLevelExp(value);
        }

        /// <summary>
        /// 获取商店商品价格
        /// </summary>
        /// <param name="self"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public static int GetShopItemPrice(this Role self, PlayShopConfig config)
        {
            // The flat reduction from the Attr profit comes first.
            int expression = config.CostCount;
            if (!string.IsNullOrEmpty(config.Attr))
            {
                expression -= self.GetProfitInt(config.Attr);
            }

            // The percentage profit applies only while a positive price remains, and the result is
            // never below 0.
            if (!string.IsNullOrEmpty(config.AttrPt) && expression > 0)
            {
                expression = self.GetProfit(expression, false, config.AttrPt);
            }

            return expression >= 0 ? expression : 0;
        }

        public static int GetShopItemPrice(this Player self, PlayShopConfig config)
        {
            return self.Role.GetShopItemPrice(config);
        }
        #region ArkLab 兵工坊(动态总动员)


        public static int GetArkLabUpgradeGold(this Role self, int value)
        {
            return value;
        }

        public static int GetArkLabUpgradeGold(this Player self, int value)
        {
            return self.Role.GetArkLabUpgradeGold(value);
        }

        public static int GetArkLabUpgradeStone(this Role self, int value)
        {
            return value;
        }

        public static int GetArkLabUpgradeStone(this Player self, int value)
        {
            return self.Role.GetArkLabUpgradeStone(value);
        }

        public static int GetArkLabUpgradeTime(this Role self, int value)
        {
            return value;
        }

        #endregion

        #region Figure 装备(功能取消)

        public static int GetHeroUpgradeCostGold(this Role self, int value)
        {
            return value;
        }

        public static int GetHeroUpgradeCostGold(this Player self, int value)
        {
            return self.Role.GetHeroUpgradeCostGold(value);
        }

        public static int GetArmorUpgradeCostGold(this Role self, int value)
        {
            return value;
        }

        public static int GetArmorUpgradeCostGold(this Player self, int value)
        {
            return self.Role.GetArmorUpgradeCostGold(value);
        }

        public static int GetAmplifierUpgradeCostGold(this Role self, int value)
        {
            return value;
        }

        public static int GetAmplifierUpgradeCostGold(this Player self, int value)
        {
            return self.Role.GetAmplifierUpgradeCostGold(value);
        }
        #endregion

        public static int GetDailyBossBuyCount(this Role self)
        {
            return self.GetProfitInt("DailyBossPayCount");
        }

        public static int GetDailyBossBuyCount(this Player self)
        {
            return self.Role.GetDailyBossBuyCount();
        }

        public static int GetDailyBossFreeCount(this Role self)
        {
            return 3;
        }

        public static int GetDailyBossFreeCount(this Player self)
        {
            return self.Role.GetDailyBossFreeCount();
        }

        public static int GetDailyBossMaxCount(this Role self)
        {
            // Three free challenges plus those bought in DailyBossInfo.
            return self.GetDailyBossFreeCount() + self.DailyBossInfo.BattleBuy;
        }

        public static int GetDailyBossMaxCount(this Player self)
        {
            return self.Role.GetDailyBossMaxCount();
        }

        public static int GetTotalDailyFreeNormalDraw(this Role self)
        {
            return 1 + self.GetProfitInt("NormalDrawFreeMore");
        }

        public static int GetTotalDailyFreeDraw(this Role self)
        {
            return 1 + self.GetProfitInt("DrawFreeMore");
        }

        public static int GetTotalDailyFreeNormalDraw(this Player self)
        {
            return self.Role.GetTotalDailyFreeNormalDraw();
        }

        public static int GetTotalDailyFreeDraw(this Player self)
        {
            return self.Role.GetTotalDailyFreeDraw();
        }

        public static int GetTotalDailyRemnantFreeDraw(this Role self)
        {
            return 1;
        }

        public static int GetTotalDailyRemnantFreeDraw(this Player self)
        {
            return self.Role.GetTotalDailyRemnantFreeDraw();
        }


        /// <summary>
        /// 遗迹抽奖最大次数
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static int GetRemnantMaxDiamondTimes(this Role self)
        {
            // 20, or 50 with the collection card.
            int maxTimes = 20;
            if (self.IsInCollectionCard())
            {
                maxTimes += 30;
            }
            return maxTimes;
        }

        public static int GetRemnantDiamondCost(this Role self, int times)
        {
            // A ten-draw costs a fixed 2000, and any other count 220 each. The collection card
            // takes 10% off with integer division. Example: 3 draws with the card cost 660 × 90 /
            // 100 = 594.
            int diamond = 0;
            if (times == 10)
            {
                diamond = 2000;
            }
            else
            {
                diamond = 220 * times;
            }
            if (self.IsInCollectionCard())
            {
                diamond = diamond * 90 / 100;
            }
            return diamond;
        }

        public static int GetTotalDailyShapeFreeDraw(this Role self)
        {
            return 1;
        }

        public static int GetTotalDailyShapeFreeDraw(this Player self)
        {
            return self.Role.GetTotalDailyShapeFreeDraw();
        }

        // 快速通关免费
        public static int GetExploreQuickFreeTimes(this Role self, long time = -1)
        {
            // 1 free; +2 with the explore card; +1 for an open KuroshioAction1 theme. The default
            // time −1 means now, since IsInFeatureCard treats 0 or less as now.
            int vipBonus = 1;
            if (self.IsInExploreCard(time))
            {
                vipBonus += 2;
            }
            Theme theme = self.GetThemeByType((int)ThemesType.KuroshioAction1);
            if(theme != null && theme.IsOpening())
            {
                vipBonus += 1;
            }

            // An open theme of type 26 adds one more.
            theme = self.GetThemeByType(26);
            if (theme != null && theme.IsOpening())
            {
                vipBonus += 1;
            }
            return vipBonus;
        }

        public static int GetExploreQuickFreeTimes(this Player self)
        {
            return self.Role.GetExploreQuickFreeTimes();
        }

        public static int GetExploreQuickMaxTimes(this Role self, long time = -1)
        {
            // 3 plus profit, +6 with the explore card, and +3 for each of the two open themes.
            // Example: a profit of 2 with the card and both themes gives 17.
            int vipBonus = 3 + self.GetProfitInt("ExploreQuickPayNum");
            if (self.IsInExploreCard(time))
            {
                vipBonus += 2;
                vipBonus += 4;
            }
            Theme theme = self.GetThemeByType((int)ThemesType.KuroshioAction1);
            if (theme != null && theme.IsOpening())
            {
                vipBonus += 1;
                vipBonus += 2;
            }

            theme = self.GetThemeByType(26);
            if (theme != null && theme.IsOpening())
            {
                vipBonus += 1;
                vipBonus += 2;
            }
            return vipBonus;
        }

        public static int GetExploreQuickMaxTimes(this Player self)
        {
            return self.Role.GetExploreQuickMaxTimes();
        }

        public static int GetShapeDrawMaxDaimondTimes(this Role self)
        {
            // 20, or 50 with the shape card.
            int maxTimes = 20;
            if (self.IsInShapeCard())
            {
                maxTimes += 30;
            }
            return maxTimes;
        }

        public static int GetShapeDrawDiamondCost(this Role self, int times)
        {
            // Same pricing as the ruin draw, discounted by the shape card.
            int diamond = 0;
            if (times == 10)
            {
                diamond = 2000;
            }
            else
            {
                diamond = 220 * times;
            }
            if (self.IsInShapeCard())
            {
                diamond = diamond * 90 / 100;
            }
            return diamond;
        }

        #region 奖励看广告 AdsBonus

        /// <summary>
        /// 获取最多奖励项个数
        /// </summary>
        /// <param name="self">self</param>
        /// <returns>奖励项个数</returns>
        public static int GetAdsBonusCount(this Role self)
        {
            return 9;
        }

        public static int GetAdsBonusCount(this Player self)
        {
            return self.Role.GetAdsBonusCount();
        }

        /// <summary>
        /// 广告奖励是否可提升
        /// </summary>
        /// <param name="self">self</param>
        /// <returns>是否可提升</returns>
        public static bool IsAdsBonusUpgraded(this Role self)
        {
            return false;
        }

        public static bool IsAdsBonusUpgraded(this Player self)
        {
            return self.Role.IsAdsBonusUpgraded();
        }

        /// <summary>
        /// 能否一键领取广告奖励
        /// </summary>
        /// <param name="self">self</param>
        /// <returns></returns>
        public static bool CanAdsAllReceive(this Role self)
        {
            return false;
        }

        public static bool CanAdsAllReceive(this Player self)
        {
            return self.Role.CanAdsAllReceive();
        }
        #endregion

        public static bool IsFreeRaceDrawUnlock(this Role self)
        {
            return false;
        }

        public static bool IsFreeRaceDrawUnlock(this Player self)
        {
            return self.Role.IsFreeRaceDrawUnlock();
        }

        #region Role Items
        /// <summary>
        /// 获取数量
        /// </summary>
        /// <param name="role">Role</param>
        /// <param name="classId">道具ID</param>
        /// <returns></returns>
        public static int GetItemNum(this Role role, int classId)
        {
            return role.Items.GetItemNum(classId);
        }

        public static int GetItemNumByIID(this Role role, long iid)
        {
            return role.Items.GetItemNumByIID(iid);
        }

        public static int GetItemOrEquipNumByIID(this Role role, long iid)
        {
            // 0 when the iid is neither an item nor an equip.
            var item =  role.GetItemOrEquip(iid);
            return item?.Amount ?? 0;
        }

        public static ItemEns GetItemOrEquip(this Role role, long iid) {
            // Searches the bag first, then equips; EquipEns is returned as an ItemEns.
            var item =  role.GetItem(iid);
            return item != null ? item : role.GetEquip(iid);
        }

        public static ItemEns GetItem(this Role role, long iid)
        {
            return role.Items.GetItem(iid);
        }

        public static EquipEns GetEquip(this Role role, long iid)
        {
            // Equips are keyed by the iid passed through RadixHelper.UID.
            return role.Equips.Query<EquipEns>(RadixHelper.UID(iid));
        }

        public static HeroEquipEns GetHeroEquip(this Role role, long iid)
        {
            return role.HeroEquips.Get(iid);
        }
        #endregion

        /// <summary>
        /// 已使用仓储空间
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public static int GetUsedSpace(this Role self)
        {
            // Cells used: each bag entry with a positive amount whose config takes space. Items
            // with no config take none.
            int result = 0;
            foreach (ItemEns item in self.Items.Values)
            {
                if (item.Amount > 0)
                {
                    ItemConfig cfg = ItemConfigCategory.Instance.Get(item.ClassId);
                    if (cfg != null && !cfg.NoSpace) {
                        ++result;
                    }
                }
            }
            // Every equip entry takes one cell, whether it is a single gold equip or a stack of
            // lower ones.
            foreach (EquipEns equip in self.Equips.Values)
            {
                ++result;
            }

            // Every emblem takes one cell.
            result += self.Emblems.Count;

            return result;
        }

        /// <summary>
        /// 检查奖励溢出错误代码 null无错误
        /// </summary>
        /// <param name="role">发送角色</param>
        /// <param name="bonus">物品信息</param>
        /// <returns>存在为</returns>
        public static string CheckBonus(this Role role, BonusInfo bonus)
        {
            // Wraps the single bonus in an array and uses the list check.
            return role.CheckBonus(new BonusInfo[] { bonus });
        }

        /// <summary>
        /// 检查奖励溢出错误代码 null无错误
        /// </summary>
        /// <param name="role">发送角色</param>
        /// <param name="list">奖励列表</param>
        /// <returns>存在为</returns>
        public static string CheckBonus(this Role role, IList<DData> list)
        {
            // Restores BonusInfo objects from the DData list first.
            return role.CheckBonus(BonusInfo.Restore(list));
        }

        /// <summary>
        /// 检查奖励溢出错误代码 null无错误
        /// </summary>
        /// <param name="role">发送角色</param>
        /// <param name="bonus">物品信息</param>
        /// <returns>存在为</returns>
        public static string CheckBonus(this Role role, IList<BonusInfo> list)
        {
            // An empty or null list always fits.
            if (list == null || list.Count <= 0)
                return null;

            // 合并任性物品
            var sameItems = BonusInfos.Create().Add(list).Export();
            // Same items are merged first so stacking is judged on totals. Each merged bonus then
            // takes its cells from the free cells, and the first shortfall returns Bag_Full.
            // Example: 3 free cells and two bonuses needing 2 each fail on the second.
            int remaining = ItemHelper.MAX_ITEM_LIMIT - role.GetUsedSpace();
            foreach (var bonus in sameItems)
            {
                remaining -= role.GetRequireBagCount(bonus);

                if (remaining < 0)
                    return "Bag_Full";
            }

            return null;
        }


        /// <summary>
        /// 检查特殊邮件奖励错误代码 null无错误
        /// </summary>
        /// <param name="role"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public static string CheckSpecialMailBonus(this Role role, IList<BonusInfo> list)
        {
            if (list == null || list.Count <= 0)
                return null;

            // 合并任性物品
            var sameItems = BonusInfos.Create().Add(list).Export();
            // Only reward board points are checked.
            foreach (var bonus in sameItems)
            {
                switch (bonus.ClassId)
                {
                    case ItemConstId.RewardBoardPoints:
                        var maxPoints = role.Player.GetMaxRewardBoardPoints();
                        var curPoints = role.GetItemNum(ItemConstId.RewardBoardPoints);
                        // Refused when current points plus the bonus reach or pass the player's
                        // maximum.
                        if (curPoints + bonus.Amount >= maxPoints)
                        {
                            return SmartCode.RewardBoardPointsFull;
                        }
                        break;
                }
            }

            return null;
        }

        /// <summary>
        /// 计算单个奖励所需要的格子数量
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private static int GetRequireBagCount(this Role role, BonusInfo info)
        {
            // Types stored outside the bag need no cell.
            switch (info.Type)
            {
                case ItemType.Gold:
                case ItemType.Diamond:
                case ItemType.Exp:
                case ItemType.Unit:
                case ItemType.Collection:
                case ItemType.Fake:
                case ItemType.Voucher:
                    return 0;
                // Shapes need one cell until UnlockShape, since before it they are stored as
                // items.
                case ItemType.Shape:
                    return role.IsUnlock(UnlockCondition.UnlockShape) ? 0 : 1;
                // Gold-or-better equips need one cell per copy; lower ones stack in one.
                case ItemType.Equip:
                     // 特殊处理金装备
                    var quality = ItemConfigCategory.Instance.GetItemQuality(info.ClassId);
                    if (quality.IsGreaterOrEqual(Quality.Gold))
                    {
                        return info.Amount;
                    }

                    return 1;
                default:
                    return role.GetRequireBagCount(info.ClassId, info.Amount);
            }
        }

        public static string CheckBonus(this Role role, int classId, int amount)
        {
            // 0会判定为需要检查背包上限而引发报错
            var requireBagCount = role.GetRequireBagCount(classId, amount);
            // Bag_Full only when at least one cell is needed and fewer are free.
            if (requireBagCount > 0 && requireBagCount > ItemHelper.MAX_ITEM_LIMIT - role.GetUsedSpace())
                return "Bag_Full";

            return null;
        }

        /// <summary>
        /// 计算得出多少格物品
        /// </summary>
        /// <param name="role"></param>
        /// <param name="classId"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        private static int GetRequireBagCount(this Role role, int classId, int count)
        {
            // itemClassId正确性判断
            var config = ItemConfigCategory.Instance.Get(classId);
            // An unknown id is assumed to need one cell per unit.
            if (config == null)
                return count;

            // 无驻留格子/其他【符文】检查空间
            if (config.NoSpace || config.ItemType == ItemType.Fake)
            {
                return 0;
            }

            // Equip and hundred-equip items use the same gold rule as BonusInfo equips.
            var max = config.Limit;
            var itemType = ItemConfigCategory.Instance.GetItemType(classId);
            if (ItemType.Equip.Is(itemType) || ItemType.EquipHundred.Is(itemType))
            {
                var quality = config.Quality;
                // 金装以上需要计算格子
                if (quality.IsQualityGreaterOrEqual(Quality.Gold))
                    return count;

                return 1;
            }

            // 限制某值
            if (max > 0)
            {
                // Free room in existing stacks is used first, and 0 is returned once it covers the
                // count.
                var items = role.Items.FindByClassId(classId);
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        count -= max - item.Amount;
                        if (count <= 0)
                            return 0;
                    }
                }
                // ceil(rest / Limit) new stacks. Example: Limit 99 with one stack of 90 and 30
                // added leaves 21, needing 1 cell.
                return (count + max - 1) / max;
            }

            // Unlimited items need a cell only when no stack exists yet.
            var bagItem = role.Items.GetItem(classId);
            return bagItem == null ? 1 : 0;
        }

        /// <summary>
        /// 检测消耗
        /// </summary>
        public static bool CheckCost(this Role self, int classId, int amount)
        {
            // Negative amounts are logged and refused; 0 passes for any class id.
            if (amount < 0)
            {
                Log.Error($"消耗错误：Item【{classId}】,Num:【{amount}】");
                return false;
            }

            // Currencies check their balances; anything else checks the bag count.
            switch (classId)
            {
                case ItemConstId.Gold: // 金币
                    return self.CheckGold(amount);
                case ItemConstId.Diamond: // 钻石
                    return self.CheckDiamond(amount);
                case ItemConstId.UnitExp: // 英雄经验
                    return self.CheckUnitExp(amount);
                default: // 背包道具
                    return self.GetItemNum(classId) >= amount;
            }
        }

        public static string CheckCostX(this Role self, int classId, int amount)
        {
            // Same checks as CheckCost, but the result is an error code naming the short resource,
            // or null when affordable.
            if (amount < 0)
            {
                Log.Error($"消耗错误：Item【{classId}】,Num:【{amount}】");
                return ErrorCode.ERR_DataError;
            }

            switch (classId)
            {
                case ItemConstId.Gold: // 金币
                    if (!self.CheckGold(amount))
                        return ErrorCode.ERR_NotEnough_Gold;
                    break;
                case ItemConstId.Diamond: // 钻石
                    if (!self.CheckDiamond(amount))
                        return ErrorCode.ERR_NotEnough_Diamond;
                    break;
                case ItemConstId.UnitExp: // 英雄经验
                    if (!self.CheckUnitExp(amount))
                        return ErrorCode.ERR_NotEnough_UnitExp;
                    break;
                default: // 背包道具
                    if (self.GetItemNum(classId) < amount)
                        return ErrorCode.ERR_NotEnough_Item;
                    break;
            }

            return null;
        }

        #region 盲盒奖励获取
        /// <summary>
        /// 金币盲盒
        /// </summary>
        /// <param name="self"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static RewardInfos GetCoinBox(this Player self, int count,bool isShop)
        {
            RewardInfos reward = new RewardInfos();
            // Gold per box is the explore gold product at the player's explore chapter and level.
            ExploreConfig exploreCfg = ExploreConfigCategory.Instance.GetConfig((int)ExploreConfig.ProductType.Gold);
            (int chapter, int chapterLevel) = self.ExploreInfo.GetChapterLevel();
            // count boxes give count × that gold; a product of 0 or less gives an empty reward.
            int gold = exploreCfg.GetProduct(chapter, chapterLevel);
            if (gold > 0)
            {
                var sum = count * gold;
                reward.Add(ItemConstId.Gold, (long)sum, 0);
            }
            return reward;
        }

        /// <summary>
        /// 角色经验盲盒
        /// </summary>
        /// <param name="self"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static RewardInfos GetUnitExpBox(this Player self, int count)
        {
            RewardInfos reward = new RewardInfos();
            // Unit exp per box from the explore product, multiplied by count.
            ExploreConfig exploreCfg = ExploreConfigCategory.Instance.GetConfig((int)ExploreConfig.ProductType.UnitExp);
            (int chapter, int chapterLevel) = self.ExploreInfo.GetChapterLevel();
            int gold = exploreCfg.GetProduct(chapter, chapterLevel);
            if (gold > 0)
            {
                reward.Add(ItemConstId.UnitExp, (long)(gold * count), 0);
            }
            return reward;
        }

        /// <summary>
        /// 玩家经验盲盒
        /// </summary>
        /// <param name="self"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static RewardInfos GetExpBox(this Player self, int count)
        {
            RewardInfos reward = new RewardInfos();
            ExploreConfig exploreCfg = ExploreConfigCategory.Instance.GetConfig((int)ExploreConfig.ProductType.Exp);
            (int chapter, int chapterLevel) = self.ExploreInfo.GetChapterLevel();
            int gold = exploreCfg.GetProduct(chapter, chapterLevel);
            if (gold > 0)
            {
                reward.Add(ItemConstId.Exp, (long)(gold * count), 0);
            }
            return reward;
        }

        /// <summary>
        /// 玩家碎晶盲盒
        /// </summary>
        /// <param name="self"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static RewardInfos GetDustBox(this Player self, int count)
        {
            RewardInfos reward = new RewardInfos();
            // Dust from the explore product at the player's explore position.
            var cfg = ExploreConfigCategory.Instance.GetConfig((int)ExploreConfig.ProductType.Dust);
            (int chapter, int chapterLevel) = self.ExploreInfo.GetChapterLevel();
            int dust = cfg.GetProduct(chapter, chapterLevel);
            if (dust > 0)
            {
                // dust × count × 60 / interval, where interval comes from the config for this
                // role. Example: dust 5, count 2 and interval 10 give 60.
                int interval = cfg.GetInterval(self.Role);
                reward.Add(ItemConstId.Dust, (long)(dust * count * 60 / (int)interval), 0);
            }
            return reward;
        }
        #endregion
        #region  每日任务 Daily Task
        //每日任务完成进度
        public static int GetDailyTaskProg(this Role self, int id)
        {
            // Reads the progress field of the packed daily record; a task never touched gives 0.
            int bits = self.GetDailyRecord(RecordKey.TypeDailyTask, id);
            return BitsHelper.GetBitsValue(bits, 1, DAILY_TASK_PROG_BITS);
        }

        //每日任务完成进度设置
        public static void AddDailyTaskProg(this Role self, int id, int prog = 1)
        {
            // Adds to the current progress.
            var bits = self.GetDailyRecord(RecordKey.TypeDailyTask, id);
            prog += BitsHelper.GetBitsValue(bits, 1, DAILY_TASK_PROG_BITS);
            // Clamped at the field's 65535 maximum so the sum stays inside the progress field.
            if (prog > MAX_DAILY_TASK_PROG)
            {
                prog = MAX_DAILY_TASK_PROG;
            }
            // The new progress is written back into the same record value that holds the claim
            // flag.
            self.SetDailyRecord(RecordKey.TypeDailyTask, id, BitsHelper.SetBitsValue(bits, 1, DAILY_TASK_PROG_BITS, prog), null, false);
        }

        //每日任务完成进度设置初始化
        public static void SetDailyTaskProg(this Role self, int id)
        {
            //只设置初始化
            var bits = self.GetDailyRecord(RecordKey.TypeDailyTask, id);
            // Seeds progress to 1 only while it is still 0, so existing progress is kept.
            var prog = BitsHelper.GetBitsValue(bits, 1, DAILY_TASK_PROG_BITS);
            if (prog == 0)
            {
                self.SetDailyRecord(RecordKey.TypeDailyTask, id, BitsHelper.SetBitsValue(bits, 1, DAILY_TASK_PROG_BITS, 1), null, false);
            }
        }

        //每日任务领取标示设置
        public static void SetDailyTaskBonus(this Role self, int id)
        {
            // Sets the claim bit on the same record value that holds progress.
            var bits = self.GetDailyRecord(RecordKey.TypeDailyTask, id);
            BitsHelper.SetBit(ref bits, DAILY_TASK_BONUS_BIT, true);
            self.SetDailyRecord(RecordKey.TypeDailyTask, id, bits);
        }

        //每日任务领取标示获取
        public static bool IsDailyTaskBonus(this Role self, int id)
        {
            // True once SetDailyTaskBonus has run for this task today.
            var bits = self.GetDailyRecord(RecordKey.TypeDailyTask, id);
            return BitsHelper.CheckBit(bits, DAILY_TASK_BONUS_BIT);
        }

        //每日任务活跃度领取设置
        //不独立设置 更改框架
        //设置idea 活跃度相当于页签
        public static void SetDailyActiveBonus(this Role self, int id)
        {
            // Stores the highest active-reward id claimed today; claims go in order.
            self.SetDailyRecord(RecordKey.TypeDailyActive, id);
        }

        //每日任务活跃度领取获取
        public static bool IsDailyActiveBonus(this Role self, int id)
        {
            // Every id at or below the stored one counts as claimed.
            return id <= self.GetDailyRecord(RecordKey.TypeDailyActive);
        }

        //刷新每日任务该系见taskid的进度显示
        public static void RefreshDailyTaskProg(this Role self, int id)
        {
            // Tells the client to refresh the progress shown for the task id.
            self.AddExtraMessage(ClientEx.UpdateDailyTaskProg, id);
        }
        #endregion

        #region 游戏内记录
        //记录玩家成就类任务自定义数值，方便自由计算
        public static void AddTaskRecord(this Role self, int id, int value = 1)
        {
            // Custom task records are stored under TypeCustom, keyed by the id minus CustomNum.
            int sub = id - TaskPoolIdDefine.CustomNum;
            self.AddRecord(RecordKey.TypeCustom, sub, value);
        }

        public static void SetTaskRecord(this Role self, int id, int value)
        {
            int sub = id - TaskPoolIdDefine.CustomNum;
            self.SetRecord(RecordKey.TypeCustom, sub, value);
        }

        //设置成就类任务自定义最大值
        public static void SetTaskMaxRecord(this Role self, int id, int value)
        {
            int sub = id - TaskPoolIdDefine.CustomNum;
            // Only raises the record.
            if (value > self.GetRecord(RecordKey.TypeCustom, sub))
            {
                self.SetRecord(RecordKey.TypeCustom, sub, value);
            }
        }

        public static int GetTaskRecord(this Role self, int id)
        {
            // Reads the custom record at the same offset key.
            int sub = id - TaskPoolIdDefine.CustomNum;
            return self.GetRecord(RecordKey.TypeCustom, sub);
        }

        //刷新每日任务该系见taskid的进度显示
        public static void RefreshTaskProg(this Role self, int id = 0)
        {
            // id defaults to 0.
            self.AddExtraMessage(ClientEx.UpdateTaskProg, id);
        }
        #endregion 游戏内记录

        #region  微型任务 weekly Task
        //微型任务完成进度
        public static int GetWeeklyTaskProg(this Role self, int id)
        {
            // Same packed layout as daily tasks, stored in WeeklyRecord.
            int bits = self.GetWeeklyRecord(RecordKey.TypeWeekTask, id);
            return BitsHelper.GetBitsValue(bits, 1, WEEK_TASK_PROG_BITS);
        }

        //微型任务完成进度设置
        public static void AddWeeklyTaskProg(this Role self, int id, int prog = 1)
        {
            // Adds to progress, clamps at 65535, and writes back into the same record value.
            var bits = self.GetWeeklyRecord(RecordKey.TypeWeekTask, id);
            prog += BitsHelper.GetBitsValue(bits, 1, WEEK_TASK_PROG_BITS);
            if (prog > MAX_WEEK_TASK_PROG)
            {
                prog = MAX_WEEK_TASK_PROG;
            }
            self.SetWeeklyRecord(RecordKey.TypeWeekTask, id, BitsHelper.SetBitsValue(bits, 1, WEEK_TASK_PROG_BITS, prog), null, false);
        }

        //微型任务完成进度设置初始化
        public static void SetWeeklyTaskProg(this Role self, int id)
        {
            //只设置初始化
            var bits = self.GetWeeklyRecord(RecordKey.TypeWeekTask, id);
            // Seeds weekly progress to 1 only while it is still 0.
            var prog = BitsHelper.GetBitsValue(bits, 1, WEEK_TASK_PROG_BITS);
            if (prog == 0)
            {
                self.SetWeeklyRecord(RecordKey.TypeWeekTask, id, BitsHelper.SetBitsValue(bits, 1, WEEK_TASK_PROG_BITS, 1), null, false);
            }
        }

        //微型任务领取标示设置
        public static void SetWeeklyTaskBonus(this Role self, int id)
        {
            // Sets the weekly claim bit.
            var bits = self.GetWeeklyRecord(RecordKey.TypeWeekTask, id);
            BitsHelper.SetBit(ref bits, WEEK_TASK_BONUS_BIT, true);
            self.SetWeeklyRecord(RecordKey.TypeWeekTask, id, bits);
        }

        //微型任务领取标示获取
        public static bool IsWeeklyTaskBonus(this Role self, int id)
        {
            var bits = self.GetWeeklyRecord(RecordKey.TypeWeekTask, id);
            return BitsHelper.CheckBit(bits, WEEK_TASK_BONUS_BIT);
        }

        //微型任务活跃度领取设置
        //不独立设置 更改框架
        //设置idea 活跃度相当于页签
        public static void SetWeeklyActiveBonus(this Role self, int id)
        {
            // Stores the highest weekly active-reward id claimed.
            self.SetWeeklyRecord(RecordKey.TypeWeekActive, id);
        }

        //微型任务活跃度领取获取
        public static bool IsWeeklyActiveBonus(this Role self, int id)
        {
            // Every id at or below the stored one counts as claimed.
            return id <= self.GetWeeklyRecord(RecordKey.TypeWeekActive);
        }

        //刷新微型任务该系见taskid的进度显示
        public static void RefreshtWeeklyTaskProg(this Role self, int id)
        {
            self.AddExtraMessage(ClientEx.UpdateWeeklyTaskProg, id);
        }
        #endregion

        #region 记录
        static string GetRecordKey(int type)
        {
            // Keys come from RecordKey, one per type or per type and subtype.
            return RecordKey.GetKey(type);
        }

        static string GetRecordKey(int type, int subType)
        {
            return RecordKey.GetKey(type, subType);
        }

        /// <summary>
        /// Status types are kept as flags through a BitFlagValue instead of int values.
        /// </summary>
        static BitFlagValue GetRecordFlagValue(int type)
        {
            return RecordKey.GetFlagValue(type);
        }

        public static bool SetRecord(this Role self, int type, bool flag, Action callback = null)
        {
            // Status types keep the flag in a status bitset. Returns whether the flag changed, and
            // the old value sent is the opposite of the new flag.
            if (RecordKey.IsStatus(type))
            {
                if (self.Record.CheckStatus(type) != flag)
                {
                    self.Record.SetStatus(type, flag);
                    self.SendRecord(type, callback, flag ? 0 : 1);
                    return true;
                }
                else
                    return false;
            }
            else
            {
                // Int types store true as 1 and false as 0, and are written only when presence
                // changes.
                if (self.HasRecord(type) != flag)
                {
                    self.SetRecord(type, flag ? 1 : 0, callback);
                    return true;
                }
                else
                    return false;
            }
        }

        public static bool SetRecord(this Role self, int type, int subType, bool flag, Action callback = null)
        {
            if (RecordKey.IsStatus(type))
            {
                // Subtype flags are kept through the type's BitFlagValue; same change-only rule.
                var value = GetRecordFlagValue(type);
                if (value.Check(self.Record, subType) != flag)
                {
                    value.Set(self.Record, subType, flag);
                    self.SendRecord(type, subType, callback, flag ? 0 : 1);
                    return true;
                }
                else
                    return false;
            }
            else
            {
                if (self.HasRecord(type, subType) != flag)
                {
                    self.SetRecord(type, subType, flag ? 1 : 0, callback);
                    return true;
                }
                else
                    return false;
            }
        }

        public static void SetRecord(this Role self, int type, int value, Action callback = null)
        {
            var key = GetRecordKey(type);
            // Always writes and always adds UpdateRecord with the old value, even when the value
            // does not change.
            var oldValue = self.Record.GetInt(key, 0);
            self.Record.SetInt(key, value);
            self.SendRecord(type, callback, oldValue);
        }
        public static void SetRecord(this Role self, int type, int subType, int value, Action callback = null)
        {
            var key = GetRecordKey(type, subType);
            var oldValue = self.Record.GetInt(key, 0);
            self.Record.SetInt(key, value);
            self.SendRecord(type, subType, callback, oldValue);
        }

        public static bool SetMaxRecord(this Role self, int type, int value, Action callback = null)
        {
            var key = GetRecordKey(type);
            var oldValue = self.Record.GetInt(key, 0);
            // Writes and notifies only on a strict increase; returns whether it did.
            if (oldValue < value)
            {
                self.Record.SetInt(key, value);
                self.SendRecord(type, callback, oldValue);
                return true;
            }
            return false;
        }

        public static bool SetMaxRecord(this Role self, int type, int subType, int value, Action callback = null)
        {
            var key = GetRecordKey(type, subType);
            var oldValue = self.Record.GetInt(key, 0);
            if (oldValue < value)
            {
                self.Record.SetInt(key, value);
                self.SendRecord(type, subType, callback, oldValue);
                return true;
            }

            return false;
        }

        public static void AddRecord(this Role self, int type, int value = 1, Action callback = null)
        {
            var key = GetRecordKey(type);
            var oldValue = self.Record.GetInt(key, 0);
            // Saturating add: when value exceeds the room below int.MaxValue the record stays at
            // int.MaxValue instead of wrapping. Example: old int.MaxValue − 5 plus 10 gives
            // int.MaxValue.
            int curValue = int.MaxValue - oldValue < value ? int.MaxValue : oldValue + value;
            self.Record.SetInt(key, curValue);
            self.SendRecord(type, callback, oldValue);
        }

        public static void AddRecord(this Role self, int type, int subType, int value, Action callback = null)
        {
            var key = GetRecordKey(type, subType);
            var oldValue = self.Record.GetInt(key, 0);
            int curValue = int.MaxValue - oldValue < value ? int.MaxValue : oldValue + value;
            self.Record.SetInt(key, curValue);
            self.SendRecord(type, subType, callback, oldValue);
        }

        public static void RemoveRecord(this Role self, int type, Action callback = null)
        {
            // Deletes the key, so later reads give 0; the update carries the value before
            // deletion.
            var key = GetRecordKey(type);
            var oldValue = self.Record.GetInt(key, 0);
            self.Record.Remove(key);
            self.SendRecord(type, callback, oldValue);
        }

        public static void RemoveRecord(this Role self, int type, int subType, Action callback = null)
        {
            var key = GetRecordKey(type, subType);
            var oldValue = self.Record.GetInt(key, 0);
            self.Record.Remove(key);
            self.SendRecord(type, subType, callback, oldValue);
        }

        public static int GetRecord(this Role self, int type)
        {
            // A missing record reads as 0.
            return self.Record.GetInt(GetRecordKey(type), 0);
        }

        public static int GetRecord(this Role self, int type, int subType)
        {
            return self.Record.GetInt(GetRecordKey(type, subType), 0);
        }

        public static DData DumpRecord(this Role self, int type, int maxSubType, int startSubType = 1)
        {
            // Status types dump their flags up to maxSubType.
            if (RecordKey.IsStatus(type))
            {
                return GetRecordFlagValue(type).Dump(self.Record, maxSubType);
            }

            // Int types copy each present key from startSubType to maxSubType, inclusive, skipping
            // missing ones.
            DData ret = new DData();
            for (int i = startSubType; i <= maxSubType; i++)
            {
                string key = GetRecordKey(type, i);
                if (self.Record.Contains(key))
                {
                    ret.Set(key, self.Record.GetInt(key, 0));
                }
            }
            return ret;
        }

        public static bool HasRecord(this Role self, int type)
        {
            // Status types check the flag.
            if (RecordKey.IsStatus(type))
            {
                return self.Record.CheckStatus(type);
            }

            // Int records count as present only when positive.
            return self.Record.GetInt(GetRecordKey(type), 0) > 0;
        }

        public static bool HasRecord(this Role self, int type, int subType)
        {
            if (RecordKey.IsStatus(type))
            {
                var value = GetRecordFlagValue(type);
                return value.Check(self.Record, subType);
            }

            return self.Record.GetInt(GetRecordKey(type, subType), 0) > 0;
        }

        static void SendRecord(this Role self, int type, Action callback = null, int oldValue = 0)
        {
            // Adds UpdateRecord with the type, subtype 0 and the old value.
            self.AddExtraMessage(ClientEx.UpdateRecord, type, 0, oldValue);
        }
        static void SendRecord(this Role self, int type, int subType, Action callback = null, int oldValue = 0)
        {
            self.AddExtraMessage(ClientEx.UpdateRecord, type, subType, oldValue);
        }
        #endregion

        #region 每日游戏内记录
        public static bool SetDailyRecord(this Role self, int type, bool flag, Action callback = null, bool notify = true)
        {
            // Same flag rules as SetRecord, applied to DailyRecord.
            if (RecordKey.IsStatus(type))
            {
                if (self.DailyRecord.CheckStatus(type) != flag)
                {
                    self.DailyRecord.SetStatus(type, flag);
                    self.SendDailyRecord(type, callback, notify, flag ? 0 : 1);
                    return true;
                }
                else
                    return false;
            }
            else
            {
                if (self.HasDailyRecord(type) != flag)
                {
                    self.SetDailyRecord(type, flag ? 1 : 0, callback, notify);
                    return true;
                }
                else
                    return false;
            }
        }

        public static bool SetDailyRecord(this Role self, int type, int subType, bool flag, Action callback = null, bool notify = true)
        {
            if (RecordKey.IsStatus(type))
            {
                var value = GetRecordFlagValue(type);
                if (value.Check(self.DailyRecord, subType) != flag)
                {
                    value.Set(self.DailyRecord, subType, flag);
                    self.SendDailyRecord(type, subType, callback, notify, flag ? 0 : 1);
                    return true;
                }
                else
                    return false;
            }
            else
            {
                if (self.HasDailyRecord(type, subType) != flag)
                {
                    self.SetDailyRecord(type, subType, flag ? 1 : 0, callback, true);
                    return true;
                }
                else
                    return false;
            }
        }

        public static void SetDailyRecord(this Role self, int type, int value, Action callback = null, bool notify = true)
        {
            var key = GetRecordKey(type);
            var oldValue = self.DailyRecord.GetInt(key, 0);
            self.DailyRecord.SetInt(key, value);
            self.SendDailyRecord(type, callback, notify, oldValue);
        }

        public static void SetDailyRecord(this Role self, int type, int subType, int value, Action callback = null, bool notify = true)
        {
            var key = GetRecordKey(type, subType);
            // For daily task records the old value sent is the decoded progress, not the raw
            // packed value, so the client compares progress with progress.
            var oldValue = type == RecordKey.TypeDailyTask ? self.GetDailyTaskProg(subType) : self.DailyRecord.GetInt(key, 0);
            self.DailyRecord.SetInt(key, value);
            self.SendDailyRecord(type, subType, callback, notify, oldValue);
        }

        public static void AddDailyRecord(this Role self, int type, int value, Action callback = null)
        {
            var key = GetRecordKey(type);
            var oldValue = self.DailyRecord.GetInt(key, 0);
            // Same saturating add as AddRecord.
            int curValue = int.MaxValue - oldValue < value ? int.MaxValue : oldValue + value;
            self.DailyRecord.SetInt(key, curValue);
            self.SendDailyRecord(type, callback, true, oldValue);
        }

        public static void AddDailyRecord(this Role self, int type, int subType, int value, Action callback = null)
        {
            var key = GetRecordKey(type, subType);
            var oldValue = type == RecordKey.TypeDailyTask ? self.GetDailyTaskProg(subType) : self.DailyRecord.GetInt(key, 0);
            int curValue = int.MaxValue - oldValue < value ? int.MaxValue : oldValue + value;
            self.DailyRecord.SetInt(key, curValue);
            self.SendDailyRecord(type, subType, callback, true, oldValue);
        }

        public static void RemoveDailyRecord(this Role self, int type, Action callback = null)
        {
            var key = GetRecordKey(type);
            // Deletes the key and sends the update with an old value of 0.
            self.DailyRecord.Remove(key);
            self.SendDailyRecord(type, callback, true);
        }

        public static void RemoveDailyRecord(this Role self, int type, int subType, Action callback = null)
        {
            var key = GetRecordKey(type, subType);
            var oldValue = type == RecordKey.TypeDailyTask ? self.GetDailyTaskProg(subType) : self.DailyRecord.GetInt(key, 0);
            self.DailyRecord.Remove(key);
            self.SendDailyRecord(type, subType, callback, true, oldValue);
        }

        public static int GetDailyRecord(this Role self, int type)
        {
            // A missing daily record reads as 0.
            return self.DailyRecord.GetInt(GetRecordKey(type), 0);
        }

        public static int GetDailyRecord(this Role self, int type, int subType)
        {
            return self.DailyRecord.GetInt(GetRecordKey(type, subType), 0);
        }

        public static bool HasDailyRecord(this Role self, int type)
        {
            // Same presence rules as HasRecord, applied to DailyRecord.
            if (RecordKey.IsStatus(type))
            {
                return self.DailyRecord.CheckStatus(type);
            }

            return self.DailyRecord.GetInt(GetRecordKey(type), 0) > 0;
        }

        public static bool HasDailyRecord(this Role self, int type, int subType)
        {
            if (RecordKey.IsStatus(type))
            {
                var value = GetRecordFlagValue(type);
                return value.Check(self.DailyRecord, subType);
            }

            return self.DailyRecord.GetInt(GetRecordKey(type, subType), 0) > 0;
        }

        static void SendDailyRecord(this Role self, int type, Action callback = null, bool notify = true, int oldValue = 0)
        {
            self.AddExtraMessage(ClientEx.UpdateDailyRecord, type, 0, oldValue);
        }
        static void SendDailyRecord(this Role self, int type, int subType, Action callback = null, bool notify = true, int oldValue = 0)
        {
            self.AddExtraMessage(ClientEx.UpdateDailyRecord, type, subType, oldValue);
        }
        #endregion

        #region 周游戏内记录
        public static int GetWeeklyRecord(this Role self, int type, int subType)
        {
            return self.WeeklyRecord.GetInt(GetRecordKey(type, subType), 0);
        }

        public static int GetWeeklyRecord(this Role self, int type)
        {
            return self.WeeklyRecord.GetInt(GetRecordKey(type), 0);
        }

        public static void SetWeeklyRecord(this Role self, int type, int subType, int value, Action callback = null, bool notify = true)
        {
            // Weekly updates carry no old value.
            self.WeeklyRecord.SetInt(GetRecordKey(type, subType), value);
            self.SendWeeklyRecord(type, subType, callback, notify);
        }

        public static void SetWeeklyRecord(this Role self, int type, int value, Action callback = null, bool notify = true)
        {
            // Writes the plain weekly key and adds its update.
            self.WeeklyRecord.SetInt(GetRecordKey(type), value);
            self.SendWeeklyRecord(type, callback, notify);
        }

        /// <summary>
        /// Same presence rules, applied to WeeklyRecord.
        /// </summary>
        public static bool HasWeeklyRecord(this Role self, int type)
        {
            if (RecordKey.IsStatus(type))
            {
                return self.WeeklyRecord.CheckStatus(type);
            }

            return self.WeeklyRecord.GetInt(GetRecordKey(type), 0) > 0;
        }

        public static bool HasWeeklyRecord(this Role self, int type, int subType)
        {
            if (RecordKey.IsStatus(type))
            {
                var value = GetRecordFlagValue(type);
                return value.Check(self.WeeklyRecord, subType);
            }

            return self.WeeklyRecord.GetInt(GetRecordKey(type, subType), 0) > 0;
        }

        static void SendWeeklyRecord(this Role self, int type, Action callback = null, bool notify = true)
        {
            // Adds UpdateWeeklyRecord with only the type.
            self.AddExtraMessage(ClientEx.UpdateWeeklyRecord, type);
        }

        static void SendWeeklyRecord(this Role self, int type, int subType, Action callback = null, bool notify = true)
        {
            self.AddExtraMessage(ClientEx.UpdateWeeklyRecord, type, subType);
        }
        #endregion

        /// <summary>
        /// 铜赠送次数
        /// </summary>
        /// <param name="self"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static int GetGoldPresentNum(this Role self, int index)
        {
            // index must be 0 to 2, by CoinItem; anything above Coupon_1hFrom gives 0.
            if (index > (int)ExploreConfig.CoinItem.Coupon_1hFrom) //index取值0到2
            {
                return 0;
            }
            int num = 0;
            int numMax = CommonConfig.GoldPresentNum[index];

            // While CreateDay is at most 3, the daily cap rises by 3.
            if (self.Player.CreateDay <= 3)
            {
                numMax += 3;
            }

            // Remaining is the cap minus today's uses for that coupon. Example: cap 5 + 3 with 4
            // used gives 4.
            switch (index)
            {
                case (int)ExploreConfig.CoinItem.Coupon_3hFrom:
                    num = self.GetDailyRecord(RecordKey.TypeCouponFrom3);
                    return numMax - num;
                case (int)ExploreConfig.CoinItem.Coupon_2hFrom:
                    num = self.GetDailyRecord(RecordKey.TypeCouponFrom2);
                    return numMax - num;
                case (int)ExploreConfig.CoinItem.Coupon_1hFrom:
                    num = self.GetDailyRecord(RecordKey.TypeCouponFrom1);
                    return numMax - num;
                default:
                    return 0;
            }
        }

        public static void SetGoldPresentNum(this Role self, int index)
        {
            // Counts one use in the matching daily record; other indices are ignored.
            switch (index)
            {
                case (int)ExploreConfig.CoinItem.Coupon_3hFrom:
                    self.AddDailyRecord(RecordKey.TypeCouponFrom3, 1);
                    break;
                case (int)ExploreConfig.CoinItem.Coupon_2hFrom:
                    self.AddDailyRecord(RecordKey.TypeCouponFrom2, 1);
                    break;
                case (int)ExploreConfig.CoinItem.Coupon_1hFrom:
                    self.AddDailyRecord(RecordKey.TypeCouponFrom1, 1);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 铜盲盒（打开礼券）奖励总量
        /// </summary>
        /// <param name="self"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static int GetGoldPresentGold(this Role self, int index)
        {
            // index 0 to 2 only; anything larger gives 0.
            if (index > (int)ExploreConfig.CoinItem.Coupon_1hFrom) //index取值0到2
            {
                return 0;
            }
            int time = CommonConfig.GoldPresentTime[index];
            (int chapter, int chapterLevel) = self.Player.ExploreInfo.GetChapterLevel();
            int exploreGold = SingleComponent<LevelHelper>.Instance.GetExploreGold(chapter, chapterLevel);
            int goldPresetOnceGold = self.Player.GetExploreOnceGold(exploreGold);
            // Gold is once-gold × GoldPresentTime[index] × 60 × (1 + GoldPresentAddition).
            // Example: once-gold 50, time 2 and addition 0.2 give 7200.
            Fix64 addition = self.ProfitData.GetAttr("GoldPresentAddition") + 1;
            return (goldPresetOnceGold * time * 60 * addition).int_value;
        }


        /// <summary>
        /// 根据类型不同 刷新缓存信息 在登录以及副本胜利（通关 or 未通关）时调用
        /// </summary>
        /// <param name="self"></param>
        /// <param name="isReset">打完没过 重置为</param>
        public static void UpdateBattleLevelCache(this Role self, bool isReset = false)
        {
            //一般战斗 尖塔 boss
            UpdateBattleLevelCache(self, 10, isReset);
            // Refreshes the cache for all three battle types in turn, with the same reset flag.
            UpdateBattleLevelCache(self, 20, isReset);
            UpdateBattleLevelCache(self, 30, isReset);
        }

        /// <summary>
        /// 硬重置分录
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type">战斗类型</param>
        /// <param name="isReset">打完没过 重置为</param>
        public static void UpdateBattleLevelCache(this Role self, int type, bool isReset = false)
        {
            // The cache at type holds the progress last seen, and type + 1 the ServerDay it
            // changed. isReset stores 0 instead.
            int reTYPE = RecordKey.BattleLevelCache;
            int value = isReset ? 0 : self.GetBattleLevelValue(type);
            var oldValue = self.GetRecord(reTYPE, type);
            if (oldValue == value) //值为空 或 值未变化 不刷新
            {
                return;
            }
            self.SetRecord(reTYPE, type, value);
            // The day is stamped only when the value changed, so an unchanged value keeps its
            // original day.
            self.SetRecord(reTYPE, (type + 1), self.Daily.ServerDay);
        }

        /// <summary>
        /// 获取当前信息（玩家外各类信息需要更新时调用）
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type">战斗类型id</param>
        /// <returns>层数或关卡数</returns>
        public static int GetBattleLevelValue(this Role self, int type)
        {
            // Types other than these three give 0.
            int battleValue = 0;
            switch (type)
            {
                case (int)BattleType.Tower:
                    battleValue = self.Profile.TowerLevel;
                    break;
                case (int)BattleType.LodeBoss:
                    battleValue = self.Profile.LodeBossLevel;
                    break;
                case (int)BattleType.Normal:
                    battleValue = self.TotalPassLevel;
                    break;
            }
            return battleValue;
        }

        /// <summary>
        /// 获取当天第一次战斗该关卡的编号 对应敌方减弱算法点 没有战斗记录则获取0
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type">战斗类型id</param>
        /// <param name="curValue">当前层数或关卡数</param>
        /// <returns></returns>
        public static int GetBattleLevelWeakIndex(this Role self, BattleType battleType, int curValue = 0)
        {
            // Only Normal, Tower and LodeBoss are cached; any other type gives 0.
            int type = 0;
            switch (battleType)
            {
                case BattleType.Normal:
                    type = (int)BattleType.Normal;
                    break;
                case BattleType.Tower:
                    type = (int)BattleType.Tower;
                    break;
                case BattleType.LodeBoss:
                    type = (int)BattleType.LodeBoss;
                    break;
            }
            // No cache gives 0.
            if (type == 0)
            {
                return 0;
            }
            int reTYPE = RecordKey.BattleLevelCache;
            int value = self.GetRecord(reTYPE, type);
            if (value == 0)
            {
                return 0;
            }
            // A cache that does not match curValue gives 0, since the player has moved on.
            if (value != curValue)
            {
                return 0;
            }
            // Days since the cached value last changed; 0 on the same day. Example: cached on day
            // 12, ServerDay 15 gives 3.
            int serverDay = self.GetRecord(reTYPE, (type + 1));
            int day = self.Daily.ServerDay - serverDay;
            if (day <= 0)
            {
                return 0;
            }
            return day;
        }

        /// <summary>
        /// 是否是玩家在该关卡的 首次 战斗
        /// </summary>
        /// <param name="self"></param>
        /// <param name="type">战斗类型 BattleType 对应战斗类型  为其他值会默认成0 表示返回false</param>
        /// <param name="curValue"></param>
        /// <returns></returns>
        public static bool GetIsFirstBattle(this Role self, BattleType battleType, int curValue = 0)
        {
            // For the three cached types curValue is replaced by the role's current progress.
            int type = 0;
            switch (battleType)
            {
                case BattleType.Normal:
                    type = (int)BattleType.Normal;
                    curValue = self.TotalPassLevel;
                    break;
                case BattleType.Tower:
                    type = (int)BattleType.Tower;
                    curValue = self.Profile.TowerLevel;
                    break;
                case BattleType.LodeBoss:
                    type = (int)BattleType.LodeBoss;
                    curValue = self.Profile.LodeBossLevel;
                    break;
            }
            if (type == 0)
            {
                return true;
            }
            // Unknown types and empty caches count as a first battle. Otherwise the battle is
            // first when the cache differs from current progress.
            int key = RecordKey.BattleLevelCache;
            int value = self.GetRecord(key, type);
            if (value == 0)
            {
                return true;
            }
            return value != curValue;
        }

        #region Hero 英雄

        /// <summary>
        /// 获取单位IID集合
        /// </summary>
        /// <param name="role"></param>
        /// <param name="classId"></param>
        /// <returns></returns>
        public static List<long> GetUnitList(this Role role, int classId)
        {
            // iids of all units of this class id in UnitContainer.
            return role.UnitContainer.GetUnitList(classId);
        }

        public static UnitEns GetUnit(this Role role, long iid)
        {
            // Normal units are searched first, then special ones.
            var unit = role.UnitContainer.GetUnit(iid);
            return unit != null ? unit : role.SpecialUnit.GetSpecialUnit(iid);
        }
        public static UnitEns GetUnitByClassId(this Role role, int id, int sortType = 0)
        {
            return role.UnitContainer.GetUnitByClassId(id, sortType);
        }

        public static bool HasUnit(this Role role, int classId)
        {
            return role.UnitContainer.HasUnit(classId);
        }

        public static bool ContainsUnit(this Role role, long iid)
        {
            return role.UnitContainer.Contains(RadixHelper.UID(iid));
        }

        /// <summary>
        /// 获取共鸣站位中的英雄
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static List<UnitEns> GetResonateList(this Role self)
        {
            // Gives null both when resonance is locked and when no slot holds an existing unit.
            if (!self.Player.IsUnlockResonance())
                return null;

            List<UnitEns> result = new List<UnitEns>();

            var count = self.ResonanceInfo.GetUnitSlotCount();
            for (int i = 0; i < count; i++)
            {
                var iid = self.ResonanceInfo.GetUnit(i);
                var unit = self.GetUnit(iid);
                if (unit != null)
                {
                    result.Add(unit);
                }
            }

            // Units are in slot order; empty or unknown iids are skipped.
            if (result.Count <= 0)
                return null;

            return result;
        }

        public static Dictionary<long, bool> GetResonateDict(this Role self)
        {
            Dictionary<long, bool> dict = new Dictionary<long, bool>();

            // Marks each positive iid in the unlocked slots.
            var count = self.ResonanceInfo.GetUnitSlotCount();
            for (int i = 0; i < count; i++)
            {
                // Stops at the first locked slot, so later slots are left out even if they hold a
                // unit.
                if (!self.ResonanceInfo.IsUnitSlotUnlock(i))
                    break;

                var iid = self.ResonanceInfo.GetUnit(i);
                if (iid > 0)
                    dict[iid] = true;
            }
            return dict;
        }

        /// <summary>
        /// 获取可防守的英雄
        /// </summary>
        /// <param name="self"></param>
        /// <param name="unitRace">指定系（全部则为0）</param>
        /// <returns></returns>
        public static List<UnitEns> GetAssignHero(this Role self, int unitRace, bool containAssign)
        {
            // Skips non-heroes, already assigned units unless containAssign, OtherWorld units, and
            // units that cannot assign.
            List<UnitEns> ret = new List<UnitEns>();
            foreach (UnitEns unit in self.UnitContainer.Values)
            {
                UnitConfig config = unit.Config();
                if (config == null || !config.IsHero)   //不是英雄
                    continue;
                if (!containAssign && self.IsUnitAssign(unit.IID)) //已经防守
                    continue;
                if (config.UnitRace == UnitRace.OtherWorld)
                    continue;
                if (!unit.CanAssign()) //不能防守（黑卡）
                    continue;

                if (unitRace == 0)      //全部
                {
                    ret.Add(unit);
                }
                else
                {
                    // unitRace 0 keeps all, a positive race keeps that race, and a negative value
                    // keeps only Charger units.
                    var isCharger = config.UnitType == UnitType.Charger;  //是充值卡牌
                    if (unitRace > 0 ? (int)config.UnitRace != unitRace : !isCharger)
                        continue;

                    ret.Add(unit);
                }
            }
            return ret;
        }

        #endregion Hero 英雄

        public static HolyItemEns GetHolyItem(this Role role, int id)
        {
            // Holy items are keyed by the id as a string.
            return role.GetHolyItem(id.ToString());
        }
        public static HolyItemEns GetHolyItem(this Role role, string iid)
        {
            return role.HolyItems.Query<HolyItemEns>(iid);
        }
    }
}
