/*
 * Links a spirit realm unit (iid) to a hero (link). The two ids must differ and both must belong
 * to the player, and neither unit may be a part-ex unit. The hero must not already be linked from
 * another unit, and the unit must not already link to one. The command then sets both sides of the
 * link, refreshes the unit and checks the hero for a mutex conflict.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    ///英雄共鸣
    /// </summary>
    public class CMD_UNIT_SPIRITREALM_LINK : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2040;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            long spId = args.QueryLong("iid");
            long link = args.QueryLong("link");
            if (spId == link) return ResponseUtil.CommonError("Data_Error");
            if (!player.ContainsUnit(spId) || !player.ContainsUnit(link)) return ResponseUtil.CommonError("Data_Error");
            UnitEns hero = player.GetUnit(link);
            UnitEns unit = player.GetUnit(spId);
            if(unit.IsPartEx() || hero.IsPartEx())
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            if(hero.SpiritRealmLinked > 0)
            {
                return ResponseUtil.CommonError("Unit_Link_Other");
            }
            if(unit.SpiritRealmLink > 0)
            {
                return ResponseUtil.CommonError("Unit_Linked");
            }
            DData data = new DData();
            // The link is kept as a pair: the unit stores the hero's iid and the hero stores the
            // unit's iid. The dislink command clears both sides.
            unit.SpiritRealmLink = link;
            hero.SpiritRealmLinked = spId;
            unit.RefreshSpiritRealmLink();
            unit.RefreshGrow();
            // The mutex check runs after the link is made. When it returns true, the link stays in
            // place and the response only gains the message key.
            bool isMutex = player.SpiritRealmLinkMutexUnit(hero.IID);
            if (isMutex)
            {
                data.Set("msg", "Unit_Link_Dwon");
            }
            data.Set("bonus", player.Role.ExportBonus());
            return data;
        }
    }
}
