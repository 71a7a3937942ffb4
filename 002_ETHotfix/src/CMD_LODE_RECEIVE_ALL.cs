/*
 * Collects many lode batches at once for message 6012; args maps each lode ID, as a string, to the
 * number wanted. Each count is split into free collections first and paid ones after, each capped
 * by what remains, and all paid ones are charged as one sum. Bonus and progress are counted by the
 * number granted. The response lists the granted count under each lode Index, together with the
 * combined exported bonus.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class CMD_LODE_RECEIVE_ALL : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6012;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            var response = new DData();
            var lodesData = new DData();
            var receiveLodes = new List<string>();
            foreach (LodeEns lode in role.Lodes.Values)
            {
                // A missing or non-positive count leaves that lode untouched.
                var count = args.QueryInt(lode.ID.ToString());
                var extendCount = 0;
                if (count > 0)
                {
                    var lodeConfig = LodesConfigCategory.Instance.Get(lode.ID);
                    var freeCount = LodeEnsExtension.GetLodeFreeCount(role.Player, lodeConfig.Free) - lode.FreeReceiveCount;
                    var payCount = role.GetLodePayCount(lodeConfig) - lode.PayReceiveCount;
                    // With count 5, freeCount 2 and payCount 2, pay starts at 3 and is capped to
                    // 2, and free is 5-2=3 capped to 2, so 4 are granted.
                    var payReceiveCount = count > freeCount ? count - freeCount : 0;
                    if (payReceiveCount > payCount)
                    {
                        payReceiveCount = payCount;
                    }
                    var freeReceiveCount = count - payReceiveCount;
                    if (freeReceiveCount > freeCount)
                    {
                        freeReceiveCount = freeCount;
                    }
                    if (payReceiveCount > 0)
                    {
                        var diamond = 0;
                        // Each paid step is priced by its position after the PayReceiveCount
                        // already used, so with 1 used the next two cost GetPayCost(1) plus
                        // GetPayCost(2).
                        for (var i = 0; i < payReceiveCount; ++i)
                        {
                            diamond += lode.GetPayCost(i + lode.PayReceiveCount);
                        }
                        if (!role.CheckDiamond(diamond))
                        {
                            // If the paid sum is unaffordable, the whole lode is skipped, free
                            // collections included, and it gets no entry in the response.
                            continue;
                        }
                       
                        extendCount += payReceiveCount;
                        lode.PayReceiveCount += payReceiveCount;
                        role.UseDiamond(diamond, "矿脉领取所有");
                    }
                    extendCount += freeReceiveCount;
                    lode.FreeReceiveCount += freeReceiveCount;
                    receiveLodes.Add(lode.Index);
                    // A lode with no free or paid collections left still reaches this point with
                    // extendCount 0 and gets a 0 entry.
                    lode.ReceiveBonus(extendCount);
                    SingleComponent<ThemeComponent>.Instance.TryGiveSurpriseBonus(role, TaskConditionType.BUY, (int)RedPoint.DIAMOND, extendCount, "矿脉领取", 116);
                    SingleComponent<ThemeComponent>.Instance.TryGiveSurpriseBonus(role, TaskConditionType.BUY, (int)RedPoint.DIAMOND, extendCount, "矿脉领取", 139);
                    role.AddRecord(RecordKey.LODE_COLLECT_COUNT, extendCount);
                    role.AddDailyTaskProg(DailyTaskType.LODE_COLLECT_COUNT, extendCount);
                    role.AddThemeProg(ThemeExchangeCondType.LODB_COLLECT_COUNT, extendCount);
                    SingleComponent<ThemeComponent>.Instance.AddTaskProg(role, TaskConditionType.LODB_COLLECT_COUNT, extendCount);
                    lodesData.Add(lode.Index, extendCount);
                }
            }
            // "lodes" is left out when no lode was granted anything, but "bonus" is always added.
            if(lodesData.Count > 0)
            {
                response.Add("lodes", lodesData);
            }
            var bonus = role.ExportBonus();
            response.Add("bonus", bonus);
            return response;
        }
    }
}
