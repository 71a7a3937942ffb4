using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// One effect of a skill on its targets. DoTarget runs Execute on one target, DoArray runs
    /// ExecuteArray on the whole list (by default Execute on each, stopping at the first that
    /// fails; a missing list passes). An effect answers false to stop the effects after it.
    /// OnlyArray effects run once on the list instead of per target; ResetTargets ones make the
    /// deployer pick its targets again afterwards. One instance serves every skill
    /// (SkillDeployerFactory), so an effect keeps no state of its own.
    /// </summary>
    public abstract class AImpactEffect
    {
        public virtual bool OnlyArray => false;

        public virtual bool ResetTargets => false;

        public ETTask<bool> DoTarget(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            return Execute(battleField, releaseID, target);
        }

        public ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            return ExecuteArray(battleField, releaseID, targets);
        }

        protected virtual async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            await ETTask.CompletedTask;
            return true;
        }

        protected virtual async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (targets == null)
            {
                return true;
            }
            for (int i = 0; i < targets.Length; i++)
            {
                if (!await Execute(battleField, releaseID, battleField.GetUnit(targets[i])))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// As ExecuteArray, but a target that is part of a castle (IsCastleTarget) is taken as its
        /// castle, and each unit is done once.
        /// </summary>
        protected async ETTask<bool> ExecuteArrayWithCastle(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (targets == null)
            {
                return true;
            }
            HashSet<long> done = new HashSet<long>();
            for (int i = 0; i < targets.Length; i++)
            {
                SubUnit target = battleField.GetUnit(targets[i]);
                if (target != null && target.IsCastleTarget && target.Castle != null)
                {
                    target = target.Castle;
                }
                if (target != null && !done.Add(target.Id))
                {
                    continue;
                }
                if (!await Execute(battleField, releaseID, target))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
