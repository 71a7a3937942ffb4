/*
 * Fires the skill when an AfterUnitInit event arrives. The shared checks run first. The handler
 * then resolves the id, ignores missing units or units of the wrong camp, locks the unit and
 * releases at its position. Trigger always returns false.
 */
namespace ETHotfix
{
    /// <summary>
    /// 单位初始化后
    /// </summary>
    public class AfterUnitInitTrigger : ATrigger
    {
        public override void Init(SkillData data)
        {
            data.Subscribe<long>("AfterUnitInit", id =>
                {
                    if (!BaseTrigger(data))
                    {
                        //不满足触发条件
                        return;
                    }

                    SubUnit unit = data.BattleField.GetUnit(id);
                    if (unit != null)
                    {
                        if (!data.CheckCamp(unit.TeamData))
                        {
                            return;
                        }

                        data.Deployer.LockTarget(unit);
                        data.ReleaseSkill(unit.Position);
                    }
                }
            );
        }

        public override bool Trigger(SkillData data,bool isAuto)
        {
            return false;
        }
    }
}
