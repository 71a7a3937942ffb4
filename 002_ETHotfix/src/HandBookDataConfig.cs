using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The commander handbook by level (the row's Id): what finishing it gives, a slot animation,
	/// a unit, a box reward (RewordType2 with its item and amount in Value2) and a system unlock.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class HandBookDataConfigCategory : ACategory<HandBookDataConfig>
	{
		public static HandBookDataConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class HandBookDataConfig : IConfig
	{
		protected int m_AnimId;
		protected int m_AddUnit;
		protected int m_UnlockKind;
		protected int m_RewordType2;
		protected int[] m_Value2;

		public int AnimId { get { Initialize(); return m_AnimId; } protected set { m_AnimId = value; } }
		public int AddUnit { get { Initialize(); return m_AddUnit; } protected set { m_AddUnit = value; } }
		public int UnlockKind { get { Initialize(); return m_UnlockKind; } protected set { m_UnlockKind = value; } }
		// HandBookResourceType
		public int RewordType2 { get { Initialize(); return m_RewordType2; } protected set { m_RewordType2 = value; } }
		// 道具id,数量
		public int[] Value2 { get { Initialize(); return m_Value2; } protected set { m_Value2 = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			AnimId = QueryInt("AnimId");
			AddUnit = QueryInt("AddUnit");
			UnlockKind = QueryInt("UnlockKind");
			RewordType2 = QueryInt("RewordType2");
			Value2 = QueryIntArrayS("Value2");
			return base.Initialize();
		}
	}
}
