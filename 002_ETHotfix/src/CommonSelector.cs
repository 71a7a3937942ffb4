/*
 * Holds two selectors. CommonSelector passes SkillHelper's units for the release straight to
 * DealTargets. DieUnitSelector collects dead, non-summoned units from the battlefield's death list
 * that IsEnemyDisable does not exclude. It then refreshes that list, runs CheckTargets and filters
 * through DealTargets. With no match it returns null.
 */
using ETModel;

namespace ETHotfix
{
    public class CommonSelector : ASelector
    {
        public override LongArray SelectTargets(SkillData data, long releaseID)
        {
            LongArray array = SingleComponent<SkillHelper>.Instance.GetSkillUnits(data.BattleField, releaseID);
            return DealTargets(array, data, releaseID);
        }
    }

    /// <summary>
    /// 死者选择
    /// </summary>
    public class DieUnitSelector : ASelector
    {
        public override LongArray SelectTargets(SkillData data, long releaseID)
        {
            LongArray array = null;

            var battleUnitComponent = data.BattleField.BattleUnit;

            var dieCount = battleUnitComponent.DieUnitArray?.Length ?? 0;
            if (dieCount > 0)
            {
                for (int i = 0; i < dieCount; i++)
                {
                    SubUnit unit = data.BattleField.GetUnit(battleUnitComponent.DieUnitArray[i]);
                    if (unit != null && unit.IsDie && !unit.IsSummon && !SingleComponent<SkillHelper>.Instance.IsEnemyDisable(data, unit, data.ReleaseID))
                    {
                        if (array == null)
                        {
                            // The array is created only at the first match, sized to the death
                            // list so every match fits.
                            array = LongArray.Create(dieCount);
                        }

                        array.Add(unit.Id);
                    }
                }
            }
            
            //刷新复活队列
            battleUnitComponent.RefreshDieUnits();

            if (array != null)
            {
                SingleComponent<SkillHelper>.Instance.CheckTargets(array, data);
                return DealTargets(array, data, releaseID);
            }

            return null;
        }
    }
}
