/*
 * Sets WaitEffect on the release and runs the magic-circle target impact once on the caster
 * through DoTarget, so the wait happens once per array. A false result from that call is passed
 * back.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 坦克自残用魔法阵
    /// </summary>
    public class MagicEffectSelfImpact : AImpactEffect
    {
        public override bool OnlyArray => true;

        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (battleField.UnAvailableSkill(releaseID)) { return false; }

            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>(nameof(SkillData));

            releaseData.SetBoolean("WaitEffect", true);
            AImpactEffect impact = SkillDeployerFactory.CreateImpact("MagicEffectTarget");
            bool ok = await impact.DoTarget(battleField, releaseID, skillData.Unit);
            if (!ok) { return false; }

            return true;
        }
    }
}
