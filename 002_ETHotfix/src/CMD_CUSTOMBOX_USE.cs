/*
 * Opens num copies of a pick-your-reward box. id is the box item, item is the chosen reward, and
 * the reward amount comes from the box's custom entry for that item. Every check runs before any
 * box is spent.
 */
using ETModel;

namespace ETHotfix {
    public class CMD_CUSTOMBOX_USE : RoleCommand {
        public override ushort GetMsgID() {
            return 4107;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var id = args.QueryInt("id");
            var item = args.QueryInt("item");
            var num = args.QueryInt("num");
            // A zero item or a non-positive count is refused before any config lookup.
            if (item == 0 || num <= 0) {
                return ResponseUtil.CommonError ("Data_Error");
            }

            var config = ItemConfigCategory.Instance.Get(id);
            if (config == null || !config.ItemType.Is(ItemType.Box2)) {
                return ResponseUtil.CommonError ("Data_Error");
            }

            if (!config.IsUse) {
                return ResponseUtil.CommonError ("Item_Disable");
            }
            
            if (!player.Role.CheckCost(config.Id, num)) {
                return ResponseUtil.CommonError ("NotEnough_Item");
            }

            var box = BoxConfigCategory.Instance.GetConfig(id);
            if (box == null) {
                return ResponseUtil.CommonError ("Data_Error");
            }

            var custom = box.GetCustom(item);
            if (custom == null) {
                // A chosen item that this box does not list is logged as an error, and nothing is
                // spent.
                Log.Error($"Bad bonus {item} of custom box {box.Id}");
                return ResponseUtil.CommonError ("Data_Error");
            }
            
            player.CostItem(id, num, "道具使用");
            // Example: opening 3 boxes whose entry has Amount 5 grants 15. No grant is made when
            // the product is not positive.
            num *= custom.Amount;
            if (num > 0) {
                player.GiveBonus(item, num, "自选宝箱使用", 0, custom.Seed);
            }
            
            return await ResponseUtil.SuccessTask ();
        }
    }
}
