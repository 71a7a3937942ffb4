using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class ThemeWeekCardConfigCategory : ACategory<ThemeWeekCardConfig>
	{
		public static ThemeWeekCardConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		// 行的 Id 即周卡道具的 ClassId（推测）
		public ThemeWeekCardConfig GetConfig(int classId)
		{
			return Get(classId);
		}

		public bool ContainsItem(int classId)
		{
			return Contains(classId);
		}
	}

	/// <summary>
	/// One week card: its name, the item it pays on the first day and on each later day, the
	/// charge entries of its balance and deadline, and its bonus columns.
	/// </summary>
	public class ThemeWeekCardConfig : IConfig
	{
		protected string m_Name;
		protected int m_Item;
		protected int m_FirstDay;
		protected int m_Daily;
		protected string m_Balance;
		protected string m_DeadLine;

		public string Name { get { Initialize(); return m_Name; } protected set { m_Name = value; } }
		// 每日领取的道具、首日与之后每日的数量
		public int Item { get { Initialize(); return m_Item; } protected set { m_Item = value; } }
		public int FirstDay { get { Initialize(); return m_FirstDay; } protected set { m_FirstDay = value; } }
		public int Daily { get { Initialize(); return m_Daily; } protected set { m_Daily = value; } }
		// 充值数据中余额与截止时间的键（类型为推测）
		public string Balance { get { Initialize(); return m_Balance; } protected set { m_Balance = value; } }
		public string DeadLine { get { Initialize(); return m_DeadLine; } protected set { m_DeadLine = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Name = QueryString("Name");
			Item = QueryInt("Item");
			FirstDay = QueryInt("FirstDay");
			Daily = QueryInt("Daily");
			Balance = QueryString("Balance");
			DeadLine = QueryString("DeadLine");
			return base.Initialize();
		}
	}
}
