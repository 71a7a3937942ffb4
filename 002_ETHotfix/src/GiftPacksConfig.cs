using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class GiftPacksConfigCategory : ACategory<GiftPacksConfig>
	{
		public static GiftPacksConfigCategory Instance;

		private readonly Dictionary<string, int> m_Gift2ID = new Dictionary<string, int>();

		public override void EndInit()
		{
			base.EndInit();
			m_Gift2ID.Clear();
			foreach (GiftPacksConfig config in dict.Values)
			{
				if (!string.IsNullOrEmpty(config.Name))
				{
					m_Gift2ID[config.Name] = config.Id;
				}
			}
			Instance = this;
		}

		/// <summary>
		/// The pack whose Name is the gift type of a purchase, 0 for none.
		/// </summary>
		public int GetIDByGiftType(string gift)
		{
			return gift != null && m_Gift2ID.TryGetValue(gift, out int id) ? id : 0;
		}

		/// <summary>
		/// The gift type (Name) of a pack, null for an unknown id.
		/// </summary>
		public string GetName(int id)
		{
			return Get(id)?.Name;
		}
	}

	/// <summary>
	/// One gift pack: its gift type (Name), shown name, when it may be pushed and how long it lasts.
	/// </summary>
	public class GiftPacksConfig : IConfig
	{
		protected string m_Name;
		protected string m_LocalName;
		protected string m_Type;
		protected bool m_Disable;
		protected long m_CreateDay;
		protected long m_ExpireTime;
		protected bool m_NoAmountLimit;
		protected bool m_Span;
		protected string m_Config;

		// 礼包的计费类型（购买时的 giftType）、显示名称、分类
		public string Name { get { Initialize(); return m_Name; } protected set { m_Name = value; } }
		public string LocalName { get { Initialize(); return m_LocalName; } protected set { m_LocalName = value; } }
		public string Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }
		public bool Disable { get { Initialize(); return m_Disable; } protected set { m_Disable = value; } }
		// 创建角色后多久才推送，与 GetDayStartTime 同单位
		public long CreateDay { get { Initialize(); return m_CreateDay; } protected set { m_CreateDay = value; } }
		// 推送后的有效时长
		public long ExpireTime { get { Initialize(); return m_ExpireTime; } protected set { m_ExpireTime = value; } }
		public bool NoAmountLimit { get { Initialize(); return m_NoAmountLimit; } protected set { m_NoAmountLimit = value; } }
		public bool Span { get { Initialize(); return m_Span; } protected set { m_Span = value; } }
		// 该类礼包的档位表（GiftPackConfigCategory 的表名，列名同活动表的 Config，为推测）
		public string Config { get { Initialize(); return m_Config; } protected set { m_Config = value; } }

		public GiftPackConfigCategory GetCategory()
		{
			return ConfigComponentHelper.GetCategory<GiftPackConfigCategory>(SingleComponent<ConfigComponent>.Instance, Config);
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Name = QueryString("Name");
			LocalName = QueryString("LocalName");
			Type = QueryString("Type");
			Disable = QueryBoolean("Disable");
			CreateDay = QueryLong("CreateDay");
			ExpireTime = QueryLong("ExpireTime");
			NoAmountLimit = QueryBoolean("NoAmountLimit");
			Span = QueryBoolean("Span");
			Config = QueryString("Config");
			return base.Initialize();
		}
	}
}
