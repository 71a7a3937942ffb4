/*
 * Static repair routines that each take an ExecutionContext for printed output and a Role, and
 * change that role's data in place. They cover: turning one throne back into pieces and then
 * mailing pieces or a substitute item, repairing links between emblems and units, clearing one
 * chip team's slots, resetting drones, and deducting equipment chips by taking apart equipment.
 * Apart from the role passed in, the routines share no state, and each one reports its steps
 * through context.Print. The file also defines holder types for a log search: a request, a resume
 * cursor, a mutable page that collects results, and the records themselves.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public partial class ReplCommandProvider: AReplCommandProvider
    {
        //  修复转换契物 start -18 -16
        internal static void fix(ExecutionContext context, Role role, int from, int to)
        {
            // Strips the throne `from` of everything built on it, then turns what was spent into
            // mail or items. The order is: take off units, clear injection links, refund stars as
            // pieces, refund levels as gold and stone, reset the fetter, add the base compose
            // pieces, and remove the throne. `items` is a flat list of id and amount pairs passed
            // to BonusInfo.Export.
            context.Print($"[{role.DistId}-{role.Guid}-{role.Name}] 开始转换契物：{from} -> {to}");

            List<int> items = new List<int>();

            var pieceGot = 0;
            var player = role.Player;
            // The piece id is computed before the config check. The mail and bonus branches use it
            // even when the player does not own the throne.
            var pieceId = ItemHelper.GetPieceId(from);

            var config = ThroneConfigCategory.Instance.Get(from);
            // An unknown `from` stops the command before anything is changed or mailed.
            if (config == null)
            {
                context.Print($"[{role.DistId}-{role.Guid}-{role.Name}] 输入契物ID错误，不存在指定的契物：{from}");
                return;
            }

            var fromThrone = player.Thrones.Get(from);

            // 玩家拥有指定的契物
            if (fromThrone != null)
            {
                // 脱下契物装备的契约之灵
                var units = fromThrone.Units;
                // Units are taken off only when slot 0 of this throne counts as unlocked.
                // Otherwise they stay attached, even though the throne record is removed further
                // down.
                if (units != null && units.Count > 0 && SingleComponent<ThroneHelper>.Instance.CheckThroneSlotUnlock(player, from, 0))
                {
                    for (var i = 0; i < units.Count; i++)
                    {
                        var iid = units[i];
                        // Empty slots hold zero or negative ids, and units that no longer exist
                        // are skipped without any message.
                        if (iid <= 0) continue;

                        var unit = player.GetUnit(iid);
                        if (unit == null) continue;

                        // The position is read before TakeOffThrone, so the log line can record
                        // where the unit sat.
                        var pos = fromThrone.GetUnitPos(iid);

                        player.TakeOffThrone(from, iid, false);

                        unit.RefreshThrone();

                        // 记录日志
                        DA.LogThroneOff(fromThrone, iid, pos);

                        context.Print($"[{role.DistId}-{role.Guid}-{role.Name}] * 脱下契物：{SingleComponent<UnitHelper>.Instance.GetUnitTopName(unit.UnitId)}");
                    }
                }

                // 刷新注能
                if (fromThrone.Inject > 0)
                {
                    // `Inject` holds the class id of the throne that this one feeds. Clearing both
                    // sides keeps the pair consistent even when the other throne is gone.
                    var throneBeInjected = fromThrone.Inject;
                    var throneBeInjectedInfo = player.Thrones.Get(throneBeInjected);
                    if (throneBeInjectedInfo != null)
                    {
                        throneBeInjectedInfo.Injected = false;
                    }
                    fromThrone.Inject = 0;
                    context.Print($"[{role.DistId}-{role.Guid}-{role.Name}] * 卸下注能：{throneBeInjected}");
                }

                // 刷新被注能
                if (fromThrone.Injected == true)
                {
                    // This is the reverse link: find whichever throne injects into `from`, clear
                    // its Inject, and recompute its attributes, because it loses the bonus.
                    var throneInject = player.Thrones.GetInjectThrone(from);
                    if (throneInject != null)
                    {
                        throneInject.Inject = 0;
                        fromThrone.Injected = false;
                        throneInject.RefreshThroneAttr();
                        context.Print($"[{role.DistId}-{role.Guid}-{role.Name}] * 卸下被注能：{throneInject.ClassId}");
                    }
                }

                // 重置星级
                if (fromThrone.Star > 0)
                {
                    var star = fromThrone.Star;
                    var count = 0;
                    var quality = fromThrone.Config().Quality;
                    // The refund is the sum of the per-star chip counts from star 1 up to the
                    // current star. For example, star 3 adds GetStarChipNum(q,1) + (q,2) + (q,3)
                    // to pieceGot.
                    for (int i = 1; i <= star; i++)
                    {
                        var single = ThroneStarConfigCategory.Instance.GetStarChipNum(quality, i);
                        count += single;
                    }
                    pieceGot += count;
                    fromThrone.Star = 0;
                    context.Print($"[{role.DistId}-{role.Guid}-{role.Name}] * 重置星级：{star}星");
                }

                // 重置契物等级
                if (fromThrone.Level > 1)
                {
                    // This block runs after the star reset, so when the star block ran, `star`
                    // here reads 0.
                    var star = fromThrone.Star;
                    var level = fromThrone.Level;
                    long gold = 0;
                    long stone = 0;
                    var quality = fromThrone.Config().Quality;
                    // Costs are summed for every level step below the current one. Level 5 adds
                    // the level 1 to 4 entries, and level 1 never gets here.
                    for (int i = 1; i < fromThrone.Level; i++)
                    {
                        var single = ThroneLevelConfigCategory.Instance.GetConfig(quality, i);
                        gold += single.CostGold;
                        stone += single.CostStone;
                    }

                    // Each total is scaled by ThroneRebirthPec in Fix64 and truncated through
                    // int_value. The results are queued as two id and amount pairs, paired with
                    // gold and stone in the printed line.
                    Fix64 goldValue = (float)gold * CommonConfig.ThroneRebirthPec;
                    var goldRepair = goldValue.int_value;
                    Fix64 stoneValue = (float)stone * CommonConfig.ThroneRebirthPec;
                    var stoneRepair = stoneValue.int_value;
                    items.Add(1001);
                    items.Add(goldRepair);
                    items.Add(1085);
                    items.Add(stoneRepair);

                    fromThrone.Level = 1;

                    // 记录日志
                    DA.LogThroneRebirth(fromThrone, level, star);
                    context.Print($"[{role.DistId}-{role.Guid}-{role.Name}] * 重生：{level}级  金币|{goldRepair}  契约之石|{stoneRepair}");
                }

                // 重置契物羁绊
                var fetterId = 0;

                // Takes the first fetter config whose Group contains `from`. If none matches,
                // fetterId stays 0 and the lookup below uses id 0.
                foreach (var config_fetter in ThroneFetterConfigCategory.Instance.GetAll())
                {
                    ThroneFetterConfig fetterConfig = config_fetter as ThroneFetterConfig;

                    if (ListHelper.Contains(fetterConfig.Group, from))
                    {
                        fetterId = fetterConfig.Id;
                        break;
                    }
                }

                var fetterLv = player.Profile.GetThroneFetterLevel(fetterId);

                if (fetterLv > 0)
                {
                    player.Profile.SetThroneFetterLevel(fetterId, 0);
                    player.Role.CultivateData.RefreshThroneFetter();

                    // Queues a client refresh of type Cultivate with a fixed value, after the
                    // fetter level is cleared and cultivation data is rebuilt.
                    player.AddExtraMessage((int)ExtraMessageType.Cultivate, 3 * 10 + 9L);

                    context.Print($"[{role.DistId}-{role.Guid}-{role.Name}] * 重置羁绊：{fetterLv}级");
                }

                // 重置契物碎片，通过契物配置获取
                var throneConfig = ThroneConfigCategory.Instance.Get(from);
                // The pieces it takes to compose a throne of this quality are always added on top
                // of any star refund.
                var chipConfig = ThroneStarConfigCategory.Instance.GetComposeNum(throneConfig.Quality);
                pieceGot += chipConfig;

                // 删除契物数据
                player.Thrones.Remove(fromThrone.Index);

                // RefreshThroneAttr runs on the object after it has been removed from the player's
                // container.
                context.Print($"[{role.DistId}-{role.Guid}-{role.Name}] * 还原碎片：{chipConfig}");
                fromThrone.RefreshThroneAttr();
            }
            // 玩家不存在指定的契物
            else
            {
                // Without the throne, pieceGot stays 0 and `items` stays empty, but the delivery
                // branch below still runs.
                context.Print($"[{role.DistId}-{role.Guid}-{role.Name}] 玩家契物未激活：{from}");
            }

            // 将碎片返回给玩家item
            if (to <= 0)
            {
                // When `to` is zero or negative, the pieces are mailed together with any gold and
                // stone refund. The bag is not touched.
                items.Add(pieceId);
                items.Add(pieceGot);

                var mail = Mail.Personal.Create("异常问题补偿", "您的补偿奖励已发放，敬请查收。", null).SetAttach(BonusInfo.Export(items.ToArray(), null), "管理员", false).SetImportant();

                MailComponentSystem.Post(mail, role.Guid);

                context.Print($"[{role.DistId}-{role.Guid}-{role.Name}] 转换契物碎片完成");
            }
            else
            {
                // The refunded pieces go to the bag first. Then the whole bag count of that piece
                // is converted, so pieces the player already held are included in the conversion.
                player.GiveBonus(pieceId, pieceGot, "GM");
                var pieceNum = (int)player.GetItemNum(pieceId);

                // If there are no pieces at all, the command stops here and nothing is mailed, so
                // a queued gold or stone refund is dropped as well.
                if (pieceNum <= 0)
                {
                    context.Print($"[{role.DistId}-{role.Guid}-{role.Name}] 不存在契物碎片：{pieceId}  数量|{pieceNum}");
                    return;
                }

                context.Print($"[{role.DistId}-{role.Guid}-{role.Name}] 扣除契物碎片：{pieceId}  数量：{pieceNum}");

                player.CostItem(pieceId, pieceNum, "GM", true);

                // A `to` that is a valid throne id is paid as that throne's pieces. Any other
                // value is treated as an item id and paid in the same number.
                var toThrone = ThroneConfigCategory.Instance.Get(to);
                if (toThrone != null)
                {
                    // 转换契物碎片
                    var toThroneChip = ItemHelper.GetPieceId(to);
                    context.Print($"[{role.DistId}-{role.Guid}-{role.Name}] 添加契物碎片：{toThroneChip}  数量：{pieceNum}");

                    items.Add(toThroneChip);
                    items.Add(pieceNum);
                }
                else
                {
                    // 转换普通物品
                    context.Print($"[{role.DistId}-{role.Guid}-{role.Name}] 转换道具：{to}  数量：{pieceNum}");

                    items.Add(to);
                    items.Add(pieceNum);
                }

                var attachs = BonusInfo.Export(items.ToArray(), null);

                var mail = Mail.Personal.Create("异常问题补偿", "您的补偿奖励已发放，敬请查收。", null).SetAttach(attachs, "管理员", false).SetImportant();

                MailComponentSystem.Post(mail, role.Guid);

                context.Print($"[{role.DistId}-{role.Guid}-{role.Name}] 转换契物碎片完成");
            }
        }

        internal static async ETTask fixCheckRole(ExecutionContext context, Role role)
        {
            // Awaits the attribute recalculation before printing, so the JSON dump shows the
            // refreshed RoleAttributes.
            await QueryRoleSystem.modifyAttributes(role);
            context.Print($"开始检查-id:{role.Guid}-name:{role.Name}-attr:{JsonHelper.ToJson(role.RoleAttributes)}");
        }

        /// <summary>
        /// Only emblem slot 0 of each unit is checked. An id that is not in role.Emblems is cleared
        /// on the unit. An existing emblem has its Equiper pointed back at that unit, and this
        /// overwrites any other owner it had.
        /// </summary>
        internal static void fixEmblemError(ExecutionContext context, Role role)
        {
            var units = role.UnitContainer;
            foreach (UnitEns unitEns in units.Values)
            {
                if(unitEns.GetEmblem(0) > 0)
                {
                    var emblemId = unitEns.GetEmblem(0);
                    var emblemUnit = role.Emblems.Get(emblemId);
                    if(emblemUnit == null)
                    {
                        unitEns.SetEmblem(0, 0);
                        context.Print($"设置错误纹章成功：{unitEns.UnitId}");
                    }else {
                        emblemUnit.Equiper = unitEns.IID;
                        context.Print($"修复错误纹章成功：{emblemUnit.ClassId}");
                    }
                }
            }

        }

        internal static void fixDuplicateEmblemSlots(ExecutionContext context, Role role)
        {
            // Maps each emblem id to every place it is equipped, as (unit IID, unit power, slot).
            // Any entry with more than one place counts as a duplicate.
            var slotEmblems = new Dictionary<long, List<(long iid, long power, int slot)>>();
            var units = role.UnitContainer;
            foreach (UnitEns unitEns in units.Values)
            {
                // Slots 0 and 1 are scanned. A unit holding the same emblem in both slots yields
                // two entries and is treated as a duplicate too.
                for (int slot = 0, end = 2; slot < end; slot++)
                {
                    if (unitEns.GetEmblem(slot) <= 0)
                    {
                        continue;
                    }

                    var emblemId = unitEns.GetEmblem(slot);
                    var emblemUnit = role.Emblems.Get(emblemId);
                    if (emblemUnit == null)
                    {
                        // Ids with no emblem behind them are cleared at once and are not grouped.
                        unitEns.SetEmblem(slot, 0);
                        continue;
                    }

                    if (!slotEmblems.ContainsKey(emblemId))
                    {
                        slotEmblems.Add(emblemId, new List<(long iid, long power, int slot)>());
                    }
                    slotEmblems[emblemId].Add((unitEns.IID, unitEns.Power, slot));
                }
            }

            // This message prints only when no unit has any valid emblem equipped. When emblems
            // exist but none are shared, the command prints nothing.
            if (slotEmblems.Count <= 0)
            {
                context.Print("没有需要处理的重复纹章");
                return;
            }

            var emblemIds = new List<long>(slotEmblems.Keys);
            foreach (var emblemId in emblemIds)
            {
                var slots = slotEmblems[emblemId];
                if (slots.Count > 1)
                {
                    // Entries are sorted by power, highest first, and index 0 is kept. For
                    // example, emblem 7 on unit A (power 900, slot 0) and unit B (power 500, slot
                    // 1) clears B's slot 1. The order between equal powers is not fixed.
                    slots.Sort((a, b) => b.power.CompareTo(a.power));
                    for (int i = 1; i < slots.Count; i++)
                    {
                        var unit = role.GetUnit(slots[i].iid);
                        if (unit != null)
                        {
                            unit.SetEmblem(slots[i].slot, 0);
                            context.Print($"修复玩家重复装备纹章：unit->{unit.IID} slot->{slots[i].slot}");
                        }
                    }
                }
            }
        }

        internal static void fixMissingUnitEmblemOwners(ExecutionContext context, Role role)
        {
            var emblems = role.Emblems;
            // This is the reverse of the emblem checks above: any emblem whose Equiper names a
            // unit the role no longer has is set to unequipped. The units' own slots are not read.
            foreach (EmblemEns emblemEns in emblems.Values)
            {
                if (emblemEns.Equiper <= 0)
                {
                    continue;
                }

                var invalidOwner = role.GetUnit(emblemEns.Equiper);
                if (invalidOwner == null)
                {
                    emblemEns.Equiper = 0;
                    context.Print($"修复玩家英雄不存在的纹章：emblem->{emblemEns.IID} ");
                }
            }
        }

        internal static void pushNotification(ExecutionContext context, Role role, string title, string content)
        {
            // Sending needs the role's stored FirebaseToken. If it is missing or empty, the
            // command only prints a message. On success, the token is echoed in the output.
            var token = role.SerProfile.FirebaseToken;
            if (string.IsNullOrEmpty(token))
            {
                context.Print("玩家不存在推送token");
                return;
            }
            PushNotificationSystem.PushNotification(SingleComponent<PushNotificationComponent>.Instance, token, title, content);

            context.Print("推送玩家成功：" + token);
        }

        internal static void unloadEngramTeam(ExecutionContext context, Role role, int teamId)
        {
            // Converts the external team id to a TeamType, then normalizes it to the team whose
            // chip layout is actually stored. TeamType.Null marks teams that use the shared
            // layout.
            var teamType = ConvertToEngramForgeTeamType(teamId);

            // 映射到共享/默认芯片方案的队伍直接跳过，避免误清主队
            var equipTeamType = EngramForgeInfoExtension.NormalizeEquipTeamType(teamType);
            if (equipTeamType == TeamType.Null)
            {
                context.Print($"{App.Name}-{role.Name}-{role.Guid} 芯片队伍卸载失败：teamId:{teamId}，teamType:{teamType} 映射到共享/默认芯片方案，为避免误清主队已跳过。");
                return;
            }

            var engramData = role.EngramForgeInfo;
            if (engramData == null)
            {
                context.Print($"{App.Name}-{role.Name}-{role.Guid} 芯片系统数据为空。");
                return;
            }

            var unloadCount = 0;
            var detail = new List<string>();
            // Equip slots are numbered 1 to 4. Each slot can hold a chip and a child chip, and one
            // ClearEquipSlot call empties both.
            for (int slot = 1; slot <= 4; slot++)
            {
                var chipIid = engramData.GetEquipIid(equipTeamType, slot);
                var childIid = engramData.GetEquipChildIid(equipTeamType, slot);

                // 真实芯片或附着芯片只要有一个已安装就清空该槽位
                if (chipIid > 0 || childIid > 0)
                {
                    engramData.ClearEquipSlot(equipTeamType, slot);
                    if (chipIid > 0)
                    {
                        // Chips and child chips are counted separately, so a slot holding both
                        // adds 2 to unloadCount.
                        unloadCount++;
                        detail.Add($"槽位{slot}:芯片={chipIid}");
                    }

                    if (childIid > 0)
                    {
                        unloadCount++;
                        detail.Add($"槽位{slot}:附着芯片={childIid}");
                    }
                }
            }

            if (unloadCount <= 0)
            {
                context.Print($"{App.Name}-{role.Name}-{role.Guid} 指定芯片队伍没有已安装芯片：teamId:{teamId}，teamType:{equipTeamType}");
                return;
            }
            context.Print($"{App.Name}-{role.Name}-{role.Guid} 已卸载芯片队伍：teamId:{teamId}，teamType:{equipTeamType}，数量:{unloadCount}，{string.Join("，",detail)}");
        }

        internal static void resetAllDroneLevels(ExecutionContext context, Role role)
        {
            int count = 0;
            // Every drone is reset, not only upgraded ones, so `count` equals the container size.
            foreach (DroneEns drone in role.DroneContainer.Values)
            {
                // 保留已经解锁的无人机，只把等级和突破阶段还原到新号初始状态
                drone.Level = 1;
                drone.BreakLevel = 0;
                count++;
            }

            // Cultivation data is rebuilt and a single client refresh is queued after the loop,
            // not once per drone.
            role.CultivateData.RefreshDrone();
            role.AddExtraMessage((int)ExtraMessageType.Cultivate, 4 * 10 + 4L);
            context.Print($"重置玩家无人机等级成功：{role.Guid}:{role.Name}，数量：{count}");
        }

        /// <summary>
        /// 扣除指定装备碎片，优先使用背包里的装备碎片。
        /// 碎片不足时，先分解背包里的目标装备补足，再脱下英雄身上的目标装备补足，直到指定数量扣除完成。
        /// </summary>
        internal static void removeEquipDebris(ExecutionContext context, Role role, int chipId, int equipId, int amount)
        {
            // The order is: chips in the bag, then target equipment in the bag, then target
            // equipment worn by heroes. `remain` never drops below 0, because each deduction is
            // capped by what is owned. With amount 0 or less, nothing changes and the success
            // message prints.
            var player = role.Player;
            var equipType = ItemConfigCategory.Instance.GetEquipType(equipId);
            var prefix = $"{App.Name}-{role.Name}-{role.Guid}";

            /// <summary>
            /// 剩余扣除数量，扣除碎片后会不断递减。
            /// </summary>
            var remain = amount;

            /// <summary>
            /// 同时输出到命令方和日志。
            /// </summary>
            void Print(string msg)
            {
                context.Print(msg);
                Log.Info(msg);
            }

            /// <summary>
            /// 从背包直接扣除当前还需要的碎片数量。
            /// </summary>
            void ConsumeChipFromBag(string source)
            {
                // Deducts min(remain, owned). For example, with remain 30 and 12 owned, 12 are
                // deducted and remain becomes 18. Owning nothing leaves remain unchanged.
                if (remain <= 0)
                {
                    return;
                }

                var owned = (int)role.GetItemNum(chipId);
                var cost = System.Math.Min(remain, owned);
                if (cost <= 0)
                {
                    return;
                }

                role.CostItem(chipId, cost, "GM", true);
                remain -= cost;
                Print($"{prefix}[{source}]扣除装备碎片{chipId}x{cost}，剩余需要扣除{remain}个");
            }

            /// <summary>
            /// 获取背包里所有目标装备，后续逐个分解。
            /// </summary>
            List<EquipEns> GetBagEquips()
            {
                // The bag is scanned again on every call, so equipment taken off a hero is
                // included if it lands in player.Equips.
                var equips = new List<EquipEns>();
                foreach (EquipEns equip in player.Equips.Values)
                {
                    if (((ItemEns)equip).ClassId == equipId)
                    {
                        equips.Add(equip);
                    }
                }

                return equips;
            }

            /// <summary>
            /// 获取英雄身上所有目标装备，碎片仍不足时会从英雄身上脱下并分解。
            /// </summary>
            List<HeroEquipEns> GetHeroEquips()
            {
                // Collects worn equipment whose class id matches equipId. It is called once,
                // before any deduction, and that list is the one walked later.
                var equips = new List<HeroEquipEns>();
                foreach (HeroEquipEns equip in player.HeroEquips.Values)
                {
                    if (((ItemEns)equip).ClassId == equipId)
                    {
                        equips.Add(equip);
                    }
                }

                return equips;
            }

            // Takes apart one bag equipment entry and adds its chip reward. It does not deduct
            // chips itself: the caller follows up with ConsumeChipFromBag.
            void DismantleEquip(EquipEns equip, string source)
            {
                var dismantleAmount = ((ItemEns)equip).Amount;
                RewardInfos reward;
                // A stacked, non-unique entry is split only as far as needed. Each copy is
                // credited with MaxLogFileCount chips, so the copy count is remain divided by that
                // constant and rounded up, at least 1 and at most the stack size. With remain 25
                // and a constant of 10, that is 3 copies and 30 chips.
                if (!equip.IsUnaided && dismantleAmount > 1)
                {
                    // 堆叠装备按还需要的碎片数量批量分解
                    var amountToCost = (remain + MaxLogFileCount - 1) / MaxLogFileCount;
                    dismantleAmount = System.Math.Min(dismantleAmount, System.Math.Max(amountToCost, 1));

                    reward = new RewardInfos();
                    reward.Add(chipId, (long)(MaxLogFileCount * dismantleAmount), 0);
                }
                else
                {
                    // 其余装备按正常分解
                    reward = EquipHelper.GetEquipDecompose(equip, equipType, true);
                }

                // The operation is logged before CostEquip, while the equipment still exists.
                DA.LogEquipOper(player, equip, 2, 0, equip.Level);
                player.CostEquip(((DEntity)equip).Index, dismantleAmount, "GM");
                player.GiveBonus(reward, "GM");

                Print($"{prefix}[{source}]分解装备{equipId}x{dismantleAmount}（IID:{equip.IID} 等级:{equip.Level} 星级:{equip.Star} 精炼:{equip.SLevel} 觉醒:{equip.Awake}），获得碎片{reward.GetAmount(chipId)}个");
            }

            // Only takes the equipment off. The caller takes apart whatever then appears in the
            // bag.
            void TakeOffAndDismantle(HeroEquipEns heroEquip)
            {
                var unit = player.GetUnit(heroEquip.Equiper);
                player.TakeOffEquip(((ItemEns)heroEquip).IID, false);
                if (unit != null)
                {
                    player.AddExtraMessage((int)ExtraMessageType.Unit, unit.IID);
                    // When the unit is in resonance, equipment resonance is recomputed because the
                    // unit's gear changed.
                    if (player.ResonanceInfo.UnitInResonance(unit.IID))
                    {
                        player.ResonanceInfo.RefreshEquipResonance(false);
                    }
                }
                // Refreshes task progress for two fixed task ids after the gear change.
                role.RefreshTaskProg(1037);
                role.RefreshTaskProg(1042);

                Print($"{prefix}脱下英雄{unit?.UnitId ?? 0}({heroEquip.Equiper})的装备{equipId}（IID:{((ItemEns)heroEquip).IID} 等级:{((EquipEns)heroEquip).Level} 星级:{((EquipEns)heroEquip).Star}）");
            }

            // The hero list is captured before anything changes, and its size appears in the
            // opening summary.
            var heroEquips = GetHeroEquips();

            Print($"{prefix}开始扣除装备碎片{chipId}x{amount}，背包碎片{role.GetItemNum(chipId)}个，背包装备{equipId}共{GetBagEquips().Count}条，英雄穿戴{heroEquips.Count}件");

            ConsumeChipFromBag("背包碎片");

            if (remain > 0)
            {
                var bagEquips = GetBagEquips();
                foreach (var equip in bagEquips)
                {
                    if (remain <= 0)
                    {
                        break;
                    }

                    // Each bag entry is taken apart and then chips are deducted right away, so the
                    // loop stops once remain reaches 0.
                    DismantleEquip(equip, "背包装备");
                    ConsumeChipFromBag("分解背包装备");
                }
            }

            if (remain > 0)
            {
                foreach (var heroEquip in heroEquips)
                {
                    if (remain <= 0)
                    {
                        break;
                    }

                    TakeOffAndDismantle(heroEquip);

                    var takenOffEquips = GetBagEquips();
                    // After each take-off, every target equipment now in the bag is taken apart.
                    // The loop does not check remain, so more may be taken apart than needed. The
                    // surplus chips stay in the bag.
                    foreach (var equip in takenOffEquips)
                    {
                        DismantleEquip(equip, "脱下的英雄装备");
                    }

                    ConsumeChipFromBag("分解脱下的英雄装备");
                }
            }

            if (remain > 0)
            {
                // Shows how much was actually deducted and how much is still owed once every
                // source has been used.
                Print($"{prefix}所有装备{equipId}已脱下分解，装备碎片{chipId}仍不足，已扣除{amount - remain}个，剩余需要扣除{remain}个");
            }
            else
            {
                Print($"{prefix}扣除装备碎片{chipId}成功，共扣除{amount}个，当前背包剩余{role.GetItemNum(chipId)}个");
            }
        }

        /// <summary>
        /// Holds the inputs of one log search: a category, keywords, a time window, an optional
        /// cursor for continuing, how many matches to return, how many lines of context to show,
        /// and a key that identifies the query. All values are set in the constructor and cannot be
        /// changed.
        /// </summary>
        private sealed class LogSearchRequest
        {
            public string Category { get; }

            public string[] Keywords { get; }

            public DateTime StartTime { get; }

            public DateTime EndTime { get; }

            public LogSearchCursor Cursor { get; }

            public int MatchCount { get; }

            public int ContextLines { get; }

            public string QueryKey { get; }

            public LogSearchRequest(string category, string[] keywords, DateTime startTime, DateTime endTime, LogSearchCursor cursor, int matchCount, int contextLines, string queryKey)
            {
                Category = category;
                Keywords = keywords;
                StartTime = startTime;
                EndTime = endTime;
                Cursor = cursor;
                MatchCount = matchCount;
                ContextLines = contextLines;
                QueryKey = queryKey;
            }
        }

        /// <summary>
        /// Holds a resume point: the query key and time window in ticks, plus the file, byte
        /// offset, line number and last timestamp where reading stopped. Carrying QueryKey lets a
        /// cursor be matched against the request it came from.
        /// </summary>
        private sealed class LogSearchCursor
        {
            public string QueryKey { get; }

            public long StartTicks { get; }

            public long EndTicks { get; }

            public string FileName { get; }

            public long Offset { get; }

            public long LineNumber { get; }

            public long LastTimeTicks { get; }

            public LogSearchCursor(string queryKey, long startTicks, long endTicks, string fileName, long offset, long lineNumber, long lastTimeTicks)
            {
                QueryKey = queryKey;
                StartTicks = startTicks;
                EndTicks = endTicks;
                FileName = fileName;
                Offset = offset;
                LineNumber = lineNumber;
                LastTimeTicks = lastTimeTicks;
            }
        }

        /// <summary>
        /// Collects one page of results as it is built. NextCursor starts empty and BudgetReason
        /// starts as "none". RecordKeys uses ordinal comparison to track which records were already
        /// added.
        /// </summary>
        private sealed class LogSearchPage
        {
            public int MatchCount;
            public int FilesScanned;
            public long BytesScanned;
            public int OutputBytes;
            public bool Complete;
            public bool ContextTruncated;
            public bool FileSetTruncated;
            public string NextCursor = string.Empty;
            public string BudgetReason = "none";
            public readonly List<LogSearchRecord> Records = new List<LogSearchRecord>();
            public readonly HashSet<string> RecordKeys = new HashSet<string>(StringComparer.Ordinal);
        }

        /// <summary>
        /// Holds one output line: its file, line number, time text, kind, match number, whether the
        /// text was cut short, and the text itself.
        /// </summary>
        private sealed class LogSearchRecord
        {
            public string FileName { get; }

            public long LineNumber { get; }

            public string Time { get; }

            public string Kind { get; }

            public int MatchNumber { get; }

            public bool Truncated { get; }

            public string Text { get; }

            public LogSearchRecord(string fileName, long lineNumber, string time, string kind, int matchNumber, bool truncated, string text)
            {
                FileName = fileName;
                LineNumber = lineNumber;
                Time = time;
                Kind = kind;
                MatchNumber = matchNumber;
                Truncated = truncated;
                Text = text;
            }

            /// <summary>
            /// Returns a copy that is the same except for kind and match number. The record cannot
            /// be changed, so relabelling it means making a new instance.
            /// </summary>
            public LogSearchRecord WithKind(string kind, int matchNumber)
            {
                return new LogSearchRecord(FileName, LineNumber, Time, kind, matchNumber, Truncated, Text);
            }
        }
    }
}
