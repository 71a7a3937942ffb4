/*
 * Selects no targets: it always returns null.
 */
using ETModel;

namespace ETHotfix
{
    public class NoneSelector : ASelector
    {
        public override LongArray SelectTargets(SkillData data, long releaseID)
        {
            return null;
        }
    }
}
