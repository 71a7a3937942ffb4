/*
 * Holds the array path for the time a bullet needs to travel from the release Position to the
 * caster's HitedPos, then reports success; only the array form is used.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 被动-龙族-多发子弹-快伤害
    /// </summary>
    public class C9200701Impact: AImpactEffect
    {
        public override bool OnlyArray => true;

        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            var release = battleField.SkillRelease.Get(releaseID);
            var skillData = release.Query<SkillData>(DDataKeys.SkillData);
            var pos = release.Query<Fix3>(DDataKeys.Position);

            Fix3 startPos = pos;
            Fix3 targetPos = skillData.Unit.HitedPos;

            // A ShootSpeed of zero or below falls back to 10. The time is magnitude2 of the offset
            // divided by the speed, e.g. 20 over 10 gives 2, which MicroSec converts for
            // WaitAsync.
            Fix64 speed = skillData.Config.ShootSpeed;
            if (speed <= 0)
            {
                speed = (Fix64)10;
            }

            Fix64 time = (targetPos - startPos).magnitude2 / speed;
            //使飞机机翼追上子弹
            await skillData.BattleField.FrameTimer.WaitAsync(time.MicroSec());
            await ETTask.CompletedTask;

            return true;
        }
    }
}
