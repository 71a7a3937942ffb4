/*
 * Picks one protected unit. It reuses the id stored in the owner's ProtectUnit ability. When that
 * value is zero or less, it scans the team's battle guards for the highest Attack and stores the
 * winner back into the ability so later calls skip the scan. It returns a one-element array, or an
 * empty array when no guard qualified.
 */
using ETModel;

namespace ETHotfix
{
    public class ProtectSelector : ASelector
    {
        public override LongArray SelectTargets(SkillData data, long releaseID)
        {
            var array = LongArray.Create(1);
            var ability = data.Unit.UnitData.Ability.GetAbility(AbilityTag.ProtectUnit) as ValueAbility;
            var target = ability.Value.internal_value;
            if (target <= 0)
            {
                var guards = data.Unit.TeamData.GetBattleGuards();
                if (guards != null)
                {
                    int maxAtk = 0;
                    for (var i = 0; i < guards.Length; i++)
                    {
                        var unit = data.BattleField.GetUnit(guards[i]);
                        if (unit != null)
                        {
                            var atk = unit.UnitData.Attack;
                            // The strict comparison keeps the first guard on a tie. Guards with
                            // Attack of zero or less are never chosen, because maxAtk starts at 0.
                            if (maxAtk < atk)
                            {
                                target = guards[i];
                                maxAtk = atk;
                            }
                        }
                    }

                    // The guard list is disposed here once the scan is done.
                    guards.Dispose();
                    guards = null;
                }

                if (target > 0)
                {
                    ability.SetValue(Fix64.New(target));
                }
            }

            if (target > 0)
            {
                array.Add(target);
            }

            return array;
        }
    }
}
