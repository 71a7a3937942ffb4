using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The legion aids (the row's Id): the legion and player levels it needs, its type (LegionAid),
	/// the progress it takes (Times, at most DailyLimit a day) and what it pays (Count of ItemId over
	/// all of it).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class LegionAidConfigCategory : ACategory<LegionAidConfig>
	{
		public static LegionAidConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class LegionAidConfig : IConfig
	{
		protected int m_Type;
		protected int m_LockLevel;
		protected int m_PlayerLockLevel;
		protected int m_Times;
		protected int m_DailyLimit;
		protected int m_ItemId;
		protected int m_Count;

		// LegionAid
		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }
		public int LockLevel { get { Initialize(); return m_LockLevel; } protected set { m_LockLevel = value; } }
		public int PlayerLockLevel { get { Initialize(); return m_PlayerLockLevel; } protected set { m_PlayerLockLevel = value; } }
		public int Times { get { Initialize(); return m_Times; } protected set { m_Times = value; } }
		public int DailyLimit { get { Initialize(); return m_DailyLimit; } protected set { m_DailyLimit = value; } }
		public int ItemId { get { Initialize(); return m_ItemId; } protected set { m_ItemId = value; } }
		public int Count { get { Initialize(); return m_Count; } protected set { m_Count = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Type = QueryInt("Type");
			LockLevel = QueryInt("LockLevel");
			PlayerLockLevel = QueryInt("PlayerLockLevel");
			Times = QueryInt("Times");
			DailyLimit = QueryInt("DailyLimit");
			ItemId = QueryInt("ItemId");
			Count = QueryInt("Count");
			return base.Initialize();
		}
	}
}
