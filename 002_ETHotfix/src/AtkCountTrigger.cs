/*
 * After CommonTrigger's check, passes when TriggerValue is zero or a positive attack count is a
 * multiple of it. Example: value 3 fires at counts 3, 6 and 9. It also passes when a non-positive
 * count's negation equals the value.
 */
namespace ETHotfix
{
    /// <summary>
    /// 多普通攻击触发
    /// </summary>
    public class AtkCountTrigger : CommonTrigger
    {
        public override bool Trigger(SkillData data,bool isAuto)
        {
            if (!base.Trigger(data, isAuto))
            {
                return false;
            }

            if (data.Config.TriggerValue == Fix64.zero)
            {
                return true;
            }
            int atkNums = data.Unit.UnitData.BattleData.AtkNums;
            if (atkNums > 0)
            {
                return atkNums % data.Config.TriggerValue == Fix64.zero;
            }

            return -atkNums == data.Config.TriggerValue;
        }
    }
}
