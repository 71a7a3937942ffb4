/*
 * Heals the caster over LastTime, once every CheckTime, by an amount that grows with the number of
 * targets hit. The heal per tick is fixed before the loop and applied only while the caster is
 * below full HP. The method returns false if the release becomes unavailable or the caster dies or
 * loses its LifeComponent.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// E.L.U.I‧神经触发
    /// </summary>
    public class C3102101Impact : AImpactEffect
    {
        protected async override ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (targets == null)
                return true;
            if (battleField.UnAvailableSkill(releaseID))//判断技能是否可用
                return false;
            DData data = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = data.Query<SkillData>("SkillData");
            Fix64 skillDamage = data.QueryFix64("SkillDamage");
            Fix64 releaseDamage = data.QueryFix64("ReleaseDamage");

            Fix64 check = skillData.Config.CheckTime;
            // The tick count is LastTime over CheckTime, truncated. For example, 5 over 1.5 gives
            // 3. The do-while still runs one tick when the count is 0.
            int count = (skillData.LastTime / check).int_value;
            Fix64 exAttackBuer = releaseDamage * skillDamage;
            //治疗量：超出的最大生命百分比数值治疗玩家阵容中最后的单位，治疗量=技能攻击力*被攻击的目标数量。
            int cureHp = (skillData.Unit.MaxHp * (exAttackBuer / Fix64.hundred)).int_value * targets.Length;
            do
            {
                await skillData.BattleField.FrameTimer.WaitAsync(FixHelper.MicroSec(check));
                if (battleField.UnAvailableSkill(releaseID))//判断技能是否可用
                    return false;
                if (skillData.Unit.IsDie || skillData.Unit.LifeComponent == null)//判断目标是否存在
                    return false;
                if (skillData.Unit.HpPercent < 1)
                {
                    //治疗
                    skillData.Unit.LifeComponent.DoCure(cureHp, skillData.Unit, "None", false, skillData.GetSkillKind(), releaseID);
                }
                count--;
            }
            while (count > 0);

            return true;
        }
    }
}
