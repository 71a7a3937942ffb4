/*
 * Replaces a target with summoned units. It temporarily locks the target, runs the Summon impact
 * on the same release, then kills the target and, for enemies, announces the net change in hit
 * points.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class SplitImpact : AImpactEffect
    {
        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null) return true;
            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>("SkillData");

            // These calls are reversed by ReleaseCanSelect and RefreshCustomeAI(false) after the
            // summon finishes.
            target.AddCanSelect();
            target.RefreshCustomeAI(true);
            target.BarComponent?.ShowBar(false);

            // "UpdateHp" starts at minus the target's current HP. SummonImpact adds each summon's
            // MaxHp while the key exists. Example: a target with 500 HP split into two 300-HP
            // units leaves 100.
            long hp = 0;
            if (target.LifeComponent != null)
            {
                hp = -target.LifeComponent.CurHp;
            }

            releaseData.AddLong("UpdateHp", hp);

            AImpactEffect summonAction = SkillDeployerFactory.CreateImpact("Summon");

            // Runs the Summon impact on this release with no targets. It reads the release's
            // "Position" and other settings.
            await summonAction.DoArray(skillData.BattleField, releaseID, null);

            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            target.ReleaseCanSelect();
            target.RefreshCustomeAI(false);
            // The target is force-killed only after the summon has finished and the release is
            // still available.
            target.ForceDead(0, releaseID);

            hp = releaseData.QueryLong("UpdateHp");
            if (target.IsEnemy)
            {
                // The net HP is converted to int and sent with the target's id in an "AddNewEnemy"
                // message, only for enemy targets.
                battleField.MsgManager.Publish("AddNewEnemy", Convert.ToInt32(hp), target.Id);
            }

            await ETTask.CompletedTask;
            return true;
        }
    }
}
