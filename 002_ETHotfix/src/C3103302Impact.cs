/*
 * Runs on the whole target array only, since OnlyArray is true. It returns false at once if the
 * release is unavailable, otherwise waits 1000 frame-timer units and returns true.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 收容 半成品
    /// </summary>
    public class C3103302Impact : AImpactEffect
    {
        public override bool OnlyArray => true;
        protected async override ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (battleField.UnAvailableSkill(releaseID))//判断技能是否可用
                return false;
            DData data = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = data.Query<SkillData>("SkillData");
            await skillData.BattleField.FrameTimer.WaitAsync(1000);   
            return true;
        }
    }
}
