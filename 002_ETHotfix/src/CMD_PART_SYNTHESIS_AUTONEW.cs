/*
 * Auto-merges parts for every unit in a synthesis cell type. For each unit it snapshots
 * per-quality counts, runs all of that unit's synthesis configs at their maximum, and tracks
 * expected counts in a separate map. It then reports per quality what was gained or what remains.
 * Attribute refresh and the extra message are sent once after every unit is done.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class CMD_PART_SYNTHESIS_AUTONEW : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6854;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (LegacyPartCommandGuard.IsDisabled)
            {
                return ResponseUtil.CommonError(ErrType.Unlock_Function);
            }
            int type = args.QueryInt("type");
            var unitList = PartSyntgesisConfigCategory.Instance.GetPartSynthesisCellUnits(type);
            if (unitList == null || unitList.Count == 0)
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }
            var team = player.Role.GetTeam(TeamType.Main);
            if (team == null)
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }
            var response = new DData();
            foreach (var unitId in unitList)
            {
                // countDic holds the counts before synthesis. midCountDic follows them as merges
                // happen. syntheseDic counts only what each quality received from merges. All
                // three start at 0 for every quality in PartQuality.
                var countDic = new Dictionary<Quality, int>();
                var midCountDic = new Dictionary<Quality, int>();
                var syntheseDic = new Dictionary<Quality, int>();
                foreach (var q in GlobalConstant.PartQuality)
                {
                    if (!countDic.ContainsKey((Quality)q))
                    {
                        countDic.Add((Quality)q, 0);
                    }
                    if (!midCountDic.ContainsKey((Quality)q))
                    {
                        midCountDic.Add((Quality)q, 0);
                    }
                    if (!syntheseDic.ContainsKey((Quality)q))
                    {
                        syntheseDic.Add((Quality)q, 0);
                    }
                    var info = player.UnitContainer.GetPart(unitId, q);
                    if (info != null)
                    {
                        countDic[(Quality)q] = info.Num;
                        midCountDic[(Quality)q] = info.Num;
                    }
                }

                var queryConfigs = PartSyntgesisConfigCategory.Instance.GetConfigs(unitId);
                foreach (var query in queryConfigs)
                {
                    // The part is re-read from the container for each config instead of using
                    // countDic. A config whose needed quality is empty is skipped.
                    var info = player.UnitContainer.GetPart(unitId, query.NeedQulaty);
                    if (info == null || info.Num == 0)
                    {
                        continue;
                    }

                    var maxCount = PartSyntgesisConfigCategory.Instance.GetMaxSynthesCount(query, info.IID, player);

                    if (maxCount > 0)
                    {
                        player.PartSyntgesis(query, maxCount, info.IID, team);

                        // Each merge removes maxCount times NeedPart from the source quality and
                        // adds maxCount to the new quality. For example, 3 merges needing 3 parts
                        // each take 9 from the source.
                        midCountDic[(Quality)query.NeedQulaty] -= maxCount * query.NeedPart;
                        midCountDic[(Quality)query.NewQulaty] += maxCount;
                        syntheseDic[(Quality)query.NewQulaty] += maxCount;
                    }
                }

                foreach (var kv in midCountDic)
                {
                    if (kv.Value > countDic[kv.Key])
                    {
                        // Keys combine the unit and quality as unitId*100+quality; unit 512 with
                        // quality 3 gives "51203". A quality that grew reports the increase. One
                        // that did not grow reports its remaining count only when it is nonzero
                        // and received merged parts. Qualities that only lost parts are left out.
                        response.Set((unitId * 100 + (int)kv.Key).ToString(), kv.Value - countDic[kv.Key]);
                    }
                    else if (kv.Value <= countDic[kv.Key] && kv.Value != 0 && syntheseDic[kv.Key] != 0)
                    {
                        response.Set((unitId * 100 + (int)kv.Key).ToString(), kv.Value);
                    }
                }
            }

            player.Role.CultivateData.RefreshPartAddtionAttr();
            player.AddExtraMessage(11, 26L);
            return response;
        }
    }
}
