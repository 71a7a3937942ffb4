/*
 * Turns held item 1143 into random parts. Each item consumed is one weighted draw from the
 * piece-build config list. The number of items consumed depends on the request and the stock held.
 * Results are grouped by config. The items are charged once, then each part group is added along
 * with essence item 1056 and logged. Attribute refresh and progress updates follow.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A shared switch read first by each of the four part commands. When it is true they answer
    /// Unlock_Function before touching any state.
    /// </summary>
    internal static class LegacyPartCommandGuard
    {
        public static bool IsDisabled => false;
    }

    public class CMD_PART_PIECE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6850;
        }
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (LegacyPartCommandGuard.IsDisabled)
            {
                return ResponseUtil.CommonError(ErrType.Unlock_Function);
            }
            int num = args.QueryInt("num");
            int haveNum = (int)player.GetItemNum(1143);
            //一次只能爆一个
            int OncematerNum = 1;
            //一次最多爆几个
            var n = 0;
            if (haveNum < OncematerNum)
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }

            // num 1 caps the draw at one item. Otherwise, holding more than 100 caps it at 100,
            // and holding 100 or fewer leaves n at 0, so the whole stock is used. For example, 250
            // held with num 5 draws 100, and 40 held draws 40.
            if (num == 1)
            {
                n = 1;
            }
            else if (haveNum > 100 * OncematerNum)
            {
                n = 100;
            }
            //爆的次数
            var lootCount = (int)Math.Floor((double)haveNum / OncematerNum);
            var count = lootCount * OncematerNum;
            if (n > 0 && count > n)
            {
                count = n;
                lootCount = count / OncematerNum;
            }

            if (player.GetItemNum(1143) < count)
            {
                return ResponseUtil.CommonError(ErrType.NotEnough_Material);

            }
            var pieceBuildConfigList = PieceBuildConfigCategory.Instance.GetConfigs();
            if (pieceBuildConfigList == null || pieceBuildConfigList.Count == 0)
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }
            var response = new DData();
            var partDic = new Dictionary<PieceBuildConfig, int>();
            for (int i = 0; i < lootCount; i++)
            {
                // A weight index at or past the config list length adds nothing to partDic for
                // that draw.
                var pos = RandomX.I.Select(PieceBuildConfigCategory.Instance.GetWeight());
                if (pos < pieceBuildConfigList.Count)
                {
                    var config = pieceBuildConfigList[pos];
                    if (!partDic.ContainsKey(config))
                    {
                        partDic.Add(config, 0);
                    }

                    partDic[config] += 1;
                }
            }
            // The cost is charged after all draws are rolled but before any part is added.
            player.CostItem(1143, count, "组件", true);
            foreach (var kv in partDic)
            {
                long iid = player.AddPart(kv.Key.UnitId, "组件", kv.Key.Quality, kv.Value);
                response.SetInt(kv.Key.Id.ToString(), kv.Value);
                player.GiveBonus(1056, kv.Key.Essence * kv.Value, "组件", 1);
                var unit = player.GetUnit(iid);
                // The log type is 1 for Army, 2 for Turret and 3 for Armor. Any other unit type
                // keeps the default 1.
                int type = 1;
                switch (unit.Config().UnitType)
                {
                    case UnitType.Army:
                        type = 1;
                        break;
                    case UnitType.Turret:
                        type = 2;
                        break;
                    case UnitType.Armor:
                        type = 3;
                        break;
                }
                DA.LogPart(player.Role, 1, type, kv.Key.UnitId, iid.UID(), kv.Value);
            }
            player.Role.AddRecord(1071, lootCount);
            SingleComponent<GiftPackComponent>.Instance.TryPushPart(player.Role, lootCount);
            player.Role.AddThemeProg(27, lootCount);
            player.Role.CultivateData.RefreshPartAddtionAttr();
            player.AddExtraMessage(11, 26L);

            DA.LogDrawPart(player.Role, 1143, num);

            return response;
        }
    }
}
