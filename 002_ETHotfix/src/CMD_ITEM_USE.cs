/*
 * Uses each item in "items" with the count at the same index in "nums", stopping at the first
 * UseItem call that returns a response; items used before that point are not undone. Lists of
 * different lengths fail before any item is used, and empty lists give an empty success response.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 使用物品
    /// </summary>
    public class CMD_ITEM_USE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 4104;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args = null)
        {
            DData response = new DData();

            List<int> items = args.QueryIntList("items");
            List<int> nums = args.QueryIntList("nums");
            if (nums.Count != items.Count)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            
            for (int i = 0; i < items.Count; i++)
            {
                int config_id = items[i];
                int num = nums[i];
                
                DData ret = player.UseItem(config_id, num);
                if (ret != null)
                {
                    return ret;
                }
            }

            return response;
        }
    }
}
