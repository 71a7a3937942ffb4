/*
 * Targets only the skill's own unit, returned in a new one-element array.
 */
using ETModel;

namespace ETHotfix
{
    public class SelfSelector : ASelector
    {
        public override LongArray SelectTargets(SkillData data, long releaseID)
        {
            var array = LongArray.Create(1);
            array.Add(data.Unit.Id);
            return array;
        }
    }
}
