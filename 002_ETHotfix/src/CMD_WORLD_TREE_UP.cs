/*
 * Raises the world tree one level. The next level's config must exist and the player must hold at
 * least its cost in item 1166. The cost is taken first, then the level is stored and the tree
 * attributes, client message, task progress and rank board 30 are updated.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_WORLD_TREE_UP : RoleCommand
    {
        public override ushort GetMsgID() => 8801;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int newLevel = player.Profile.WorldTreeLevel + 1;
            WorldTreeConfig config = WorldTreeConfigCategory.Instance.Get(newLevel);
            // A missing config for the next level marks the top level, so the upgrade is refused
            // with Data_Error.
            if (config == null)
                return ResponseUtil.CommonError("Data_Error");

            if (player.GetItemNum(1166) < config.Cost)
                return ResponseUtil.CommonError("NotEnough_Item");

            // The cost is taken before the level changes, so a refused check leaves both item
            // count and level untouched.
            player.CostItem(1166, config.Cost, "世界树", true);

            player.Profile.WorldTreeLevel = newLevel;
            player.Role.CultivateData.RefreshWorldTreeAttr();
            player.AddExtraMessage(11, 38L);
            player.Role.RefreshTaskProg(RecordType.WorldTreeLevel);
            Api.Rank.TryInsert(player.Role, 30, newLevel);
            return ResponseUtil.Success;
        }
    }
}
