/*
 * Composes as many emblems of class item as possible from unlocked, unequipped emblems with lower
 * class ids, merging five of one level into one of the next. It groups the candidates by quality,
 * then cascades counts upward from the first green emblem, then works out the gold cost and which
 * existing emblems are used. Nothing is removed or granted until the gold check passes. After
 * that, used emblems are deleted and target copies granted. Intermediates made beyond what the
 * next step needs are given back at their own level.
 */
using ETModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ETHotfix
{
    /// <summary>
    /// 紋章一鍵合成
    /// </summary>
    public class CMD_EMBLEM_ALLCOMPOSE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return MSGID.CMD_EMBLEM_ALLCOMPOSE;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var item = args.QueryInt("item", 0);
            var iids = args.QueryLongList("iids", false);

            //普通圣痕起点
            var startItem = ItemConfigCategory.Instance.GetItemsByQualityType(ItemType.EMBLEM, Quality.Green)[0];
            //收集所有能够合成的圣痕
            var common = new Dictionary<int, List<EmblemEns>>();     //目标等级，没进入循环的部分
            foreach (var ens in player.Emblems.Values)
            {
                if (!ens.Lock && !ens.IsEquip && ens.ClassId < item)
                {
                    var quality = ens.GetQuality();
                    if (!common.ContainsKey(quality))
                        common.Add(quality, new List<EmblemEns>());
                    common[quality].Add(ens);
                }
            }
            //统计可能合成的级数
            var possible = new Dictionary<int, int>();
            // Each level's count is what the level below produced plus the stock of that quality,
            // and every 5 yield one of the next level. Example: 11 at S and 3 at S+1 give 2 at
            // S+1, then (2+3)/5 = 1 at S+2.
            for (var i = startItem; i < item; i++)
            {
                possible.TryGetValue(i, out int cnt);
                var quality = (int)ItemConfigCategory.Instance.GetItemQuality(i);
                common.TryGetValue(quality, out var list);
                cnt += list?.Count ?? 0;
                var next = cnt / 5;
                possible.AddValue(i + 1, next);
            }

            //计算金币
            if (!possible.ContainsKey(item))
                return ResponseUtil.CommonError("Emblem_Cant_Compose");
            var cost = 0;
            var target = possible[item];            //所需数量
            var surplus = target;                   //所需扣除用以合成的数量
            var exhausts = new Dictionary<int, int>();//子级用多余部分
            var cons = new List<long>();            //待扣除的圣痕IID
            var subtract = 0;
            var differs = new Dictionary<int, int>();
            foreach (var support in possible)
            {
                var should = support.Key - 1;
                var quality = (int)ItemConfigCategory.Instance.GetItemQuality(should);
                common.TryGetValue(quality, out var list);
                list ??= new List<EmblemEns>();
                var cfg = EmblemCostConfigCategory.Instance.GetCostConfig(should, 5);
                cost += cfg.ItemNum1 * support.Value;
                // Counts the existing emblems of level should that get used: five per output,
                // minus those supplied by the previous step. Continuing the example, S+1 uses 10
                // of S, and S+2 uses 5-2 = 3 of S+1. A negative value means outputs of should went
                // unused; they are handed out afterwards.
                var cur = support.Value * 5 - subtract;
                subtract = support.Value;
                if (cur > 0)
                {
                    //下一等级有剩余
                    exhausts.AddValue(should, cur);
                    for (var i = 0; i < cur; i++)
                        cons.Add(list[i].IID);
                }
                else if (cur < 0)
                {
                    //现存圣痕不足
                    differs[should] = Math.Abs(cur);
                }
            }
            if (!player.CheckGold(cost))
                return ResponseUtil.CommonError("NotEnough_Gold");
            player.UseGold(cost, "纹章一键合成");

            //消耗原始
            foreach (var iid in cons)
            {
                var ens = player.Emblems.Get(iid);
                player.LogEmblem(LogType.EmblemCompose_OK, ens.ClassId, ens.Index, ens.GetQuality(), 1000, ens.Level, 0, player.Profile.EmblemValue, ens.GetLogSkills(), null, "纹章一键合成", "纹章", 0);
                player.Emblems.Remove(RadixHelper.UID(iid));
            }
            for (var i = 0; i < target; i++)
            {
                // Each composed emblem gets a fresh id from IdGenerater, which is passed to
                // GiveBonus.
                var newIID = IdGenerater.GenerateId();
                player.GiveBonus(item, 1, "纹章一键合成",0,newIID);
            }
            //每日任务
            player.Role.AddTaskRecord(1110,target); // 1110=至少制造的纹章个数

            //发放余枚 - 子级圣痕按照子级发放
            if (differs.Count > 0)
            {
                foreach (var diff in differs)
                {
                    for (var i = 0; i < diff.Value; i++)
                    {
                        var newIID = IdGenerater.GenerateId();
                        player.GiveBonus(diff.Key, 1, "纹章一键合成",0,newIID);
                    }
                }
            }
            return await ResponseUtil.SuccessTask();
        }

    }
}
