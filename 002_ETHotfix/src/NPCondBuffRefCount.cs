/*
 * Condition on the number of stacks of one buff, found by BuffID, on the target. A null target or
 * a missing buff component fails.
 */
using NPBehave;
using ETModel;

namespace ETHotfix
{
    [NodeMenuLabel("Buff层数")]
    [System.Serializable]
    public class NPCondBuffRefCount : NPBaseCondition
    {
        [CustomLabel("Buff唯一ID")]
        public long BuffID;

        [CustomLabel("层数")]
        public int Value;


        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null || target.BuffComponent == null) return false;

            var buff = target.BuffComponent.GetBuff(BuffID);
            // A missing buff or missing counter counts as 0 stacks, so with "Equal" and Value 0
            // the condition passes when the buff is absent.
            return CheckIntValue(buff?.RefCounter?.RefCount ?? 0, Value);
        }
    }
}
