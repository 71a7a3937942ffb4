/*
 * Fires the skill on summoned units. Init subscribes to AfterSummon. For a summoned unit in the
 * skill's camp that passes the shared BaseTrigger checks, it locks that unit as target and
 * releases at its position. Trigger always returns false, so the skill fires only from that event.
 */
namespace ETHotfix
{
    /// <summary>
    /// 召唤出来
    /// </summary>
    public class AfterSummonTrigger : ATrigger
    {
        public override void Init(SkillData data)
        {
            data.Subscribe<long, SubUnit>("AfterSummon", (releaseID, unit) =>
                {
                    if (!unit.IsSummon)
                    {
                        return;
                    }

                    if (!data.CheckCamp(unit.TeamData))
                    {
                        return;
                    }

                    if (!BaseTrigger(data))
                    {
                        //不满足触发条件
                        return;
                    }

                    data.Deployer.LockTarget(unit);
                    data.ReleaseSkill(unit.Position);
                }
            );
        }

        public override bool Trigger(SkillData data,bool isAuto)
        {
            return false;
        }

    }
}
