/*
 * Buys a dress by config id with item 1173. A dress is for sale only if its price is positive and
 * ItemOpenConfigCategory reports it enabled. The player must not already own it and must hold
 * enough of the item; then the item is spent and the dress added to the role.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_UNIT_DRESS_CHAGNE : RoleCommand
    {
        public override ushort GetMsgID() { return (ushort)OperatorCode.CMD_UNIT_DRESS_CHAGNE; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int id = args.QueryInt("id");
            UnitDressConfig dress = UnitDressConfigCategory.Instance.Get(id);
            if(dress == null)
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
            }
            // Free or disabled dresses fall through to the else branch and are refused.
            if (dress.Price > 0 && ItemOpenConfigCategory.Instance.IsEnable(dress.Id, ItemOpenSwitch.IgnoreOpenTimeForUnit(dress.UnitID)))
            {
                if (player.Profile.GetHaveDress(dress.SaveKey))
                {
                    return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
                }
                if (player.GetItemNum(1173) < dress.Price)
                {
                    return ResponseUtil.CommonError(ErrorResponseTip.Draw_NotEnough_RaceToken);
                }
                // The cost is taken before the dress is added.
                player.CostItem(1173, dress.Price, "皮肤兑换");
                player.Role.AddDressItem(id, "皮肤兑换");
            }
            else
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
            }
            return ResponseUtil.Success;
        }
    }
}
