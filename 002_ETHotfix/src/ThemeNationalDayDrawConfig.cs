/*
 * Defines a draw config table. The category names the row type and data path and stores itself in
 * Instance after base.EndInit. Each row, which also implements IThemePresentDrawConfig, lazily
 * reads three columns on first access: a sequence number, a draw item and a draw count.
 */
using Newtonsoft.Json;
using System;
using NLog;
using MongoDB.Bson.Serialization.Attributes;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute(-1073741568)]
	public class ThemeNationalDayDrawConfigCategory : ThemeConfigCategory
	{
		public static ThemeNationalDayDrawConfigCategory Instance = null;
		public override Type ConfigType
		{
			get
			{
				return typeof(ThemeNationalDayDrawConfig);
			}
		}
		public override string ConfigFile
		{
			get
			{
				return "Theme/ThemeNationalDayDrawConfig";
			}
		}
		public override void EndInit()
		{
			base.EndInit();
			// Set after base setup, so Instance stays null if the first base.EndInit throws.
			Instance = this;
		}
	}
	public class ThemeNationalDayDrawConfig : ThemeConfig, IThemePresentDrawConfig
	{
		protected int m_No = 0;
		protected int m_DrawItem = 0;
		protected int m_DrawNum = 0;

		/// <summary>
		///  序号
		/// </summary>
		public override int No
		{
			get
			{
				Initialize();
				return m_No;
			}
			protected set
			{
				m_No = value;
			}
		}
		/// <summary>
		///  抽取物品
		/// </summary>
		public int DrawItem
		{
			get
			{
				// Reading any property runs Initialize first, filling all three fields in one
				// pass.
				Initialize();
				return m_DrawItem;
			}
			protected set
			{
				m_DrawItem = value;
			}
		}
		/// <summary>
		///  抽取数量
		/// </summary>
		public int DrawNum
		{
			get
			{
				Initialize();
				return m_DrawNum;
			}
			protected set
			{
				m_DrawNum = value;
			}
		}
		public ThemeNationalDayDrawConfig()
		{
			// False here because the row reads no BonusId/BonusNum columns.
			m_HasBonus = false;
		}

		public override bool Initialize()
		{
			// Returns false without reading once m_Initialized is true; the flag is left to the
			// base class.
			if(m_Initialized)
			{
				return false;
			}
			No = QueryInt("No");
			DrawItem = QueryInt("DrawItem");
			DrawNum = QueryInt("DrawNum");
			return base.Initialize();
		}
	}
}
