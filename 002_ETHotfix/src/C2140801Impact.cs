/*
 * Registers an action, published as AddBattleUpdateAction, that draws units inside the skill area
 * onto the given target until the caster dies. Each unit passed to the action is checked in turn.
 * Castle units and units that IsEnemyDisable excludes are skipped. Units in the area get
 * BeforeUnitAttacked, and a selectable one is forced onto the target only if it has no forced
 * target yet. The release stays retained while the action is registered. The caster's OnDead
 * handler removes the action and releases the release.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 甲虫陷阱
    /// </summary>
    public class C2140801Impact : AImpactEffect
    {
        protected async override ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null)//判断目标是否存在
                return true;
            if (battleField.UnAvailableSkill(releaseID))//判断技能是否可用
                return false;
            DData data = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = data.Query<SkillData>("SkillData");
            long unitId = target.Id;

            System.Action<SubUnit> action = (unit) =>
            {
                if (unit.UnitData.IsCastleUnit ||
                SingleComponent<SkillHelper>.Instance.IsEnemyDisable(skillData, unit, releaseID))
                {
                    return;
                }
                //攻击范围
                if (SingleComponent<SkillHelper>.Instance.CheckInUnitArea(SkillScope.Area, skillData.Area, skillData.Position, unit, skillData.Forward))
                {
                    SingleComponent<SkillHelper>.Instance.BeforeUnitAttacked(skillData, unit);
                    if (unit.CantSelected)//不可选中的单位不强制索敌
                        return;
                    FightDistance distance = battleField.FightComponent.GetFightDistance(unit.Id);
                    // A unit whose ForceTargetId is already nonzero keeps that target, so this
                    // never overrides an existing forced target.
                    if (distance != null && distance.ForceTargetId == 0)
                    {
                        battleField.FightComponent.ForceUpdateUnitEnemy(unit, unitId);
                    }
                }
            };
            // The generated id pairs the add message with the remove message sent on the caster's
            // death.
            long actionId = battleField.IDGenerater.Get();
            battleField.MsgManager.Publish("AddBattleUpdateAction", actionId, action);
            battleField.SkillRelease.RefRetain(releaseID);
            skillData.Unit.OnDead += () =>
            {
                battleField.MsgManager.Publish("RemoveBattleUpdateAction", actionId);
                battleField.SkillRelease.RefRelease(releaseID);
            };
            await ETTask.CompletedTask;
            return true;
        }
    }
}
