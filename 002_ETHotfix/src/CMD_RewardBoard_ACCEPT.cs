/*
 * Accepts one bounty task with the id list in "List". CheckStart returns an error key, or null or
 * empty when the ids are acceptable. Accept runs only after that check passes.
 */
namespace ETHotfix
{
    using System;
    using System.Collections.Generic;
    using ETModel;

    /// <summary>
    /// 接受悬赏任务
    /// </summary>
    public class CMD_RewardBoard_ACCEPT : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1651;
        }


        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            long iid = args.QueryLong("IID");
            long[] ids = args.QueryLongArray("List");

            RewardBoardContainer container = player.RewardBoard;
            // The task is looked up by IID before its ids are checked.
            RewardBoardEns ens = container.Get(iid);
            if (null == ens)
            {
                return ResponseUtil.CommonError("RewardBoard_Not_Exist");
            }

            string checkStart = ens.CheckStart(ids);
            if (!string.IsNullOrEmpty(checkStart))
            {
                return ResponseUtil.CommonError(checkStart);
            }

            ens.Accept(ids);
            return await ResponseUtil.SuccessTask();
        }
    }
}
