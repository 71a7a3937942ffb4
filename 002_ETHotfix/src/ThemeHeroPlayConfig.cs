/*
 * Defines a small config table. The category supplies the row type and data path and stores itself
 * in the static Instance after base.EndInit. Each row lazily reads four columns on first access: a
 * sequence number, a condition and one bonus item/count pair.
 */
using Newtonsoft.Json;
using System;
using NLog;
using MongoDB.Bson.Serialization.Attributes;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute(-1073741568)]
	public class ThemeHeroPlayConfigCategory : ThemeConfigCategory
	{
		public static ThemeHeroPlayConfigCategory Instance = null;
		public override Type ConfigType
		{
			get
			{
				return typeof(ThemeHeroPlayConfig);
			}
		}
		public override string ConfigFile
		{
			get
			{
				return "Theme/ThemeHeroPlayConfig";
			}
		}
		public override void EndInit()
		{
			base.EndInit();
			// Set after base setup, so Instance stays null if base.EndInit throws on the first
			// load.
			Instance = this;
		}
	}
	public class ThemeHeroPlayConfig : ThemeConfig
	{
		protected int m_No = 0;
		protected int m_Cond = 0;
		protected int m_BonusId1 = 0;
		protected int m_BonusNum1 = 0;

		/// <summary>
		///  序号
		/// </summary>
		public override int No
		{
			get
			{
				// The first getter call on any column runs Initialize and fills all four fields at
				// once.
				Initialize();
				return m_No;
			}
			protected set
			{
				m_No = value;
			}
		}
		/// <summary>
		///  完成条件编号
		/// </summary>
		public override int Cond
		{
			get
			{
				Initialize();
				return m_Cond;
			}
			protected set
			{
				m_Cond = value;
			}
		}
		/// <summary>
		///  奖励道具序号1
		/// </summary>
		public int BonusId1
		{
			// Not an override, so BonusId1 and BonusNum1 are reachable only through this concrete
			// type.
			get
			{
				Initialize();
				return m_BonusId1;
			}
			protected set
			{
				m_BonusId1 = value;
			}
		}
		/// <summary>
		///  奖励道具数量1
		/// </summary>
		public int BonusNum1
		{
			get
			{
				Initialize();
				return m_BonusNum1;
			}
			protected set
			{
				m_BonusNum1 = value;
			}
		}
		public ThemeHeroPlayConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			// The guard returns false once m_Initialized is true; this class never sets the flag
			// itself.
			if(m_Initialized)
			{
				return false;
			}
			No = QueryInt("No");
			Cond = QueryInt("Cond");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			return base.Initialize();
		}
	}
}
