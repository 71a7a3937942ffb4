/*
 * When a summoned caster is the only live summon from its master's skill, it applies the skill's
 * buff to the target. It also registers a death hook that applies the buff again once no summons
 * from that skill remain.
 */
using ETModel;

namespace ETHotfix
{
    public class SummonLiveBuffImpact : AImpactEffect
    {
        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            // A null target is skipped but still counts as success.
            if (target == null)
            {
                return true;
            }

            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>("SkillData");

            // The master id and skill id are copied into locals so the death hook can recount
            // later.
            long masterID = skillData.Unit.MasterID;
            int masterSkill = skillData.Unit.UnitData.MasterSkill;
            if (skillData.Unit.IsSummon)
            {
                int liveCount = CheckLive(battleField, masterID, masterSkill);
                // A count of exactly 1 means this caster is the only live summon, so the first
                // AddBuff call runs only then.
                if (liveCount == 1)
                {
                    SingleComponent<SkillHelper>.Instance.AddBuff(skillData, target, true, releaseID, false, true);
                }

                // Only the target's id is captured. The death hook looks the unit up again and
                // skips it if it is gone.
                long tid = target.Id;

                // A handler is added each time this runs for a summoned caster, so repeated
                // executions register several handlers.
                skillData.Unit.OnDead += () =>
                {
                    int curCount = CheckLive(battleField, masterID, masterSkill);
                    if (curCount == 0)
                    {
                        SubUnit sub = battleField.GetUnit(tid);
                        if (sub != null)
                        {
                            SingleComponent<SkillHelper>.Instance.AddBuff(skillData, sub, false);
                        }
                    }
                };
            }


            await ETTask.CompletedTask;
            return true;
        }

        /// <summary>
        /// Counts the summons still present from the master's skill. A missing master gives 0. A
        /// dead master falls back to scanning its live summon ids. A living master returns the
        /// length of that skill's SummonUnit array.
        /// </summary>
        private int CheckLive(BaseBattleField battleField, long masterID, int masterSkill)
        {
            SubUnit master = battleField.GetUnit(masterID);
            if (master == null) return 0;

            if (master.IsDie)
            {
                return CountLiveSummons(battleField, master, masterSkill);
            }

            SkillData skillData = master.SkillComponent?.GetSkillData(masterSkill);
            if (skillData?.SummonUnit != null)
            {
                return skillData.SummonUnit.Length;
            }

            return 0;
        }

        /// <summary>
        /// Counts the live summon ids whose unit is found and whose MasterSkill matches. Ids that
        /// do not resolve are ignored.
        /// </summary>
        private int CountLiveSummons(BaseBattleField battleField, SubUnit master, int masterSkill)
        {
            LongArray liveIds = master.GetLiveSummonIds();
            if (liveIds == null)
            {
                return 0;
            }

            int count = 0;
            for (int i = 0; i < liveIds.Length; i++)
            {
                var sub = battleField.GetUnit(liveIds[i], false);
                if (sub?.UnitData != null && sub.UnitData.MasterSkill == masterSkill)
                {
                    count++;
                }
            }

            return count;
        }
    }
}
