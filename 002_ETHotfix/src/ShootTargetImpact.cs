/*
 * Shoots at a target or at a stored position and waits in stages for the impact. Along the way it
 * updates the release's position and move-down flag, may trigger a camera shake, and then holds
 * for the skill's MagicTime.
 */
using ETModel;

namespace ETHotfix
{
    public class ShootTargetImpact : AImpactEffect
    {
        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID,
            LongArray targets)
        {
            // With no targets it runs DoTarget once with a null target, so Execute still fires
            // toward the stored position.
            if (targets == null || targets.Length == 0)
            {
                if (battleField.UnAvailableSkill(releaseID))
                {
                    return false;
                }

                return await DoTarget(battleField, releaseID, null);
            }

            return await base.ExecuteArray(battleField, releaseID, targets);
        }

        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>("SkillData");

            Fix64 time;
            Fix3 endPos;
            // The ShootTarget_Pos subtype fires from GetShootStart to the release "Position".
            // Other subtypes aim at the target, and Shoot reports the landing point in endPos.
            if (skillData.Config.SkillSubType == SkillSubType.ShootTarget_Pos)
            {
                Fix3 startPos = SingleComponent<SkillHelper>.Instance.GetShootStart(releaseData);
                endPos = releaseData.Query<Fix3>("Position");
                time = SingleComponent<SkillHelper>.Instance.Shoot(releaseData, startPos, endPos, 0);
            }
            else
            {
                time = SingleComponent<SkillHelper>.Instance.Shoot(releaseData, target, out endPos, 0);
            }

            // The wait is split around the last 0.2 seconds. Example: a flight of 1.0 waits 0.8,
            // then stores the landing point and "MoveDown", then waits the remaining 0.2.
            Fix64 pretime = 0.2f;
            await skillData.BattleField.FrameTimer.WaitAsync((time - pretime).MicroSec());

            // The release can end during any wait, so availability is checked again after each
            // one.
            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            releaseData.Set("Position", endPos);
            releaseData.SetBoolean("MoveDown", true);
            await skillData.BattleField.FrameTimer.WaitAsync(pretime.MicroSec());

            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            // The camera shake happens only if the skill's Other data has "ShakeCamera" set. It is
            // created through the factory and run with no targets.
            if (skillData.Other.QueryBoolean("ShakeCamera", false))
            {
                AImpactEffect shakeAction = SkillDeployerFactory.CreateImpact("ShakeCamera");
                await shakeAction.DoArray(skillData.BattleField, releaseID, null);
            }

            // A positive MagicTime adds a final hold before success is returned.
            Fix64 stopTime = skillData.Config.MagicTime;
            if (stopTime > Fix64.zero)
            {
                await skillData.BattleField.FrameTimer.WaitAsync(stopTime.MicroSec());
            }

            return true;
        }
    }
}
