/*
 * Shooting impact. With no target array, it fires one projectile at the release's "Position" and
 * waits for its flight time. Otherwise it hands the targets to the base, which calls Execute for
 * each one to spawn a damaging bullet.
 */
using ETModel;

namespace ETHotfix
{
    public class ShootImpact : AImpactEffect
    {
        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID,
            LongArray targets)
        {
            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            DData releaseData = battleField.SkillRelease.Get(releaseID);
            // "LockOnce" is set on the release data before either branch runs.
            releaseData.SetBoolean("LockOnce", true);

            SkillData skillData = releaseData.Query<SkillData>("SkillData");

            // Only a null array takes the positional path. An empty but non-null array goes to the
            // base.
            if (targets == null)
            {
                Fix3 endPos = releaseData.Query<Fix3>("Position");

                Fix3 startPos = skillData.Position + skillData.Unit.UnitData.ArrowOffset;

                Fix64 time =
                    SingleComponent<SkillHelper>.Instance.Shoot(releaseData, startPos, endPos,
                        0);

                await skillData.BattleField.FrameTimer.WaitAsync(time.MicroSec());
                return true;
            }

            return await base.ExecuteArray(battleField, releaseID, targets);
        }

        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>("SkillData");

            // The damage is the release's "SkillDamage" multiplied by GetExtDamage for this
            // target, for example 100 × 1.2 = 120.
            Fix64 damageres = releaseData.QueryFix64("SkillDamage");
            BulletFactory.SkillShoot(skillData.Unit, target, skillData,
                damageres * SingleComponent<SkillHelper>.Instance.GetExtDamage(skillData, target, releaseID), releaseID);
            await ETTask.CompletedTask;
            return true;
        }
    }
}
