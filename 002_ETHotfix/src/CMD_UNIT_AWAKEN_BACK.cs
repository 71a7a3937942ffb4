/*
 * Undoes a unit's awakening for a fee in item 1263, where GetBackStone derives the amount from the
 * current awaken level. It then returns the role's exported bonus.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    ///英雄回退觉醒
    /// </summary>
    public class CMD_UNIT_AWAKEN_BACK : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2034;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            long iid = args.QueryLong("iid");
            UnitEns unit = player.GetUnit(iid);
            // A missing unit or an awaken level of 0 returns success with nothing changed.
            if (unit == null || unit.Awaken <= 0)
            {
                return ResponseUtil.Success;
            }
            int stone = UnitAwakenConfigCategory.Instance.GetBackStone(unit.Awaken);
            if(player.GetItemNum(1263) < stone)
            {
                return ResponseUtil.CommonError("NotEnough_Material");
            }
            // The fee is taken before RollbackAwaken runs.
            player.CostItem(1263, stone, "英雄觉醒", true);
            player.RollbackAwaken(iid);
            DData data = new DData();
            DData DBonus = player.Role.ExportBonus();
            data.Set("bonus", DBonus);
            return data;
        }
    }
}
