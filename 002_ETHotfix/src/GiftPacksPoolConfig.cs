using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The pools a custom slot of a gift pack may be filled from.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class GiftPacksPoolConfigCategory : ACategory<GiftPacksPoolConfig>
	{
		public static GiftPacksPoolConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// One pool: the slot type it fills, the level and unlock it needs; its bonus is the slot's item.
	/// </summary>
	public class GiftPacksPoolConfig : IConfig
	{
		protected int m_Type;
		protected int m_LevelLimit;
		protected int m_UnlockKind;

		// 奖池类型、需要的等级与解锁（列名为推测）
		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }
		public int LevelLimit { get { Initialize(); return m_LevelLimit; } protected set { m_LevelLimit = value; } }
		public int UnlockKind { get { Initialize(); return m_UnlockKind; } protected set { m_UnlockKind = value; } }

		// 奖励在 BonusId1/BonusNum1... 列
		public GiftPacksPoolConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Type = QueryInt("Type");
			LevelLimit = QueryInt("LevelLimit");
			UnlockKind = QueryInt("UnlockKind");
			return base.Initialize();
		}
	}
}
