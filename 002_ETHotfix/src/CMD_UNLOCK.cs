/*
 * Runs UnlockSystem for each requested id, one after another, and echoes the list back under
 * "unlocks".
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class CMD_UNLOCK : RoleCommand
    {
        public override ushort GetMsgID() { return (ushort)OperatorCode.CMD_UNLOCK; }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int id = args.QueryInt("id");
            List<int> array = args.QueryIntList("array");
            // With no "array" argument, the single "id" is used instead; for example, id 7 becomes
            // [7].
            if (array == null)
            {
                array = new List<int>() { id };
            }
            for (int i = 0; i < array.Count; i++)
            {
                await player.UnlockSystem(array[i]);
            }
            return new DData("unlocks", array);
        }
    }
}
