/*
 * Declares the QQ group category and its row; each row has a group name and a URL string. The
 * category is tagged ConfigType.Cluster and reads Cluster/Config/QQGroupConfig, unlike the other
 * categories here, which use ConfigType.Config.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute((int)ETModel.ConfigType.Cluster)]
	public class QQGroupConfigCategory: ACategory<QQGroupConfig>
	{
		public static QQGroupConfigCategory Instance;
		public override System.Type ConfigType => typeof(QQGroupConfig);
		public override string ConfigFile => "Cluster/Config/QQGroupConfig";
		
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class QQGroupConfig: IConfig
	{
		/// <summary>群名</summary>
		protected string m_Group;
		/// <summary>群名</summary>
		public string Group
		{
			get
			{
				Initialize();
				return m_Group;
			}
			protected set
			{
				m_Group = value;
			}
		}
		/// <summary>链接</summary>
		protected string m_URL;
		/// <summary>链接</summary>
		public string URL
		{
			get
			{
				Initialize();
				return m_URL;
			}
			protected set
			{
				m_URL = value;
			}
		}
		public QQGroupConfig(): base()
		{
			m_HasBonus = false;
		}

		
		public override bool Initialize()
		{
			if (m_Initialized) {
				return false;
			}
			
			// Both values are strings, and each goes through a setter that only stores it.
			Group = QueryString("Group");
			URL = QueryString("URL");
			return base.Initialize();
		}
	}
}
