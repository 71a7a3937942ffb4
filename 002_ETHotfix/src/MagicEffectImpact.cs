/*
 * Marks the release as WaitEffect and then runs the magic-circle wait from
 * MagicEffectTargetImpact, so the whole target array waits once for MagicTime whatever it
 * contains.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 魔法阵
    /// </summary>
    public class MagicEffectImpact : AImpactEffect
    {
        public override bool OnlyArray => true;
        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (battleField.UnAvailableSkill(releaseID)) { return false; }

            DData releaseData = battleField.SkillRelease.Get(releaseID);
            releaseData.SetBoolean("WaitEffect", true);
            MagicEffectTargetImpact impact = SkillDeployerFactory.CreateImpact("MagicEffectTarget") as MagicEffectTargetImpact;
            await impact.PlayEffect(releaseData);
            return true;
        }
    }
}
