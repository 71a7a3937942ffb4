/*
 * Handles message 1776, which pays out cumulative relic-draw milestone rewards. It takes the
 * role's lifetime draw count and subtracts the draws used up by completed cycles. It then grants
 * the bonuses of tiers whose Count is above the stored claim marker and at or below the current
 * cycle's draws. Claiming the top tier resets the marker to zero and adds one completed cycle.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    public class CMD_RELIC_ACCU : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1776;
        }

        public override async ETModel.ETTask<DData> ProcessCommand(Role role, DData args)
        {
            int drawNum = role.GetRecord(RecordType.RelicDrawCount);
            int accuTimes = role.GetRecord(RecordType.RelicDrawAccuTimes);
            int recID = role.Profile.RelicDrawAccuRec;
            RelicDrawAccuConfig config = RelicDrawAccuConfigCategory.Instance.GetMax();
            int max = config.Count;
            // Example: with a top tier Count of 100, 2 completed cycles and 230 lifetime draws,
            // drawNum becomes 30.
            drawNum -= max * accuTimes;
            List<BonusInfo> list = new List<BonusInfo>();
            var arrayKey = RelicDrawAccuConfigCategory.Instance.GetKeys();
            for (int j = 0; j < arrayKey.Length; j++)
            {
                RelicDrawAccuConfig cfg = RelicDrawAccuConfigCategory.Instance.Get(arrayKey[j]);
                int count = cfg.Count;
                // recID rises as tiers are claimed, so a tier at or below the stored record is
                // skipped; with keys in ascending Count order each tier pays once per cycle.
                if (recID < count && drawNum >= count)
                {
                    recID = count;
                    List<BonusInfo> l = cfg.GetBonusInfos();
                    if (l != null)
                    {
                        list.AddRange(l);
                    }
                }
            }
            if (list.Count > 0)
            {
                role.GiveBonus(list, "至宝累抽");
                // The cycle rolls over only when a claim reaches the top tier's Count; when no
                // tier qualified, nothing is stored.
                if (recID >= max)
                {
                    recID = 0;
                    role.AddRecord(RecordType.RelicDrawAccuTimes, 1);
                }
                role.Profile.RelicDrawAccuRec = recID;
            }
            return ResponseUtil.Success;
        }
    }
}
