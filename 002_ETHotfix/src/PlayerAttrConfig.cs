using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The player attributes: each row's Id is the attribute's number, Attr its key.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class PlayerAttrConfigCategory : ACategory<PlayerAttrConfig>
	{
		public static PlayerAttrConfigCategory Instance;

		private Dictionary<string, PlayerAttrConfig> m_Attrs;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Attrs = new Dictionary<string, PlayerAttrConfig>();
			foreach (var config in dict.Values)
			{
				m_Attrs[config.Attr] = config;
			}
		}

		/// <summary>
		/// The row of an attribute key, or null.
		/// </summary>
		public PlayerAttrConfig GetConfig(string attr)
		{
			return attr != null && m_Attrs.TryGetValue(attr, out var config) ? config : null;
		}

		public bool IsPlayerAttr(string attr)
		{
			return GetConfig(attr) != null;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class PlayerAttrConfig : IConfig
	{
		protected string m_Attr;
		protected bool m_IsValue;

		public string Attr { get { Initialize(); return m_Attr; } protected set { m_Attr = value; } }
		/// <summary>
		/// A plain value; otherwise the stored number is ten-thousandths.
		/// </summary>
		public bool IsValue { get { Initialize(); return m_IsValue; } protected set { m_IsValue = value; } }

		/// <summary>
		/// The attributes of the exploration's yields (ExploreExp, ExploreGold, ...).
		/// </summary>
		public static bool IsExploreAttrib(string key)
		{
			return key != null && key.StartsWith("Explore", StringComparison.Ordinal);
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Attr = QueryString("Attr");
			IsValue = QueryBoolean("IsValue");
			return base.Initialize();
		}
	}
}
