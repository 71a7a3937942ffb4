/*
 * Loads "UnitLabelConfig" into rows holding a Name string, a Desc string and an integer Color. The
 * category is published as Instance after base.EndInit, and each row parses all three columns on
 * its first getter call.
 */
using System;
using ETModel;

namespace  ETHotfix
{
    /// <summary>
    /// 天赋配置
    /// </summary>
	[ConfigAttribute(-1073741568)]
	public class UnitLabelConfigCategory : ACategory<UnitLabelConfig>
	{
		
		public static UnitLabelConfigCategory Instance;
		
		public override Type ConfigType
		{
			get
			{
				return typeof(UnitLabelConfig);
			}
		}
		
		public override string ConfigFile
		{
			get
			{
				return "UnitLabelConfig";
			}
		}
		
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class UnitLabelConfig : IConfig
        {

		protected string m_Name;
		/// <summary>
		/// 名称,Name
		/// </summary>
		public string Name
		{
			get
			{
				this.Initialize();
				return m_Name;
			}
			protected set
			{
				m_Name = value;
			}
		}

		protected string m_Desc;
		/// <summary>
		/// 描述,Desc
		/// </summary>
		public string Desc
		{
			get
			{
				this.Initialize();
				return m_Desc;
			}
			protected set
			{
				m_Desc = value;
			}
		}

		/// <summary>
		/// Color is read as a plain int with QueryInt and returned as stored.
		/// </summary>
		protected int m_Color;
		/// <summary>
		/// 颜色,Color
		/// </summary>
		public int Color
		{
			get
			{
				this.Initialize();
				return m_Color;
			}
			protected set
			{
				m_Color = value;
			}
		}

		public UnitLabelConfig()
		{
			m_HasBonus = false;
		}

		/// <summary>
		/// Once m_Initialized is set, this returns false; otherwise it reads the two strings and
		/// Color and returns base.Initialize's result.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			this.Name = base.QueryString("Name");
			this.Desc = base.QueryString("Desc");
			this.Color = base.QueryInt("Color");
			return base.Initialize();
		}
	}
}
