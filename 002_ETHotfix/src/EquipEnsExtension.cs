/*
 * Handles a player's equipment commands on the server. Each CMD_EQUIP_* method reads its arguments
 * from a DData request, checks that the unit and equipment exist, changes the player's bag
 * equipment (EquipEns) or hero-held equipment (HeroEquipEns, tied to a unit through Equiper), and
 * returns a CommonError, a success task or a small data payload. After a change that touches a
 * unit, most handlers queue Message_UnitChange, refresh the equipment task counters and rebuild
 * resonance when the unit is in resonance. The equip-on handlers snapshot equipment-group skills
 * before and after the change and use CheckNewSkills to report the skills that became active.
 * Factory helpers at the end build new equipment entities.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class EquipEnsExtension
    {
        /// <summary>
        /// Builds a DData from the entity's read-only data and removes the "num" entry from that
        /// new object, so the returned bag view carries no count field.
        /// </summary>
        public static DData GetBagData(this EquipEns self) {
            DData ens = new DData(self.GetReadOnlyData());
            ens.Remove("num");
            return ens;
        }
        /// <summary>
        /// "uid" names the target unit and "eid" a bag equipment id. The reply's "s" lists the
        /// group skill ids that the change activated, and it is an empty list when none were
        /// activated.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_TAKEON(Player player, DData args) {
            long unitId = args.QueryLong("uid");
            long bagEquipId = args.QueryLong("eid");

            UnitEns unit = player.GetUnit(unitId);
            if (unit == null) {
                return ResponseUtil.CommonError("Unit_NoFound");
            }

            EquipEns equip = player.GetBagEquip(bagEquipId);
            // A stack whose Amount is zero or below counts as not existing, so nothing is taken
            // from an empty stack.
            if (equip == null || equip.Amount <= 0) {
                return ResponseUtil.CommonError("Item_NoExist");
            }

            // The old skill snapshot has to be taken before TakeOnEquip. If it were taken
            // afterwards, both snapshots would match and "s" would always be empty.
            List<long> oldIIDs = unit.GetEquipIIDs();
            Dictionary<int, int> oldSkills = EquipGroupSkillConfigCategory.Instance.GetEquipGroupSkills(player, oldIIDs);

            player.TakeOnEquip(unit, equip);
            player.AddExtraMessage(MessageType.Message_UnitChange, unit.IID);
            player.Role.RefreshTaskProg(TaskRequire.KeepEquipCount);
            player.Role.RefreshTaskProg(TaskRequire.LegendCount);
            // Resonance is rebuilt only when this unit takes part in it, which avoids a refresh
            // that is not needed.
            if (player.ResonanceInfo.UnitInResonance(unit.IID)) {
                player.ResonanceInfo.RefreshEquipResonance();
            }

            List<long> newIIDs = unit.GetEquipIIDs();
            Dictionary<int, int> newSkills = EquipGroupSkillConfigCategory.Instance.GetEquipGroupSkills(player, newIIDs);
            // The comparison runs on group-skill maps built from the unit's equipment IIDs before
            // and after the change.
            var o = CheckNewSkills(oldSkills, newSkills);

            DData data = new DData();
            data.Set("s", o);

            return data;
        }

        /// <summary>
        /// Here "eid" is a hero equipment id. The method passes only that id to TakeOffEquip and
        /// uses the unit for the change message and the resonance check.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_TAKEOFF(Player player, DData args) {
            long unitId = args.QueryLong("uid");
            long heroEquipId = args.QueryLong("eid");

            UnitEns unit = player.GetUnit(unitId);
            if (unit == null) {
                return ResponseUtil.CommonError("Unit_NoFound");
            }
            // A missing hero equipment returns Item_NoExist before any state changes, so a bad id
            // leaves everything untouched.
            HeroEquipEns equip = player.GetHeroEquip(heroEquipId);
            if (equip == null)
            {
                return ResponseUtil.CommonError("Item_NoExist");
            }

            player.TakeOffEquip(heroEquipId);
            player.AddExtraMessage(MessageType.Message_UnitChange, unit.IID);
            player.Role.RefreshTaskProg(TaskRequire.KeepEquipCount);
            player.Role.RefreshTaskProg(TaskRequire.LegendCount);
            if (player.ResonanceInfo.UnitInResonance(unitId)) {
                player.ResonanceInfo.RefreshEquipResonance();
            }

            // A successful take-off returns only success. Unlike take-on, it does not report any
            // skill changes.
            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// Puts several bag equipment items, listed in "iids", onto one unit in a single request.
        /// Ids that are missing or have an empty stack are skipped without an error, so a partly
        /// invalid list still equips the valid entries.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_ONEEQUIP(Player player, DData args) {
            long unitId = args.QueryLong("uid");
            List<long> bagEquipIIDs = args.QueryLongList("iids", false);

            UnitEns unit = player.GetUnit(unitId);
            if (unit == null) {
                return ResponseUtil.CommonError("Unit_NoFound");
            }

            List<long> oldIIDs = unit.GetEquipIIDs();
            Dictionary<int, int> oldSkills = EquipGroupSkillConfigCategory.Instance.GetEquipGroupSkills(player, oldIIDs);

            // Each TakeOnEquip runs in list order. If two ids share a slot, the later one is
            // applied after the earlier one.
            foreach (var eId in bagEquipIIDs)
            {
                EquipEns equip = player.GetBagEquip(eId);
                if (equip != null && equip.Amount > 0) {
                    player.TakeOnEquip(unit, equip);
                }
            }

            // The notification and task refresh happen once after the whole loop, even when the
            // list is empty and nothing changed.
            player.AddExtraMessage(MessageType.Message_UnitChange, unit.IID);
            player.Role.RefreshTaskProg(TaskRequire.KeepEquipCount);
            player.Role.RefreshTaskProg(TaskRequire.LegendCount);

            // The unit's IIDs are read again after every take-on, so the new snapshot reflects the
            // whole batch.
            oldIIDs = unit.GetEquipIIDs();
            Dictionary<int, int> newSkills = EquipGroupSkillConfigCategory.Instance.GetEquipGroupSkills(player, oldIIDs);
            var o = CheckNewSkills(oldSkills, newSkills);

            DData data = new DData();
            data.Set("s", o);

            if (player.ResonanceInfo.UnitInResonance(unitId))
            {
                player.ResonanceInfo.RefreshEquipResonance();
            }

            return data;
        }

        /// <summary>
        /// Takes every piece of equipment off one unit. The list of IIDs is read once before the
        /// loop, and only entries that resolve to hero equipment with IsEquip set are removed.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_ONEDISEQUIP(Player player, DData args)
        {
            long unitId = args.QueryLong("uid");

            UnitEns unit = player.GetUnit(unitId);
            if (unit == null)
            {
                return ResponseUtil.CommonError("Unit_NoFound");
            }
            var ieqip_IIds = unit.GetEquipIIDs();
            foreach (var ieqipID in ieqip_IIds)
            {
                HeroEquipEns equip = player.GetHeroEquip(ieqipID);
                if (equip != null && equip.IsEquip)
                {
                    player.TakeOffEquip(ieqipID);
                }
            }
            // Notifications and task refreshes happen once, after all removals, and also when the
            // unit had nothing equipped.
            player.AddExtraMessage(MessageType.Message_UnitChange, unit.IID);
            player.Role.RefreshTaskProg(TaskRequire.KeepEquipCount);
            player.Role.RefreshTaskProg(TaskRequire.LegendCount);
            if (player.ResonanceInfo.UnitInResonance(unitId))
            {
                player.ResonanceInfo.RefreshEquipResonance();
            }

            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// Moves hero equipment "eid" from the unit that holds it (found through Equiper) onto unit
        /// "uid". When the target's slot of the same type is occupied, the two pieces trade places.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_EQUIPCHANGE(Player player, DData args) {
            long unitId = args.QueryLong("uid");
            long heroEquipId = args.QueryLong("eid");

            UnitEns unit = player.GetUnit(unitId);
            if (unit == null) {
                return ResponseUtil.CommonError("Unit_NoFound");
            }

            HeroEquipEns equip = player.GetHeroEquip(heroEquipId);
            if (equip == null)
            {
                return ResponseUtil.CommonError("Item_NoExist");
            }

            // 已经装备，则做交换
            ItemConfig equipCnf = ItemConfigCategory.Instance.Get(equip.ClassId);
            // The slot type is a bit flag built from the item's ChildType. For example, ChildType
            // 3 gives 1 << 3 = 8.
            EquipType type = (EquipType)(1 << equipCnf.ChildType);
            // A value above zero means the target unit already has equipment in this slot. Zero
            // means the slot is empty.
            long id = unit.GetEquip(type); // 某英雄对应类型装备对应的id
            // oriUnit is the unit that currently holds the equipment being moved, read before
            // Equiper is overwritten below.
            UnitEns oriUnit = player.GetUnit(equip.Equiper);
            if (id > 0) {
                HeroEquipEns oriEquip = player.GetHeroEquip(id);
                unit.SetEquip(type, 0);
                // This assignment must come before equip.Equiper is changed. Otherwise the
                // displaced equipment would take the target unit's id instead of the source unit's
                // id.
                oriEquip.Equiper = equip.Equiper;       // 旧装备随被卸载
                equip.Equiper = unit.IID;               // 新装备用此英雄的装备Id，又特殊称呼为 IID
                oriUnit.SetEquip(type, oriEquip.IID);   // 旧装备
                unit.SetEquip(type, equip.IID);         // 新装备
            } else {
                unit.SetEquip(type, 0);
                // With no displaced equipment, the source unit's slot is cleared so the moved
                // piece is not listed on two units.
                oriUnit.SetEquip(type, 0);
                equip.Equiper = unit.IID;               // 新装备用此英雄的装备Id，又特殊称呼为 IID
                unit.SetEquip(type, equip.IID);   // 新装备
            }
            
            player.AddExtraMessage(MessageType.Message_UnitChange, unit.IID);
            // Both the receiving unit and the source unit are notified, because both have changed
            // slots.
            player.AddExtraMessage(MessageType.Message_UnitChange, oriUnit.IID);
            player.Role.RefreshTaskProg(TaskRequire.KeepEquipCount);
            player.Role.RefreshTaskProg(TaskRequire.LegendCount);
            // A single resonance refresh covers the case where either unit is in resonance.
            if (player.ResonanceInfo.UnitInResonance(unitId) || player.ResonanceInfo.UnitInResonance(oriUnit.IID)) {
                player.ResonanceInfo.RefreshEquipResonance();
            }

            return await ResponseUtil.SuccessTask();
        }
        

        /// <summary>
        /// Breaks down a whole bag equipment stack identified by "iid". The reward comes from
        /// EquipHelper.GetEquipDecompose for the item's slot type, and the entire Amount is
        /// consumed.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_DECOMPOSE(Player player, DData args) {
            long equipId = args.QueryLong("iid");

            EquipEns equip = player.GetBagEquip(equipId);
            if (equip == null) {
                return ResponseUtil.CommonError("Item_NoExist");
            }

            ItemConfig cnf = ItemConfigCategory.Instance.Get(equip.ClassId);
            EquipType type = (EquipType)(1 << cnf.ChildType);
            RewardInfos reward = EquipHelper.GetEquipDecompose(equip, type, true);

            // The operation is logged with the equipment's current level before the stack is
            // consumed. After that, the reward is granted.
            DA.LogEquipOper(player, equip, 2, 0, equip.Level);
            player.CostEquip(equip.Index, equip.Amount, "装备分解");
            player.GiveBonus(reward, "装备分解");

            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// Breaks down every bag equipment stack whose quality is at or below the requested
        /// "quality". The total is paid out as role experience only.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_ALLDECOMPOSE(Player player, DData args) {
            int q = args.QueryInt("quality");
            Quality quality = (Quality)q;

            // Candidates are gathered into a separate list before any CostEquip call, so the loop
            // over player.Equips.Values never runs while stacks are being consumed.
            List<EquipEns> decomposes = new List<EquipEns>();
            foreach (EquipEns equipEns in player.Equips.Values) {
                Quality eq = ItemConfigCategory.Instance.GetItemQuality(equipEns.ClassId);
                // The threshold is inclusive, so equipment exactly at the requested quality is
                // included.
                if (eq.IsSmallerOrEqual(quality)) {
                    decomposes.Add(equipEns);
                }
            }

            int sumExp = 0;
            foreach (EquipEns equipEns in decomposes) {
                EquipType type = ItemConfigCategory.Instance.GetEquipType(equipEns.ClassId);
                Quality equipQ = ItemConfigCategory.Instance.GetItemQuality(equipEns.ClassId);
                // 单个装备获得设定的经验
                int exp = EquipLevelConfigCategory.Instance.GetEquipExp(player, type, equipEns.Level, equipQ, equipEns.Exp);
                // The value for one item is multiplied by the stack size. For example, 30 exp with
                // Amount 4 adds 120 to sumExp.
                sumExp += exp * equipEns.Amount;
                player.CostEquip(equipEns.Index, equipEns.Amount, "装备一键分解");
                DA.LogEquipOper(player, equipEns, 2, 0, equipEns.Level);
            }

            // No bonus is granted when nothing qualified or all values were zero.
            if (sumExp > 0) {
                player.GiveBonus(PlayerBehavior.Bonus_RoleExp, sumExp, "装备一键分解");
            }
            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// Combines three source pieces into one target item, repeated "amount" times.
        /// EquipHelper.CheckEquipCompose returns an error string, or null when the request can
        /// proceed.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_COMPOSE(Player player, DData args) {
            int itemID = args.QueryInt("item");         // 合成的物品
            int amount = args.QueryInt("amount");       // 合成的数量

            string error = EquipHelper.CheckEquipCompose(player, itemID, amount);
            if (error != null) {
                return ResponseUtil.CommonError(error);
            }

            EquipComposeConfig composeCfg = EquipComposeConfigCategory.Instance.Get(itemID);
            // Costs grow linearly with amount. For example, amount 2 with Gold 50 costs 100 gold
            // and 6 pieces of composeCfg.Item.
            int cost = composeCfg.Gold * amount;
            int pieceNum = 3 * amount;
            // The source stack is looked up after the check passes, and its Index is used to
            // consume the pieces.
            EquipEns ens = player.GetEquip(composeCfg.Item);
            player.UseGold(cost, "装备合成");
            player.CostEquip(ens.Index, pieceNum, "装备合成");
            player.GiveBonus(itemID, amount, "装备合成");
            // The task record is increased by the number of items produced, not by the number of
            // pieces consumed.
            player.Role.AddTaskRecord(TaskRequire.ComposeEquipCount, amount);

            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// Composes every equipment item that matches the requested type mask and has a quality of
        /// at least Blue and below Gold. It makes as many as both the stock and the gold allow, and
        /// it reports the net item changes under "bonus".
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_ALLCOMPOSE(Player player, DData args) {
            EquipType type = args.QueryEnum<EquipType>("type");
            List<int> allEquips = ItemConfigCategory.Instance.GetItemsByType(ItemType.Equip);
            DData resData = new DData();
            RewardInfos reward = new RewardInfos();
            // Items are handled one after another, and gold spent on earlier items lowers what
            // later items can afford.
            foreach (int itemID in allEquips) {
                ItemConfig cnf = ItemConfigCategory.Instance.Get(itemID);

                // 这个装备可以合成
                if (cnf.Quality.IsQualitySmaller(Quality.Blue) == false && 
                    cnf.Quality.IsQualityGreaterOrEqual(Quality.Gold) == false &&
                    ((EquipType)type).Is((EquipType)(1 << cnf.ChildType))) {
                    EquipComposeConfig composeCfg = EquipComposeConfigCategory.Instance.Get(itemID);
                    EquipEns equipEns = player.GetEquip(composeCfg.Item);
                    // A missing source stack counts as zero, so that item is skipped without an
                    // error.
                    int equipNum = equipEns?.Amount ?? 0;
                    if (equipNum > 0) {
                        // Integer division drops leftovers. For example, 10 pieces allow 3
                        // compositions and leave 1 piece.
                        int maxNum = equipEns.Amount / 3; // 能合成的次数
                        if (maxNum > 0) {
                            // The count is also capped by gold. For example, with 10 pieces, Gold
                            // 50 and 120 gold in hand, maxNum = min(3, 120/50 = 2) = 2, which
                            // costs 6 pieces and 100 gold.
                            maxNum = (int)System.Math.Min(maxNum, player.Profile.Gold / composeCfg.Gold);
                            if (maxNum > 0) {
                                // The reward summary records the consumed source pieces as a
                                // negative count and the produced items as a positive count, so
                                // the client sees both sides.
                                reward.Add(composeCfg.Item, -3 * maxNum);
                                player.UseGold(composeCfg.Gold * maxNum, "装备一键合成");
                                player.CostEquip(equipEns.Index, 3 * maxNum, "装备一键合成");
                                player.GiveBonus(itemID, maxNum, "装备一键合成", 1);
                                reward.Add(itemID, maxNum);
                                player.Role.AddTaskRecord(TaskRequire.ComposeEquipCount, maxNum);
                            }
                        }
                    }
                }
            }

            resData.Add("bonus", reward.Export(true));
            return resData;
        }
        
        /// <summary>
        /// Strengthens equipment "e", which may be in the bag or held by a hero, using the
        /// materials in "items" (item id mapped to count). Each material contributes the experience
        /// and gold cost given in EquipExpConfig.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_STRENGTH(Player player, DData args) {
            long equipId = args.QueryLong("e");
            Dictionary<int, long> consume = args.Query("items") as Dictionary<int, long>;

            EquipEns equip = player.GetEquip(equipId);
            if (equip == null) { 
                equip = player.GetHeroEquip(equipId);
            }
            if (equip == null) {
                return ResponseUtil.CommonError("Item_NoExist");
            }

            (string error, bool success, long exp) = EquipHelper.CheckEquipStrength(player, consume, equip);
            if (error != null) {
                return ResponseUtil.CommonError(error);
            }

            // 强化
            int org = equip.Level;
            long totalExp = 0;
            long gold = 0;
            foreach (KeyValuePair<int, long> kvp in consume) {
                EquipExpConfig expCnf = EquipExpConfigCategory.Instance.Get(kvp.Key);
                // Experience and gold are summed over all materials. For example, 3 of a 50-exp
                // material that costs 10 gold adds 150 exp and 30 gold.
                totalExp += expCnf.Exp * kvp.Value;
                gold += expCnf.Gold * kvp.Value;
            }
            EquipType type = ItemConfigCategory.Instance.GetEquipType(equip.ClassId);    
            // The level cap comes from the refine config for the current SLevel, so refining
            // raises how far strengthening can go.
            int maxLvl = EquipRefineConfigCategory.Instance.GetConfig(type, equip.SLevel).MaxLevel;
            equip.Exp += System.Convert.ToInt32(totalExp);
            int dExp = EquipLevelConfigCategory.Instance.GetLevelExp(type, equip.Level + 1);
            // Levels are gained while the stored experience covers the cost of the next level. For
            // example, 250 exp with steps of 100 and 120 reaches two levels and leaves 30 exp.
            while (equip.Exp >= dExp) {
                equip.Level++;
                equip.Exp -= dExp;
                dExp = EquipLevelConfigCategory.Instance.GetLevelExp(type, equip.Level + 1);
                // The loop stops at the cap, and any experience still stored is handled by the
                // refund below.
                if (equip.Level >= maxLvl) break;
            }

            // 升级满后 退回装备经验
            if (equip.Level >= maxLvl)
            {
                int remainExp = equip.Exp;
                // At the cap, leftover experience is turned back into materials, walking s_Mats
                // from the last entry to the first. Each material gets as many whole units as fit,
                // along with the matching gold. For example, 250 exp against materials worth 100
                // and then 50 returns 2 and 1 units and leaves 0.
                for (int i = EquipHelper.s_Mats.Length - 1; i >= 0; i--)
                {
                    EquipExpConfig expCnf = EquipExpConfigCategory.Instance.Get(EquipHelper.s_Mats[i]);
                    int num = remainExp / expCnf.Exp;
                    if (num > 0)
                    {
                        player.GiveBonus(EquipHelper.s_Mats[i], num, "装备强化返还");
                        player.GiveBonus(PlayerBehavior.Gold, num * expCnf.Gold, "装备强化返还");
                        remainExp -= expCnf.Exp * num;
                    }
                    if (remainExp <= 0)
                    {
                        break;
                    }
                }
                // Any experience smaller than the smallest refundable material stays on the
                // equipment.
                if (remainExp >= 0)
                {
                    equip.Exp = remainExp;
                }
                else
                {
                    equip.Exp = 0;
                }
            }

            // 扣除强化材料
            foreach (KeyValuePair<int, long> kvp in consume) {
                player.CostItem(kvp.Key, System.Convert.ToInt32(kvp.Value), "装备强化");
            }
            player.UseGold(System.Convert.ToInt32(gold), "装备强化");
            // For equipped items, the "er" field holds the holding unit's id. That unit's
            // equipment stats are refreshed so the new level takes effect.
            if (equip.IsEquip) {
                long unitId = equip.GetLong("er");
                UnitEns unit = player.GetUnit(unitId);
                unit?.RefreshAllEquips();
                player.AddExtraMessage(MessageType.Message_UnitChange, unitId);
                if (player.ResonanceInfo.UnitInResonance(unitId))
                {
                    player.ResonanceInfo.RefreshEquipResonance();
                }
            }
            DA.LogEquipOper(player, equip, 1, org, equip.Level);
            player.Role.AddDailyTaskProg(DailyPromote.EquipLvlUpCount);
            player.AddRecord(PlayerBehavior.StrengthEquipCount, 1);     // 强化装备记录
            player.Role.AddThemeProg(ThemePromote.StrengthEquip);
            player.AddGlobalAttrRecord(GlobalAttrRequire.StrengthEquip);
            player.AddExtraMessage(MessageType.Message_EquipUpdated, equip.IID);
            // The task record for the highest equipment level is set to the new level.
            player.Role.SetTaskMaxRecord(TaskRequire.EquipMaxLevel, equip.Level);
            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// Raises the star of equipment "e" by one. The cost is cfg.Chip units of the item's piece
        /// id.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_STARUP(Player player, DData args) {
            long equipId = args.QueryLong("e");

            EquipEns equip = player.GetEquip(equipId);
            if (equip == null) {
                equip = player.GetHeroEquip(equipId);
            }
            if (equip == null) {
                return ResponseUtil.CommonError("Item_NoExist");
            }

            string error = EquipHelper.CheckEquipStarUp(player, equip);
            if (error != null) {
                return ResponseUtil.CommonError(error);
            }

            // 升星
            int pieceId = equip.ClassId.GetPieceId();
            EquipType type = ItemConfigCategory.Instance.GetEquipType(equip.ClassId);
            // The star config is read at the current star, before the increment, so the cost is
            // the one for moving to the next star.
            EquipStarConfig cfg = EquipStarConfigCategory.Instance.GetConfig(type, equip.Star);
            player.CostItem(pieceId, cfg.Chip, "装备升星");
            int original = equip.Star;
            equip.Star += 1;

            if (equip.IsEquip) {
                long unitId = equip.GetLong("er");
                UnitEns unit = player.GetUnit(unitId);
                unit?.RefreshAllEquips();
                player.AddExtraMessage(MessageType.Message_UnitChange, unitId);
                if (player.ResonanceInfo.UnitInResonance(unitId))
                {
                    player.ResonanceInfo.RefreshEquipResonance();
                }
            }
            // The log receives the star values from before and after the change.
            DA.LogEquipOper(player, equip, 4, original, equip.Star);
            player.AddExtraMessage(MessageType.Message_EquipUpdated, equip.IID);
            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// Raises the refine level (SLevel) of equipment "e" by one. The cost is up to three
        /// configured items.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_REFINE(Player player, DData args) {
            long equipId = args.QueryLong("e");

            EquipEns equip = player.GetEquip(equipId);
            if (equip == null) {
                equip = player.GetHeroEquip(equipId);
            }
            if (equip == null) {
                return ResponseUtil.CommonError("Item_NoExist");
            }

            string error = EquipHelper.CheckEquipRefine(player, equip);
            if (error != null) {
                return ResponseUtil.CommonError(error);
            }

            EquipType type = ItemConfigCategory.Instance.GetEquipType(equip.ClassId);
            // The config is read at the current SLevel, before it is increased.
            EquipRefineConfig cfg = EquipRefineConfigCategory.Instance.GetConfig(type, equip.SLevel);
            // Each material slot is charged only when its item id is above zero, so refine steps
            // can use one, two or three materials.
            if (cfg.Item1 > 0) {
                player.CostItem(cfg.Item1, cfg.ItemCount1, "装备精炼");
            }
            if (cfg.Item2 > 0) {
                player.CostItem(cfg.Item2, cfg.ItemCount2, "装备精炼");
            }
            if (cfg.Item3 > 0) {
                player.CostItem(cfg.Item3, cfg.ItemCount3, "装备精炼");
            }
            int original = equip.SLevel;
            equip.SLevel += 1;

            if (equip.IsEquip) {
                long unitId = equip.GetLong("er");
                UnitEns unit = player.GetUnit(unitId);
                unit?.RefreshAllEquips();
                player.AddExtraMessage(MessageType.Message_UnitChange, unitId);
                if (player.ResonanceInfo.UnitInResonance(unitId))
                {
                    player.ResonanceInfo.RefreshEquipResonance();
                }
            }
            DA.LogEquipOper(player, equip, 3, original, equip.SLevel);
            player.AddExtraMessage(MessageType.Message_EquipUpdated, equip.IID);
            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// Awakens equipment "e". The first awakening, from level 0, consumes whole equipment.
        /// Later levels take experience from the materials in "items", capped by MaxAwake and by
        /// the limit set for the current star.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_AWAKE(Player player, DData args) {
            long equipId = args.QueryLong("e");
            Dictionary<int, long> consume = args.Query("items") as Dictionary<int, long>;

            EquipEns equip = player.GetEquip(equipId);
            if (equip == null) {
                equip = player.GetHeroEquip(equipId);
            }
            if (equip == null) {
                return ResponseUtil.CommonError("Item_NoExist");
            }
            ItemConfig itemCnf = ItemConfigCategory.Instance.Get(equip.ClassId);
            EquipType itemType = (EquipType)(1 << itemCnf.ChildType);

            // Two caps apply before any checks on the materials: the global maximum awake level
            // and the star's limit level.
            if (equip.Awake >= EquipAwakeConfigCategory.Instance.MaxAwake) {
                return ResponseUtil.CommonError("Equip_Awake_Max");
            }
            if (equip.Awake >= EquipStarConfigCategory.Instance.GetStarLimitLevel(itemType, equip.Star))
            {
                return ResponseUtil.CommonError("Equip_Awake_LimitLevel");
            }

            (string error, long exp) = EquipHelper.CheckEquipAwake(player, consume, equip);
            if (error != null) {
                return ResponseUtil.CommonError(error);
            }

            // 觉醒
            int org = equip.Awake;
            if (equip.Awake > 0) {
                long totalExp = 0;
                foreach (KeyValuePair<int, long> kvp in consume) {
                    EquipExpConfig expCnf = EquipExpConfigCategory.Instance.Get(kvp.Key);
                    totalExp += expCnf.Exp * kvp.Value;
                }
                
                // The effective cap is the lower of the star limit and MaxAwake.
                int awakeLevelMax = System.Math.Min(EquipStarConfigCategory.Instance.GetStarLimitLevel(itemType, equip.Star),
                    EquipAwakeConfigCategory.Instance.MaxAwake);
                equip.AwakeExp += System.Convert.ToInt32(totalExp);
                int dExp = EquipAwakeConfigCategory.Instance.Get(equip.Awake + 1).Exp;
                // The cap is checked both before and after each increase, so the loop never goes
                // past awakeLevelMax. For example, with a cap of 5, Awake 4, 300 exp and a step of
                // 200, the equipment reaches level 5 and keeps 100 exp.
                while (equip.AwakeExp >= dExp) {
                    if (equip.Awake >= awakeLevelMax)
                    {
                        break;
                    }
                    equip.Awake++;
                    equip.AwakeExp -= dExp;
                    if (equip.Awake >= awakeLevelMax) break;
                    dExp = EquipAwakeConfigCategory.Instance.Get(equip.Awake + 1).Exp;
                }

                // 升级满后 退回装备经验
                if (equip.Awake >= awakeLevelMax && equip.AwakeExp > 0)
                {
                    int remainExp = equip.AwakeExp;
                    equip.AwakeExp = 0;
                    EquipExpConfig expCnf = EquipExpConfigCategory.Instance.Get(1306);
                    // Leftover experience at the cap is cleared and refunded as item 1306, rounded
                    // up. For example, 100 leftover exp with an item exp of 60 gives 1 + 1 = 2
                    // units.
                    int num = remainExp / expCnf.Exp + (remainExp % expCnf.Exp > 0 ? 1 : 0);
                    player.GiveBonus(1306, num, "装备觉醒");
                }

                foreach (KeyValuePair<int, long> kvp in consume) {
                    ItemType iType = ItemConfigCategory.Instance.GetItemType(kvp.Key);
                    // Materials that are equipment are deducted from their stack through
                    // CostEquip, and all others through CostItem.
                    if (iType == ItemType.Equip) {
                        ItemEns e = player.GetItemOrEquip(kvp.Key);
                        player.CostEquip(e.Index, System.Convert.ToInt32(kvp.Value), "装备觉醒");
                    } else {
                        player.CostItem(kvp.Key, System.Convert.ToInt32(kvp.Value), "装备觉醒");
                    }
                }

                // This path logs the awake levels shifted down by one, while the first-awakening
                // path logs zeros.
                DA.LogEquipOper(player, equip, 6, org - 1, equip.Awake - 1);
            } else {
                // On the first awakening, each entry in "items" is charged cnf.NeedEquip from its
                // stack, whatever count the request gave.
                EquipAwakeConfig cnf = EquipAwakeConfigCategory.Instance.Get(equip.Awake + 1);
                equip.Awake += 1;
                foreach (KeyValuePair<int, long> kvp in consume) {
                    ItemEns e = player.GetItemOrEquip(kvp.Key);
                    player.CostEquip(e.Index, cnf.NeedEquip, "装备觉醒");
                }
                
                DA.LogEquipOper(player, equip, 5, 0, 0);
            }
            
            if (equip.IsEquip) {
                long unitId = equip.GetLong("er");
                UnitEns unit = player.GetUnit(unitId);
                unit?.RefreshAllEquips();
                player.AddExtraMessage(MessageType.Message_UnitChange, unitId);
                if (player.ResonanceInfo.UnitInResonance(unitId))
                {
                    player.ResonanceInfo.RefreshEquipResonance();
                }
            }

            player.AddExtraMessage(MessageType.Message_EquipUpdated, equip.IID);
            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// Turns a material item "e" (a MaterialItem whose ChildType equals EquipType.Exclusive)
        /// into its equipment piece. One piece costs 100 units of the material.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_GOLDCOMPOSE(Player player, DData args)
        {
            int golcEquipId = args.QueryInt("e");
            int num = args.QueryInt("num");

            // The upper bound keeps 100 * num within int range, since 21474836 * 100 = 2147483600.
            if (num <= 0 || num > 21474836)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            ItemConfig itemCfg = ItemConfigCategory.Instance.Get(golcEquipId);
            if (itemCfg == null || itemCfg.ItemType != ItemType.MaterialItem || itemCfg.ChildType != (int)EquipType.Exclusive)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // The piece id is derived from the material id and must resolve to an equipment item
            // type.
            int pieceId = golcEquipId.GetPieceItemId();
            if (ItemConfigCategory.Instance.GetItemType(pieceId) != ItemType.Equip)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            int count = 100 * num;
            // Nothing is charged or granted unless the player holds all 100 * num units.
            if (!player.CheckCost(golcEquipId, count))
            {
                return ResponseUtil.CommonError("NotEnough_Item");
            }
            player.CostItem(golcEquipId, count, "金装合成");
            player.GiveBonus(pieceId, num, "金装合成");

            return await ResponseUtil.SuccessTask();
        }

        #region Private Method

        /// <summary>
        /// 对比装备组技能变化，增加了技能返回增加的技能，没有则返回空列表
        /// </summary>
        private static List<int> CheckNewSkills(Dictionary<int, int> bSkills, Dictionary<int, int> aSkills)
        {
            // A group's value is compared with its Need1 and Need2 thresholds. A group that was
            // present before is considered only when its value rose while still below Need2. For
            // example, going from 1 to 3 with Need1 2 and Need2 4 adds only Skill1.
            List<int> skills = new List<int>();
            foreach (var kv in aSkills)
            {
                // 装备组条件
                EquipGroupSkillConfig conf = EquipGroupSkillConfigCategory.Instance.Get(kv.Key);
                // Groups that appear in the old map but not the new one are never reported,
                // because only the new map is walked.
                if (bSkills.ContainsKey(kv.Key))
                {
                    if (kv.Value > bSkills[kv.Key] && bSkills[kv.Key] < conf.Need2)
                    {
                        if (kv.Value >= conf.Need2)
                        {
                            skills.Add(conf.Skill2);
                        }
                        if (bSkills[kv.Key] < conf.Need1 && kv.Value >= conf.Need1)
                        {
                            skills.Add(conf.Skill1);
                        }
                    }
                }
                else
                {
                    // A group that is new in this change can add both skills at once when its
                    // value already meets both thresholds.
                    if (kv.Value >= conf.Need1)
                    {
                        skills.Add(conf.Skill1);
                    }
                    if (kv.Value >= conf.Need2)
                    {
                        skills.Add(conf.Skill2);
                    }
                }
            }
            return skills;
        }

        /// <summary>
        /// Returns the quality from the item config, or 0 when the class id has no config.
        /// </summary>
        public static int GetQuality(this EquipEns self)
        {
            ItemConfig equipconfig = ItemConfigCategory.Instance.Get(self.ClassId);
            if (equipconfig != null)
            {
                return equipconfig.Quality;
            }
            return 0;
        }

        /// <summary>
        /// Creates bag equipment with no parent. Its id comes from RadixHelper.UID(classId), and
        /// its data holds only the ClassId.
        /// </summary>
        public static EquipEns GenerateEquips(int classId) {
            DData data = new DData("ClassId", classId);
            EquipEns equip = EquipEns.Create(null, RadixHelper.UID(classId), data);
            return equip;
        }
        
        /// <summary>
        /// Creates hero equipment with string.Empty as the id argument and a ClassId-only data
        /// object. Equiper is set after Create, which binds the equipment to the given unit.
        /// </summary>
        public static HeroEquipEns GenerateHeroEquip(long unitIID, int classId) {
            DData data = new DData("ClassId", classId);
            HeroEquipEns equip = HeroEquipEns.Create(null, string.Empty, data);
            equip.Equiper = unitIID;
            return equip;
        }

        /// <summary>
        /// Works like the ClassId overload but takes a prepared data object, for example one copied
        /// from existing equipment.
        /// </summary>
        public static HeroEquipEns GenerateHeroEquip(long unitIID, DData data)
        {
            HeroEquipEns equip = HeroEquipEns.Create(null, string.Empty, data);
            equip.Equiper = unitIID;
            return equip;
        }

        /// <summary>
        /// The resonance counterpart of GenerateHeroEquip. It uses the same empty id argument and
        /// sets Equiper after creation.
        /// </summary>
        public static ResonanceEquipEns GenerateResonanceEquip(long unitIID, int classId)
        {
            DData data = new DData("ClassId", classId);
            var equip = ResonanceEquipEns.Create(null, string.Empty, data);
            equip.Equiper = unitIID;
            return equip;
        }

        /// <summary>
        /// Creates resonance equipment from a prepared data object and binds it to the given unit
        /// through Equiper.
        /// </summary>
        public static ResonanceEquipEns GenerateResonanceEquip(long unitIID, DData data)
        {
            var equip = ResonanceEquipEns.Create(null, string.Empty, data);
            equip.Equiper = unitIID;
            return equip;
        }
        #endregion
    }
}
