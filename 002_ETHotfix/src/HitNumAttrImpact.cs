/*
 * Grants the caster a feature attribute scaled by how many targets this hit reached, capped across
 * the whole skill release by MaxCountAttr.
 */
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    public class HitNumAttrImpact : AImpactEffect
    {
        public override bool OnlyArray => true;
        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (targets == null || targets.Length == 0) { return true; }
            if (battleField.UnAvailableSkill(releaseID)) { return false; }
            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>(nameof(SkillData));
            int hitCount = targets.Length;
            DData skillReleaseData = skillData.GetReleaseData();
            // The running count lives in the skill's release data, so repeated hits share one
            // budget. With MaxCountAttr 5, 3 already counted and 4 targets now, hitCount becomes
            // min(2, 4) = 2.
            int alreadyHitCount = skillReleaseData.QueryInt("HitNumAttrCount");
            hitCount = Mathf.Min(skillData.Config.MaxCountAttr - alreadyHitCount, hitCount);
            // Once the budget is spent, hitCount is zero or below, so nothing is granted and the
            // stored count is left unchanged.
            if (hitCount <= 0) { return true; }
            skillReleaseData.AddInt("HitNumAttrCount", hitCount);

            EffectType effect = (EffectType)skillData.Other.QueryInt("EffectType");
            FeatureTarget featureTarget = (FeatureTarget)skillData.Other.QueryInt("FeatureTarget");
            DData featureData = skillData.Other.QueryData("FeatureData");
            FeatureImpact featureImpact = SkillDeployerFactory.CreateImpact("Feature") as FeatureImpact;
            featureImpact.AddAttr(effect, featureTarget, featureData, skillData, skillData.Unit, hitCount);
            await ETTask.CompletedTask;
            return true;
        }
    }
}
