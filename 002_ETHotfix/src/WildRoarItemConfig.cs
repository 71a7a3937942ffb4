using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The items of the legions' wild roar race: what one does (Type: 1 a group boost, ...), its
	/// boost Value for Time seconds, its score, uses and price.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class WildRoarItemConfigCategory : ACategory<WildRoarItemConfig>
	{
		public static WildRoarItemConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class WildRoarItemConfig : IConfig
	{
		protected int m_Type;
		protected Fix64 m_Value;
		protected int m_Time;
		protected int m_Score;
		protected int m_MaxUse;
		protected int m_Free;
		protected int m_Limit;
		protected int m_Cost;

		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }
		public Fix64 Value { get { Initialize(); return m_Value; } protected set { m_Value = value; } }
		public int Time { get { Initialize(); return m_Time; } protected set { m_Time = value; } }
		public int Score { get { Initialize(); return m_Score; } protected set { m_Score = value; } }
		/// <summary>
		/// How often one target may take it; 0 for no limit.
		/// </summary>
		public int MaxUse { get { Initialize(); return m_MaxUse; } protected set { m_MaxUse = value; } }
		/// <summary>
		/// How many a legion gets free.
		/// </summary>
		public int Free { get { Initialize(); return m_Free; } protected set { m_Free = value; } }
		/// <summary>
		/// How many a legion may buy, at Cost diamonds each.
		/// </summary>
		public int Limit { get { Initialize(); return m_Limit; } protected set { m_Limit = value; } }
		public int Cost { get { Initialize(); return m_Cost; } protected set { m_Cost = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Type = QueryInt("Type");
			Value = QueryFix64("Value");
			Time = QueryInt("Time");
			Score = QueryInt("Score");
			MaxUse = QueryInt("MaxUse");
			Free = QueryInt("Free");
			Limit = QueryInt("Limit");
			Cost = QueryInt("Cost");
			return base.Initialize();
		}
	}
}
