using ETModel;
using ETHotfix;

namespace ETHotfix
{
    /// <summary>
    /// Repair list sharing the same key numbers as RepairJalleRo; the two must not be run for the
    /// same player's fixed-set or one would block the other.
    /// </summary>
    public static class RepairWelsaRix
    {
        public const int KeyExample = 0; //表明是一个已修复的key

        public const int RepairCollectionAndCastleSkillKey = 2;
        public const int RepairDrawScoreReward = 3;
        public const int RepairAnniversaryGameTargetClaim = 4;
        public const int RepairJobTrialBoxKey = 5;
        public const int RepairActivityExceptionCompensationKey = 6;
        /// <summary>
        /// 执行所有本人该做的修复
        /// </summary>
        /// <param name="self"></param>
        public static void Execute(Role self)
        {
            //这里执行为自己发生的更新         
            RepairRenmeDor.RepairCollectionAndCastleSkill(self, RepairCollectionAndCastleSkillKey);
            RepairDorneTra.RepairDrawScoreRewardMail(self, RepairDrawScoreReward);
            RepairDorneTra.RepairAnniversaryGameTargetClaimStatus(self, RepairAnniversaryGameTargetClaim);
            RepairDorneTra.RepairJobTrialBox(self, RepairJobTrialBoxKey, "英魂大陆奖励补发", "根据历史英魂大陆层级箱子奖励补发，您未领取的奖励已经打包发送，请及时查收！");
            RepairDorneTra.RepairActivityExceptionCompensation(self, RepairActivityExceptionCompensationKey);
        }

        public static void RepairExample(Role self, int key)
        {
            self.SerProfile.TrySetFixed(key);
        }
    }
}
