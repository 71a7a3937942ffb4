using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class RemnantPoolConfigCategory : ACategory<RemnantPoolConfig>
	{
		public static RemnantPoolConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// The index, in Id order, of the pool that serves at the server day and time: the last
		/// whose ServerDay and OpenTime are reached, or the first pool before any is.
		/// </summary>
		public int GetStep(int serverDay, long now)
		{
			int step = 0;
			int i = 0;
			foreach (int id in GetSortedKeys())
			{
				RemnantPoolConfig config = dict[id];
				if (config.ServerDay <= serverDay && config.GetOpenTime() <= now)
				{
					step = i;
				}
				++i;
			}

			return step;
		}

		/// <summary>
		/// The pool that serves at the server day and time, or null for an empty table.
		/// </summary>
		public RemnantPoolConfig GetPoolConfig(int serverDay, long now)
		{
			int[] keys = GetSortedKeys();
			return keys.Length == 0 ? null : dict[keys[GetStep(serverDay, now)]];
		}

		/// <summary>
		/// The Id of the first pool, in Id order, whose box holds the collection, or 0.
		/// </summary>
		public int GetCollectionInPool(int collectionId)
		{
			foreach (int id in GetSortedKeys())
			{
				if (dict[id].HasCollection(collectionId))
				{
					return id;
				}
			}

			return 0;
		}

		private int[] GetSortedKeys()
		{
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			return keys;
		}
	}

	/// <summary>
	/// One collection pool: the box group (Item) drawn from, served from the server day
	/// ServerDay and the time OpenTime (yyyyMMddHHmmss, empty for always).
	/// </summary>
	public class RemnantPoolConfig : IConfig
	{
		protected int m_Item;
		protected int m_ServerDay;
		protected string m_OpenTime;

		public int Item { get { Initialize(); return m_Item; } protected set { m_Item = value; } }
		public int ServerDay { get { Initialize(); return m_ServerDay; } protected set { m_ServerDay = value; } }

		public int GetOpenTime()
		{
			Initialize();
			return string.IsNullOrEmpty(m_OpenTime) ? 0 : DateMgr.Game.GetTime(m_OpenTime);
		}

		/// <summary>
		/// Whether the pool's box group (Item) can give the collection.
		/// </summary>
		public bool HasCollection(int collectionId)
		{
			var configs = BoxConfigCategory.Instance.GetBoxBonus(Item).configs;
			return configs != null && configs.Exists(c => c.ClassId == collectionId);
		}

		public override bool Initialize()
		{
			if (this.m_Initialized)
			{
				return false;
			}
			this.Item = this.QueryInt("Item");
			this.ServerDay = this.QueryInt("ServerDay");
			this.m_OpenTime = this.QueryString("OpenTime");
			return base.Initialize();
		}
	}
}
