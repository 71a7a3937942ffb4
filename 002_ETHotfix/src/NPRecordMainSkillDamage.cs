/*
 * Stores, for a main skill's release, the current effect value and a damage snapshot in the
 * release data. The snapshot is the release's "SkillDamage" times the effect value from
 * SkillHelper, so 200 damage with an effect value of 1.5 records 300 under
 * "MainSkillDamageSnapshot".
 */
using ETModel;
using NPBehave;
using System;

namespace ETHotfix
{
    /// <summary>
    /// 记录
    /// </summary>
    [Serializable]
    [NodeMenuLabel("6_数据/记录主技能伤害倍率")]
    public class NPRecordMainSkillDamage : NPImpactData
    {
        public override bool IsArray => true;

        public static Fix64 CalculateSnapshot(Fix64 skillDamage, Fix64 effectValue)
        {
            return skillDamage * effectValue;
        }

        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            await ETTask.CompletedTask;

            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData?.Query<SkillData>("SkillData");
            // Unlike the other checks in these nodes, a missing or non-main skill returns false,
            // the same as an unavailable release.
            if (skillData == null || !skillData.IsMainSkill)
            {
                return false;
            }

            Fix64 skillDamage = releaseData.QueryFix64("SkillDamage");
            Fix64 effectValue = SingleComponent<SkillHelper>.Instance.GetEffectValue(battleField, releaseID);
            releaseData.SetFix64("MainSkillEffectValue", effectValue);
            releaseData.SetFix64(
                "MainSkillDamageSnapshot",
                CalculateSnapshot(skillDamage, effectValue)
            );

            return true;
        }
    }
}
