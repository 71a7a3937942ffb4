using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// When items (units, dresses, collectibles, ...) open, keyed by the item's id. An item with no
	/// row is always open.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ItemOpenConfigCategory : ACategory<ItemOpenConfig>
	{
		public static ItemOpenConfigCategory Instance;

		/// <summary>
		/// Open unless its row is disabled or, with ignoreOpenTime false, its open time is still
		/// to come.
		/// </summary>
		public bool IsEnable(int id, bool ignoreOpenTime = false)
		{
			var config = Get(id);
			if (config == null)
			{
				return true;
			}
			if (config.Disable)
			{
				return false;
			}
			return ignoreOpenTime || config.OpenTime <= DateMgr.Game.Now;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class ItemOpenConfig : IConfig
	{
		protected bool m_Disable;
		protected long m_OpenTime;

		public bool Disable { get { Initialize(); return m_Disable; } protected set { m_Disable = value; } }
		public long OpenTime { get { Initialize(); return m_OpenTime; } protected set { m_OpenTime = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Disable = QueryBoolean("Disable");
			OpenTime = QueryLong("OpenTime");
			return base.Initialize();
		}
	}
}
