/*
 * Describes each shop row: the class names of its entity and handler, the channels and unlock that
 * keep it closed, and its refresh period, count and cost. It also holds the name of the goods
 * category the shop sells. Every getter calls Initialize, which reads all the columns on its first
 * call only.
 */
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public partial class ShopsConfigCategory : ACategory<ShopsConfig>
	{
		public static ShopsConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			// Until loading reaches EndInit, Instance stays null, so a lookup through it before
			// then has no category to read.
			Instance = this;
		}
	}

	/// <summary>
	/// One shop: its entity and handler classes (by class name), unlock, refresh rules and cost.
	/// </summary>
	public class ShopsConfig : IConfig
	{
		protected string m_Name;
		protected string m_Entity;
		protected string m_Handler;
		protected bool m_Disable;
		protected int[] m_DisableChannel;
		protected int m_Unlock;
		protected TimeUnitType m_IntervalUnit;
		protected bool m_IsRefresh;
		protected bool m_LimitRefresh;
		protected int m_RefreshCount;
		protected int m_RefCostItem;
		protected int m_RefCostICount;
		protected string m_RefRecord;
		protected string m_Config;

		public string Name { get { Initialize(); return m_Name; } protected set { m_Name = value; } }
		// 商店实体类名、处理类名
		public string Entity { get { Initialize(); return m_Entity; } protected set { m_Entity = value; } }
		public string Handler { get { Initialize(); return m_Handler; } protected set { m_Handler = value; } }
		public bool Disable { get { Initialize(); return m_Disable; } protected set { m_Disable = value; } }
		// 不开放此商店的渠道（列名为推测）
		public int[] DisableChannel { get { Initialize(); return m_DisableChannel; } protected set { m_DisableChannel = value; } }
		/// <summary>
		/// Reading DisableChannel runs Initialize first. The shop counts as closed for this build
		/// when VER.Channel is one of the listed channels, e.g. the list [2, 5] with channel 5.
		/// </summary>
		public bool IsDisabledByChannel => ListHelper.Contains(DisableChannel, VER.Channel);
		public int Unlock { get { Initialize(); return m_Unlock; } protected set { m_Unlock = value; } }
		// 刷新周期
		public TimeUnitType IntervalUnit { get { Initialize(); return m_IntervalUnit; } protected set { m_IntervalUnit = value; } }
		public bool IsRefresh { get { Initialize(); return m_IsRefresh; } protected set { m_IsRefresh = value; } }
		public bool LimitRefresh { get { Initialize(); return m_LimitRefresh; } protected set { m_LimitRefresh = value; } }
		public int RefreshCount { get { Initialize(); return m_RefreshCount; } protected set { m_RefreshCount = value; } }
		// 刷新消耗：道具、数量、日志来源
		public int RefCostItem { get { Initialize(); return m_RefCostItem; } protected set { m_RefCostItem = value; } }
		public int RefCostICount { get { Initialize(); return m_RefCostICount; } protected set { m_RefCostICount = value; } }
		public string RefRecord { get { Initialize(); return m_RefRecord; } protected set { m_RefRecord = value; } }

		// 商品表（PlayShopConfigCategory 的类名，列名同活动表的 Config，为推测）
		public string Config { get { Initialize(); return m_Config; } protected set { m_Config = value; } }

		public PlayShopConfigCategory GetCategory()
		{
			// The goods are not in this row: Config holds a category name, and the ConfigComponent
			// singleton resolves that name to a PlayShopConfigCategory. A mistyped name therefore
			// reaches that lookup as it is.
			return ConfigComponentHelper.GetCategory<PlayShopConfigCategory>(SingleComponent<ConfigComponent>.Instance, Config);
		}

		public override bool Initialize()
		{
			// Only the first call reads the row; later getter calls return false here and keep the
			// values already filled.
			if (m_Initialized)
				return false;
			Name = QueryString("Name");
			Entity = QueryString("Entity");
			Handler = QueryString("Handler");
			Disable = QueryBoolean("Disable");
			// The channel ids come from one column as an array, which IsDisabledByChannel then
			// searches.
			DisableChannel = QueryIntArrayS("DisableChannel");
			Unlock = QueryInt("Unlock");
			// IntervalUnit is parsed into the TimeUnitType enum, which gives the refresh period
			// its unit.
			IntervalUnit = QueryEnum<TimeUnitType>("IntervalUnit");
			IsRefresh = QueryBoolean("IsRefresh");
			LimitRefresh = QueryBoolean("LimitRefresh");
			RefreshCount = QueryInt("RefreshCount");
			RefCostItem = QueryInt("RefCostItem");
			RefCostICount = QueryInt("RefCostICount");
			RefRecord = QueryString("RefRecord");
			Config = QueryString("Config");
			return base.Initialize();
		}
	}
}
