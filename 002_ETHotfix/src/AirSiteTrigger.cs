/*
 * Adds one condition to CommonTrigger's check: the owner's UnitData.Site must equal 2.
 */
namespace ETHotfix
{
    /// <summary>
    /// 空中位置触发
    /// </summary>
    public class AirSiteTrigger : CommonTrigger
    {
        public override bool Trigger(SkillData data,bool isAuto)
        {
            if (!base.Trigger(data, isAuto))
            {
                return false;
            }

            return data.Unit.UnitData.Site==2;
        }
    }
}
