/*
 * Kills each living unit in every unit site of the caster's real enemy camp. For each one it adds
 * a fixed buff with the caster as source, then force-kills it and credits the kill to the caster
 * and this release. AddCanSelect is called on the caster before the sweep.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 穿透射击
    /// </summary>
    public class C2100050Impact : AImpactEffect
    {
        protected async override ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (battleField.UnAvailableSkill(releaseID))//判断技能是否可用
                return false;
            DData data = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = data.Query<SkillData>("SkillData");
            skillData.Unit.AddCanSelect();
            int buffId = 338;

            //获取所有前线单位
            Dictionary<int, LongArray> unitDic = skillData.BattleField.BattleUnit.GetUnitsByCamp(skillData.RealEnemyCamp);
            for (int i = 0; i < BattleUnitComponent.UnitSites.Length; i++)
            {
                // Indexing the dictionary directly requires every site in UnitSites to have an
                // entry for this camp.
                LongArray units = unitDic[BattleUnitComponent.UnitSites[i]];
                for (int j = units.Length - 1; j >= 0; j--)//倒序遍历
                {
                    long targetId = units[j];
                    SubUnit unit = battleField.GetUnit(targetId);
                    //判断单位是否存在且未死亡
                    if (unit != null && !unit.IsDie)
                    {
                        // The buff is added before ForceDead, so it is already on the unit when
                        // the forced death runs.
                        SingleComponent<BuffHelper>.Instance.AddBuff(buffId, unit, skillData.Unit);//增加Buff
                        unit.ForceDead(skillData.UnitIID, releaseID);
                    }
                }
            }
            await ETTask.CompletedTask;
            return true;
        }
    }
}
