/*
 * Holds the race draw odds table as a config category whose rows read their columns lazily. The
 * category publishes itself as Instance once loading ends, and each row fills all thirteen of its
 * fields the first time any of its properties is read. GetTotalProp adds the eight Prop bands into
 * the range that a draw's roll is laid against. The guard, dynamic and chip count columns stay
 * outside that sum.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The race draw odds: row 1 for the common races, row 2 for Demigod and Darkin. Each draw's roll
	/// falls in one of the bands (the ...Prop columns, in the order GetTotalProp sums them).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class DrawRacePropConfigCategory : ACategory<DrawRacePropConfig>
	{
		public static DrawRacePropConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			// Set after base.EndInit, so Instance only becomes visible once the base loading step
			// has returned. It stays null until then and points at the last category that reached
			// this line.
			Instance = this;
		}
	}

	public class DrawRacePropConfig : IConfig
	{
		protected int m_GuardTimes;
		protected int m_DynamicTimes;
		protected int[] m_GuardProp;
		protected int m_DimmingProp;
		protected int m_SSSOrangeHeroProp;
		protected int m_SSOrangeHeroProp;
		protected int m_OrangeHeroProp;
		protected int m_QualityItemProp;
		protected int m_OrangeChipProp;
		protected int m_OrangeChipCount;
		protected int m_PurpleHeroProp;
		protected int m_PurpleChipProp;
		protected int m_PurpleChipCount;

		// 保底次数
		public int GuardTimes { get { Initialize(); return m_GuardTimes; } protected set { m_GuardTimes = value; } }
		// SSS概率在此次数前线性爬升
		public int DynamicTimes { get { Initialize(); return m_DynamicTimes; } protected set { m_DynamicTimes = value; } }
		// 保底权重
		public int[] GuardProp { get { Initialize(); return m_GuardProp; } protected set { m_GuardProp = value; } }
		public int DimmingProp { get { Initialize(); return m_DimmingProp; } protected set { m_DimmingProp = value; } }
		public int SSSOrangeHeroProp { get { Initialize(); return m_SSSOrangeHeroProp; } protected set { m_SSSOrangeHeroProp = value; } }
		public int SSOrangeHeroProp { get { Initialize(); return m_SSOrangeHeroProp; } protected set { m_SSOrangeHeroProp = value; } }
		public int OrangeHeroProp { get { Initialize(); return m_OrangeHeroProp; } protected set { m_OrangeHeroProp = value; } }
		public int QualityItemProp { get { Initialize(); return m_QualityItemProp; } protected set { m_QualityItemProp = value; } }
		public int OrangeChipProp { get { Initialize(); return m_OrangeChipProp; } protected set { m_OrangeChipProp = value; } }
		public int OrangeChipCount { get { Initialize(); return m_OrangeChipCount; } protected set { m_OrangeChipCount = value; } }
		public int PurpleHeroProp { get { Initialize(); return m_PurpleHeroProp; } protected set { m_PurpleHeroProp = value; } }
		public int PurpleChipProp { get { Initialize(); return m_PurpleChipProp; } protected set { m_PurpleChipProp = value; } }
		public int PurpleChipCount { get { Initialize(); return m_PurpleChipCount; } protected set { m_PurpleChipCount = value; } }

		/// <summary>
		/// The sum of the eight bands a draw's roll is laid against (Dimming, SSS, SS, orange hero,
		/// quality item, orange chip, purple hero, purple chip).
		/// </summary>
		public int GetTotalProp()
		{
			// Each getter calls Initialize, so the first read here loads the whole row. Example:
			// bands 10, 5, 10, 20, 15, 20, 10 and 10 give 100. OrangeChipCount, PurpleChipCount,
			// GuardTimes, DynamicTimes and GuardProp add nothing to the total.
			return DimmingProp + SSSOrangeHeroProp + SSOrangeHeroProp + OrangeHeroProp + QualityItemProp + OrangeChipProp + PurpleHeroProp + PurpleChipProp;
		}

		public override bool Initialize()
		{
			// Once m_Initialized is set, the row returns false and keeps the values it has already
			// read. The setters write the fields directly, so the assignments below do not call
			// back into Initialize.
			if (m_Initialized)
				return false;
			GuardTimes = QueryInt("GuardTimes");
			DynamicTimes = QueryInt("DynamicTimes");
			// GuardProp is the only array column and is read with QueryIntArrayS; every other
			// column is a single int.
			GuardProp = QueryIntArrayS("GuardProp");
			DimmingProp = QueryInt("DimmingProp");
			SSSOrangeHeroProp = QueryInt("SSSOrangeHeroProp");
			SSOrangeHeroProp = QueryInt("SSOrangeHeroProp");
			OrangeHeroProp = QueryInt("OrangeHeroProp");
			QualityItemProp = QueryInt("QualityItemProp");
			OrangeChipProp = QueryInt("OrangeChipProp");
			OrangeChipCount = QueryInt("OrangeChipCount");
			PurpleHeroProp = QueryInt("PurpleHeroProp");
			PurpleChipProp = QueryInt("PurpleChipProp");
			PurpleChipCount = QueryInt("PurpleChipCount");
			return base.Initialize();
		}
	}
}
