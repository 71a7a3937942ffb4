/*
 * Loads the unlock rows into a category and publishes it through a static Instance once loading
 * ends. Each row gets typed fields that Initialize fills from the row data on the first property
 * read.
 */
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class UnlockConfigCategory : ACategory<UnlockConfig>
	{
		/// <summary>
		/// Null until EndInit runs; a later load of the category replaces it.
		/// </summary>
		public static UnlockConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			// Set after base.EndInit, so Instance is published only once the base setup has run.
			Instance = this;
		}
	}

	/// <summary>
	/// One unlockable function (Type): up to two conditions (an UnlockType and its value), met
	/// both or, with IsOr, either; the function before it, and how the client shows it.
	/// </summary>
	public class UnlockConfig : IConfig
	{
		protected int m_Type;
		protected bool m_Disable;
		protected int m_UnlockType;
		protected int m_UnlockValue;
		protected int m_UnlockType2;
		protected int m_UnlockValue2;
		protected bool m_IsOr;
		protected int m_PreUnlockType;
		protected bool m_IsBuilding;
		protected bool m_IsShow;
		protected bool m_ShowUnlock;
		protected bool m_IsTutorial;

		/// <summary>
		/// Each getter calls Initialize first, so the first read of any property fills every field
		/// at once.
		/// </summary>
		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }
		public bool Disable { get { Initialize(); return m_Disable; } protected set { m_Disable = value; } }
		// 解锁条件一、二（UnlockType 与数值），IsOr 为满足其一即可
		public int UnlockType { get { Initialize(); return m_UnlockType; } protected set { m_UnlockType = value; } }
		public int UnlockValue { get { Initialize(); return m_UnlockValue; } protected set { m_UnlockValue = value; } }
		public int UnlockType2 { get { Initialize(); return m_UnlockType2; } protected set { m_UnlockType2 = value; } }
		public int UnlockValue2 { get { Initialize(); return m_UnlockValue2; } protected set { m_UnlockValue2 = value; } }
		public bool IsOr { get { Initialize(); return m_IsOr; } protected set { m_IsOr = value; } }
		// 前置功能
		public int PreUnlockType { get { Initialize(); return m_PreUnlockType; } protected set { m_PreUnlockType = value; } }
		public bool IsBuilding { get { Initialize(); return m_IsBuilding; } protected set { m_IsBuilding = value; } }
		public bool IsShow { get { Initialize(); return m_IsShow; } protected set { m_IsShow = value; } }
		public bool ShowUnlock { get { Initialize(); return m_ShowUnlock; } protected set { m_ShowUnlock = value; } }
		public bool IsTutorial { get { Initialize(); return m_IsTutorial; } protected set { m_IsTutorial = value; } }

		public override bool Initialize()
		{
			// Once m_Initialized is set, later calls return false at once and do not re-read the
			// row, so the fields keep the values from the first read.
			if (m_Initialized)
				return false;
			Type = QueryInt("Type");
			Disable = QueryBoolean("Disable");
			UnlockType = QueryInt("UnlockType");
			UnlockValue = QueryInt("UnlockValue");
			UnlockType2 = QueryInt("UnlockType2");
			UnlockValue2 = QueryInt("UnlockValue2");
			IsOr = QueryBoolean("IsOr");
			PreUnlockType = QueryInt("PreUnlockType");
			IsBuilding = QueryBoolean("IsBuilding");
			IsShow = QueryBoolean("IsShow");
			ShowUnlock = QueryBoolean("ShowUnlock");
			IsTutorial = QueryBoolean("IsTutorial");
			return base.Initialize();
		}
	}
}
