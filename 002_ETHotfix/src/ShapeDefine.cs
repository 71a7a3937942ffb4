/*
 * Enumerations for awaken effect types, exalter intake conditions and ransom requirement sources.
 * AwakenType starts at 1, so BassUp is 2; the other two start at 0.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 觉醒作用类型
	/// </summary>
	public enum AwakenType
	{
		SkillCd = 1,
		BassUp,
		ChildSkill,
		JobUp,
		MainSkill,
		SpecialBuff,
	}

	/// <summary>
	/// 奇物摄取需求类型
	/// </summary>
	public enum ExalterCondition
	{
		Jewelry,
		Equip,
		Part,
		Talent,
	}

    /// <summary>
    /// 赎买所需类型
    /// </summary>
    public enum RansomNeedType
    {
        Shape_Used,
        Shape_Bag,
        Bag_Main,
        Shape_Part_All,
        Shape_Part_Used,
        Shape_Part_Remain,
    }

}
