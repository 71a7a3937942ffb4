/*
 * Collects the world tree harvest. It sums every int value stored in WorldTreeData, clears that
 * data and subtracts the sum from WorldTreeArrears. Any amount that leaves arrears below zero is
 * paid out as item 1166, and arrears are set back to 0. Example: arrears 5 and stored values
 * summing to 8 give -3, so 3 items are paid.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_WORLD_TREE_HARVEST : RoleCommand
    {
        public override ushort GetMsgID() => 8800;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int arrears = 0;
            DData data = player.Profile.WorldTreeData;
            // A missing data set is replaced by an empty one and saved back below, so the harvest
            // always leaves WorldTreeData non-null.
            if (data == null)
                data = new DData();
            foreach (object item in  data.Values)
            {
                // Values that are not int are skipped and lost when the data is cleared.
                if (item is int)
                    arrears += (int)item;
            }

            data.Clear();
            player.Profile.WorldTreeData = data;
            player.Profile.WorldTreeArrears -= arrears;

            if (player.Profile.WorldTreeArrears < 0)
            {
                player.GiveBonus(1166, -player.Profile.WorldTreeArrears, "世界树");
                player.Profile.WorldTreeArrears = 0;
            }

            return ResponseUtil.Success;
        }
    }
}
