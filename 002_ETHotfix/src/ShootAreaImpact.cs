/*
 * Fires a projectile from the caster, offset by its arrow position, to the release's stored
 * "Position". It then waits roughly as long as the flight takes.
 */
using ETModel;

namespace ETHotfix
{
    public class ShootAreaImpact : AImpactEffect
    {
        public override bool OnlyArray => true;

        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID,
            LongArray targets)
        {
            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            DData releaseData = battleField.SkillRelease.Get(releaseID);

            SkillData skillData = releaseData.Query<SkillData>("SkillData");

            Fix3 endPos = releaseData.Query<Fix3>("Position");

            Fix3 startPos = skillData.Position + skillData.Unit.UnitData.ArrowOffset;

            // The last argument is 10 plus a display-random offset. Next(-2, 3) returns -2 to 2,
            // so the value falls between 8 and 12.
            Fix64 time = SingleComponent<SkillHelper>.Instance.Shoot(releaseData, startPos, endPos,
                10 + skillData.BattleField.BattleInfo.DisplayRandom.Next(-2, 3));

            // Flights longer than 0.15 wait 0.1 less, so that the wait ends before the projectile
            // lands. Example: a flight of 0.5 gives a wait of 0.4.
            if (time > 0.15f)
            {
                time -= 0.1f;
            }

            await skillData.BattleField.FrameTimer.WaitAsync(time.MicroSec());
            return true;
        }
    }
}
