using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The buffs a skill releases (the row's Id): the unit buff (BuffId), its value, chance, area,
	/// damage percent, duration and stack count (each ...Attr names a skill attribute to read instead),
	/// other settings (BuffOther) and the next buff of the chain (SonBuff, 0 ends it).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class UnitSkillBuffConfigCategory : ACategory<UnitSkillBuffConfig>
	{
		public static UnitSkillBuffConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class UnitSkillBuffConfig : IConfig
	{
		protected int m_BuffId;
		protected int m_Value;
		protected int m_ValueAttr;
		protected int m_PropAttr;
		protected int m_AreaAttr;
		protected int m_DamagePercentAttr;
		protected int m_LastTimeAttr;
		protected int m_MaxCountAttr;
		protected DData m_BuffOther;
		protected int m_SonBuff;

		public int BuffId { get { Initialize(); return m_BuffId; } protected set { m_BuffId = value; } }
		// ValueAttr为0时的固定值
		public int Value { get { Initialize(); return m_Value; } protected set { m_Value = value; } }
		public int ValueAttr { get { Initialize(); return m_ValueAttr; } protected set { m_ValueAttr = value; } }
		public int PropAttr { get { Initialize(); return m_PropAttr; } protected set { m_PropAttr = value; } }
		public int AreaAttr { get { Initialize(); return m_AreaAttr; } protected set { m_AreaAttr = value; } }
		public int DamagePercentAttr { get { Initialize(); return m_DamagePercentAttr; } protected set { m_DamagePercentAttr = value; } }
		public int LastTimeAttr { get { Initialize(); return m_LastTimeAttr; } protected set { m_LastTimeAttr = value; } }
		public int MaxCountAttr { get { Initialize(); return m_MaxCountAttr; } protected set { m_MaxCountAttr = value; } }
		public DData BuffOther { get { Initialize(); return m_BuffOther; } protected set { m_BuffOther = value; } }
		public int SonBuff { get { Initialize(); return m_SonBuff; } protected set { m_SonBuff = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			BuffId = QueryInt("BuffId");
			Value = QueryInt("Value");
			ValueAttr = QueryInt("ValueAttr");
			PropAttr = QueryInt("PropAttr");
			AreaAttr = QueryInt("AreaAttr");
			DamagePercentAttr = QueryInt("DamagePercentAttr");
			LastTimeAttr = QueryInt("LastTimeAttr");
			MaxCountAttr = QueryInt("MaxCountAttr");
			BuffOther = QueryDataS("BuffOther");
			SonBuff = QueryInt("SonBuff");
			return base.Initialize();
		}
	}
}
