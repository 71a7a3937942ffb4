/*
 * Raises the quality of up to 15 units in one request, using only other units as materials. Item
 * slots are refused, and no items are charged. It runs three passes over the same request map. The
 * first pass checks every target. The second checks every material and runs CanQualityUp while
 * building a target-to-materials map. Only the third pass removes materials, raises quality and
 * updates records. Because of this order, any invalid entry refuses the whole batch before any
 * unit is consumed.
 */
using System.Collections.Generic;
using DATA;
using ETModel;

namespace ETHotfix
{
    public class CMD_UNIT_QUICK_QUALITY : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return RoleMsg.ID_UNIT_QUICK_QUALITY;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            DData resDb = new DData();

            // After normalizing, keys are target iids, and each value is a slot payload shaped
            // like CMD_UNIT_QUALITY's "mat". A null result, an empty map or more than 15 targets
            // is refused.
            DData requestData = NormalizeRequests(args);
            if (requestData == null || requestData.Count <= 0 || requestData.Count > 15)
                return ResponseUtil.CommonError("Data_Error");

            var targets = new HashSet<long>();
            var consumedIids = new HashSet<long>();
            var materialMap = new Dictionary<long, List<long>>();

            // 先做全量校验，任一目标/素材不合法都不能部分扣除
            foreach (var kv in requestData)
            {
                // targets.Add fails on a repeated iid, so the same unit cannot be a target twice.
                // This parse also ensures that the long.Parse calls in the later passes succeed.
                if (!long.TryParse(kv.Key, out long iid) || !targets.Add(iid))
                    return ResponseUtil.CommonError("Data_Error");

                if (!player.ContainsUnit(iid))
                    return ResponseUtil.CommonError("Unit_NoFound");

                var unit = player.GetUnit(iid);
                if (unit.IsPartEx())
                    return ResponseUtil.CommonError("Data_Error");
                if (!unit.CanDevelop())
                    return ResponseUtil.CommonError("Data_Error");
                if (unit.IsMaxQuality())
                    return ResponseUtil.CommonError(TipKey.Unit_RiseQuality_MaxLevel);

                var quality = UnitQualityConfigCategory.Instance.GetConfig(unit.Config().GetUnitForce(), unit.Quality);
                // Here the UpLimit hero-count requirement is applied to every target.
                if (quality.UpLimit.Length == 2 && quality.UpLimit[1] > player.UnitContainer.GetHerosCountByLevel(quality.UpLimit[0]))
                    return ResponseUtil.CommonError("Data_Error");
            }

            foreach (var kv in requestData)
            {
                long target = long.Parse(kv.Key);
                var payload = kv.Value as DData;
                if (payload == null)
                    return ResponseUtil.CommonError("Data_Error");

                var record = new List<long>();
                for (int i = 0; i < payload.Count; i++)
                {
                    var unitMap = payload.QueryData($"{i}dict");
                    // Item materials are not supported in this command. Any non-empty "{i}dict"
                    // slot refuses the batch.
                    if (unitMap != null && unitMap.Count > 0)
                        return ResponseUtil.CommonError("Data_Error");

                    var list = payload.QueryLongList($"{i}list", false);
                    if (list == null)
                        continue;

                    foreach (long iid in list)
                    {
                        // A material must not be any target in the batch, and each material iid
                        // may be consumed only once across all targets.
                        if (targets.Contains(iid) || !consumedIids.Add(iid))
                            return ResponseUtil.CommonError("Data_Error");
                        var source = player.GetUnit(iid);
                        if (source == null || source.IsPartEx())
                            return ResponseUtil.CommonError("Data_Error");
                        record.Add(iid);
                    }
                }

                materialMap.Add(target, record);

                var check = player.GetUnit(target).CanQualityUp(payload);
                if (check != null)
                    return check;
            }

            // Targets are applied in map order. Materials were all proven distinct from every
            // target, so removing one target's materials cannot remove a unit that a later entry
            // still needs as a target.
            foreach (var kv in requestData)
            {
                long target = long.Parse(kv.Key);
                var unit = player.GetUnit(target);
                var materials = materialMap[target];

                for (int i = 0; i < materials.Count; i++)
                {
                    player.RemoveUnit(materials[i], "单位一键升品");
                }

                player.Role.AddUnitQuality(unit);

                if (unit.Config().UnitType == UnitType.Guard)
                {
                    var old = player.GetRecord(RoleRecordType.GUARD_LINK_QUALITY, unit.UnitId);
                    if (old.IsQualitySmaller(unit.Quality))
                    {
                        player.SetRecord(RoleRecordType.GUARD_LINK_QUALITY, unit.UnitId, unit.Quality);
                        player.Role.ResonanceInfo.RefreshLevelLimit();
                    }
                }
                else if (unit.Config().UnitType == UnitType.Charger)
                {
                    var old = player.GetRecord(RoleRecordType.CHARGER_LINK_QUALITY, unit.UnitId);
                    if (old.IsQualitySmaller(unit.Quality))
                    {
                        player.SetRecord(RoleRecordType.CHARGER_LINK_QUALITY, unit.UnitId, unit.Quality);
                        player.Role.ResonanceInfo.RefreshLevelLimit();
                    }
                }

                var linkedUnit = player.GetUnit(unit.Linked);
                if (linkedUnit != null)
                {
                    var linkedConfig = linkedUnit.Config();
                    if (linkedConfig.UnitType == UnitType.Guard)
                    {
                        var old = player.GetRecord(RoleRecordType.GUARD_LINK_QUALITY, linkedUnit.UnitId);
                        if (old.IsQualitySmaller(unit.Quality))
                        {
                            player.SetRecord(RoleRecordType.GUARD_LINK_QUALITY, linkedUnit.UnitId, unit.Quality);
                            player.Role.ResonanceInfo.RefreshLevelLimit();
                        }
                    }
                    else if (linkedConfig.UnitType == UnitType.Charger)
                    {
                        var old = player.GetRecord(RoleRecordType.CHARGER_LINK_QUALITY, linkedUnit.UnitId);
                        if (old.IsQualitySmaller(unit.Quality))
                        {
                            player.SetRecord(RoleRecordType.CHARGER_LINK_QUALITY, linkedUnit.UnitId, unit.Quality);
                            player.Role.ResonanceInfo.RefreshLevelLimit();
                        }
                    }
                }

                // Weekly task progress is added once per target, so a batch of three counts as
                // three.
                player.Role.AddWeeklyTaskProg(WeeklyTaskType.Unit_Develop, 1);
            }

            // TeamUpWhenEmpty and the level-limit refresh run once, after the whole batch.
            player.Role.TeamUpWhenEmpty();
            player.Role.ResonanceInfo.RefreshLevelLimit();
            resDb.Set("bonus", player.Role.ExportBonus());
            return resDb;
        }

        /// <summary>
        /// Accepts either a map of target to payload, optionally nested under "data", or a flat
        /// "list" of triples [target, material1, material2]. For example, [10, 21, 22, 11, 23, 24]
        /// becomes {"10": {"0list":[21,22]}, "11": {"0list":[23,24]}}. A flat list that is empty,
        /// not a multiple of 3, or repeats a target returns null. A request without "list" is
        /// returned unchanged.
        /// </summary>
        private static DData NormalizeRequests(DData args)
        {
            DData requestData = args?.QueryData("data") ?? args;
            var flat = requestData?.QueryLongList("list", false);
            if (flat == null)
                return requestData;

            if (flat.Count == 0 || flat.Count % 3 != 0)
                return null;

            var normalized = new DData();
            for (int i = 0; i < flat.Count; i += 3)
            {
                string targetKey = flat[i].ToString();
                if (normalized.ContainsKey(targetKey))
                    return null;

                normalized.SetData(targetKey, new DData("0list", new List<long> { flat[i + 1], flat[i + 2] }));
            }
            return normalized;
        }
    }
}
