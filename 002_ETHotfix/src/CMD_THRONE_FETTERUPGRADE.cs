/*
 * Raises a throne fetter level by one when the player's computed fetter star count meets the Star
 * requirement of the config for the current level. The cultivate data is refreshed after the new
 * level is saved.
 */
using System;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    public class CMD_THRONE_FETTERUPGRADE : RoleCommand
    {
        public override ushort GetMsgID() => (ushort)MSGID.THRONE_FETTERUPGRADE;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int id = args.QueryInt("id");
            int level = player.Profile.GetThroneFetterLevel(id);
            int star = ThroneFetterAttrConfigCategory.Instance.GetFetterLevel(player, id);
            var config = ThroneFetterAttrConfigCategory.Instance.GetConfig(id, level);
            // A missing config for this id and level, such as an unknown id or a level with no
            // entry, returns "Data_Error".
            if (config == null)
                return ResponseUtil.CommonError("Data_Error");
            if (star < config.Star)
                return ResponseUtil.CommonError(level == 0 ? "ArkLab_Shape_NoActive" : "ArkLab_Shape_NoUpgrade");
            player.Profile.SetThroneFetterLevel(id, level + 1);
            // The new level has to be saved before the refresh so that the recalculation uses it.
            player.Role.CultivateData.RefreshThroneFetter();
            player.AddExtraMessage(11, 39L);
            return await ResponseUtil.SuccessTask();
        }
    }

}
