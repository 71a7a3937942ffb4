/*
 * Defines a troops-based config table. The category names ThemeHeroMonsterConfig as its row type,
 * supplies a data path and stores itself in Instance after base setup. Each row holds nine
 * columns: group, wave, unit ID, level, count, a float array of delays, a team flag, a display
 * level and a DData value. These are filled lazily the first time any property getter calls
 * Initialize. The row sets m_HasBonus to false and reads no bonus columns.
 */
using Newtonsoft.Json;
using System;
using NLog;
using MongoDB.Bson.Serialization.Attributes;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute(-1073741568)]
	public class ThemeHeroMonsterConfigCategory : TroopsConfigCategory
	{
		public static ThemeHeroMonsterConfigCategory Instance = null;
		public override Type ConfigType
		{
			get
			{
				return typeof(ThemeHeroMonsterConfig);
			}
		}
		public override string ConfigFile
		{
			get
			{
				return "Theme/ThemeHeroMonsterConfig";
			}
		}
		public override void EndInit()
		{
			base.EndInit();
			// Assigned only after base.EndInit returns, so a failed base setup leaves Instance at
			// its earlier value.
			Instance = this;
		}
	}
	public class ThemeHeroMonsterConfig : TroopsConfig
	{
		protected int m_Group = 0;
		protected int m_Wave = 0;
		protected int m_UnitID = 0;
		protected int m_Level = 0;
		protected int m_Num = 0;
		/// <summary>
		/// m_Delay and m_Other have no initializer and stay null until Initialize assigns them.
		/// </summary>
		protected float[] m_Delay;
		protected bool m_IsTeam = false;
		protected int m_ShowLv = 0;
		protected DData m_Other;

		/// <summary>
		///  分组
		/// </summary>
		public override int Group
		{
			get
			{
				// Calling Initialize here means any first read, of any column, loads the whole row
				// before the value is returned.
				Initialize();
				return m_Group;
			}
			protected set
			{
				m_Group = value;
			}
		}
		/// <summary>
		///  波次
		/// </summary>
		public override int Wave
		{
			get
			{
				Initialize();
				return m_Wave;
			}
			protected set
			{
				m_Wave = value;
			}
		}
		/// <summary>
		///  怪物ID
		/// </summary>
		public override int UnitID
		{
			get
			{
				Initialize();
				return m_UnitID;
			}
			protected set
			{
				m_UnitID = value;
			}
		}
		/// <summary>
		///  怪物等级
		/// </summary>
		public override int Level
		{
			get
			{
				Initialize();
				return m_Level;
			}
			protected set
			{
				m_Level = value;
			}
		}
		/// <summary>
		///  怪物数量
		/// </summary>
		public override int Num
		{
			get
			{
				Initialize();
				return m_Num;
			}
			protected set
			{
				m_Num = value;
			}
		}
		/// <summary>
		///  进入延迟
		/// </summary>
		public override float[] Delay
		{
			get
			{
				Initialize();
				return m_Delay;
			}
			protected set
			{
				m_Delay = value;
			}
		}
		/// <summary>
		///  编队
		/// </summary>
		public override bool IsTeam
		{
			get
			{
				Initialize();
				return m_IsTeam;
			}
			protected set
			{
				m_IsTeam = value;
			}
		}
		/// <summary>
		///  显示等级
		/// </summary>
		public override int ShowLv
		{
			get
			{
				Initialize();
				return m_ShowLv;
			}
			protected set
			{
				m_ShowLv = value;
			}
		}
		/// <summary>
		///  其他参数
		/// </summary>
		public override DData Other
		{
			get
			{
				Initialize();
				return m_Other;
			}
			protected set
			{
				m_Other = value;
			}
		}
		public ThemeHeroMonsterConfig()
		{
			// False here because this row has no BonusId/BonusNum columns.
			m_HasBonus = false;
		}

		public override bool Initialize()
		{
			// Returns false without reading once m_Initialized is true; the flag itself is left to
			// the base class.
			if(m_Initialized)
			{
				return false;
			}
			Group = QueryInt("Group");
			Wave = QueryInt("Wave");
			UnitID = QueryInt("UnitID");
			Level = QueryInt("Level");
			Num = QueryInt("Num");
			// Delay and Other use the array-valued and data-valued Query helpers; every other
			// column here is a scalar read.
			Delay = QueryFloatArrayS("Delay");
			IsTeam = QueryBoolean("IsTeam");
			ShowLv = QueryInt("ShowLv");
			Other = QueryDataS("Other");
			return base.Initialize();
		}
	}
}
