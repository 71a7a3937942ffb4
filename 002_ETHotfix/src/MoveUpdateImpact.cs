/*
 * Moves a damage area across the field while the SkillHelper move task runs. A battle update
 * action calls MoveUpdateAction with a pooled per-unit dictionary. LastMovePos and MovePos are
 * seeded at the start point, DoMoveTask drives the movement, and when the task ends the action is
 * removed and the dictionary released.
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    public class MoveUpdateImpact : AImpactEffect
    {
        public override bool OnlyArray => true;
        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (battleField.UnAvailableSkill(releaseID)) { return false; }

            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>(nameof(SkillData));
            Fix3 position = releaseData.Query<Fix3>("Position");
            Fix64 skillDamage = releaseData.QueryFix64("SkillDamage");
            Fix64 releaseDamage = releaseData.QueryFix64("ReleaseDamage");

            // The area starts half its width behind the caster's facing, then is shifted by
            // MagicPos. For example, x 10, Area 4 and Forward 1 give x 8 before MagicPos is added.
            position.x -= skillData.Config.Area / 2 * skillData.Forward;
            position += skillData.MagicPos;
            Fix3 lastPos = position;
            Dictionary<long, Fix64> updateDict = Pools.GetDict<long, Fix64>();
            Fix64 damagePercent;
            // A positive CheckDamagePercent replaces ReleaseDamage as the percent applied to
            // SkillDamage.
            if (skillData.CheckDamagePercent > 0) { damagePercent = skillData.CheckDamagePercent * skillDamage; }
            else { damagePercent = releaseDamage * skillDamage; }
            releaseData.SetFix64("MoveDamage", damagePercent / 100);
            Action<SubUnit> moveAction = (target) => { SingleComponent<SkillHelper>.Instance.MoveUpdateAction(battleField, releaseID, target, updateDict, Fix64.zero); };
            long actionId = battleField.IDGenerater.Get();
            battleField.MsgManager.Publish("AddBattleUpdateAction", actionId, moveAction);
            releaseData.Set("LastMovePos", lastPos);
            releaseData.Set("MovePos", lastPos);
            await SingleComponent<SkillHelper>.Instance.DoMoveTask(battleField, releaseID, () => {
                // This callback clears the per-unit dictionary and, when BackDamage is positive,
                // switches MoveDamage to BackDamage percent of SkillDamage.
                updateDict.Clear(); //清空
                if (skillData.Config.BackDamage > 0)
                {
                    releaseData.SetFix64("MoveDamage", skillData.Config.BackDamage * skillDamage / 100);
                }
            });
            battleField.MsgManager.Publish("RemoveBattleUpdateAction", actionId);
            Pools.Release<long, Fix64>(updateDict);
            await ETTask.CompletedTask;
            return true;
        }
    }
}
