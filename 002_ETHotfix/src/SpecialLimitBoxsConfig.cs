using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 限制宝箱: the tiers of a limited box (ItemId, its class id): each pays its bonus once the limit
	/// (LimitType 0: the player's level, LimitValue) is reached.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class SpecialLimitBoxsConfigCategory : ACategory<SpecialLimitBoxsConfig>
	{
		public static SpecialLimitBoxsConfigCategory Instance;

		/// <summary>
		/// The tiers of the box, by LimitValue; null for an item that is no limited box.
		/// </summary>
		public List<SpecialLimitBoxsConfig> GetConfig(int itemId)
		{
			List<SpecialLimitBoxsConfig> list = null;
			foreach (SpecialLimitBoxsConfig config in dict.Values)
			{
				if (config.ItemId == itemId)
				{
					(list ??= new List<SpecialLimitBoxsConfig>()).Add(config);
				}
			}
			list?.Sort((a, b) => a.LimitValue.CompareTo(b.LimitValue));
			return list;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class SpecialLimitBoxsConfig : IConfig
	{
		protected int m_ItemId;
		protected int m_LimitType;
		protected int m_LimitValue;

		// 宝箱道具id（列名为推测）
		public int ItemId { get { Initialize(); return m_ItemId; } protected set { m_ItemId = value; } }
		public int LimitType { get { Initialize(); return m_LimitType; } protected set { m_LimitType = value; } }
		public int LimitValue { get { Initialize(); return m_LimitValue; } protected set { m_LimitValue = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			ItemId = QueryInt("ItemId");
			LimitType = QueryInt("LimitType");
			LimitValue = QueryInt("LimitValue");
			return base.Initialize();
		}
	}
}
