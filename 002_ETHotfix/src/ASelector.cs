/*
 * Base for skill target selectors. Each subclass builds a list of candidate unit ids in
 * SelectTargets. DealTargets then filters that list into a new LongArray, using the position
 * stored on the release, the skill's scope and count limit, and SkillHelper checks. It applies
 * hit-back to each accepted target when the release is not the skill's own ReleaseID. DealTargets
 * disposes the input array, so callers own only the returned one.
 */
using ETModel;

namespace ETHotfix
{
    public abstract class ASelector
    {
        public abstract LongArray SelectTargets(SkillData data, long releaseID);

        /// <summary>
        /// Returns null for null input. In single scope it keeps at most one id: the first
        /// candidate that passes CheckUnitDisable. In wider scopes it keeps every in-area unit that
        /// is alive, or also dead when SelectDieTarget is set, and stops after SkillCount of them.
        /// Example: SkillCount 2 with four in-area units keeps the first two.
        /// </summary>
        protected virtual LongArray DealTargets(LongArray array, SkillData data, long releaseID)
        {
            if (array == null)
            {
                return null;
            }

            LongArray targets = LongArray.Create(array.Length);

            DData releaseData = data.BattleField.SkillRelease.Get(releaseID);

            int count = 0;
            SkillData skillData = data;
            Fix3 releasePos = releaseData.Query<Fix3>("Position");
            bool isSelf = releaseID == skillData.ReleaseID;
            // A SkillCount of zero or less means no cap, because the limit becomes the candidate
            // count.
            int maxCount = skillData.SkillCount > 0 ? skillData.SkillCount : array.Length;
            SkillScope skillScope = skillData.Config.SkillScope;
            // A single-target skill whose configured scope is below AimMore is narrowed to Single,
            // so it takes the one-target branch below.
            if (skillData.IsSingleSkill && skillScope < SkillScope.AimMore)
            {
                skillScope = SkillScope.Single;
            }

            //战士前排击退
            Fix64 hitBackValue = skillData.Config.SkillType != SkillType.Shoot ? skillData.Config.RangeHitBack : Fix64.zero;
            bool selectDieTarget = skillData.Other.QueryBoolean("SelectDieTarget");

            if (skillScope <= SkillScope.Single)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    SubUnit unit = skillData.BattleField.GetUnit(array[i]);
                    if (!SingleComponent<SkillHelper>.Instance.CheckUnitDisable(skillData, unit))
                    {
                        if (!isSelf)
                        {
                            SingleComponent<SkillHelper>.Instance.DoHitBack(hitBackValue, releasePos, unit, data.UnitIID);
                        }

                        targets.Add(array[i]);
                        count++;
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < array.Length; i++)
                {
                    SubUnit unit = skillData.BattleField.GetUnit(array[i]);
                    if (unit != null)
                    {
                        if (!unit.IsDie || selectDieTarget)
                        {
                            // The area test uses the configured scope, not the possibly narrowed
                            // one, together with the release position and the skill's facing. Its
                            // result is also passed into CheckUnitDisable.
                            var checkArea = SingleComponent<SkillHelper>.Instance.CheckInUnitArea(skillData.Config.SkillScope,
                                skillData.Area, releasePos, unit, skillData.Forward);
                            if (!SingleComponent<SkillHelper>.Instance.CheckUnitDisable(skillData, unit, checkArea))
                            {
                                if (checkArea)
                                {
                                    targets.Add(array[i]);
                                    if (!isSelf & checkArea)
                                    {
                                        SingleComponent<SkillHelper>.Instance.DoHitBack(hitBackValue, releasePos, unit, data.UnitIID);
                                    }
                                }
                                if (checkArea)
                                {
                                    // Only in-area units use up the count, so candidates outside
                                    // the area never end the loop early.
                                    maxCount--;
                                    count++;
                                    if (maxCount <= 0)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }

                }
            }

            // The candidate array is disposed here, whether or not any target survived.
            array.Dispose();
            
            return targets;
        }
    }
}
