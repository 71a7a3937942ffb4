/*
 * Sets the release's ShootStartOffset from an Offset array in the skill's Other data, reading one
 * triple of values chosen by the attack index.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 黑龙-攻击开始偏移
    /// </summary>
    public class C3103411Impact: AImpactEffect
    {
        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID,  SubUnit target)
        {
            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            if (target == null || target.IsDie)
            {
                return true;
            }

            var release = battleField.SkillRelease.Get(releaseID);
            var skillData = release.Query<SkillData>(DDataKeys.SkillData);

            var offsets =  skillData.Other.QueryFix64Array("Offset");
            if (offsets != null)
            {
                var atkIndex = release.QueryInt(DDataKeys.AtkIndex);
                if (atkIndex > 0)
                {
                    // Site 1 moves the index on by two triples. For example, AtkIndex 1 at site 1
                    // becomes 3, needs at least 9 values and reads elements 6, 7 and 8. The first
                    // value is scaled by Forward. If the array is too short, or AtkIndex is 0 or
                    // less, no offset is set.
                    if (skillData.Unit.UnitData.Site == 1)
                    {
                        atkIndex += 2;
                    }
                    if (offsets.Length >= (atkIndex * 3))
                    {
                        atkIndex = (atkIndex - 1) * 3;
                        release.Set(DDataKeys.ShootStartOffset, Fix3.New(offsets[atkIndex] * skillData.Forward, offsets[atkIndex + 1] , offsets[atkIndex + 2] ));
                    }
                }
            }       

            await ETTask.CompletedTask;

            return true;
        }
    }
}
