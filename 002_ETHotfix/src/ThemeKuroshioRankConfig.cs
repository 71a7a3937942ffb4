/*
 * Defines a rank-bonus config table. The category derives from RankGroupBonusConfigCategory, names
 * the row type and data path, and stores itself in Instance after base.EndInit. Each row lazily
 * reads eleven columns: a group, the Max and Min bounds, and four bonus item/count pairs. The
 * first property getter fills them all through Initialize. Its ConfigAttribute argument differs
 * from the one used by the other theme tables here.
 */
using Newtonsoft.Json;
using System;
using NLog;
using MongoDB.Bson.Serialization.Attributes;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute(1073742080)]
	public class ThemeKuroshioRankConfigCategory : RankGroupBonusConfigCategory
	{
		public static ThemeKuroshioRankConfigCategory Instance = null;
		public override Type ConfigType
		{
			get
			{
				return typeof(ThemeKuroshioRankConfig);
			}
		}
		public override string ConfigFile
		{
			get
			{
				return "Theme/ThemeKuroshioRankConfig";
			}
		}
		public override void EndInit()
		{
			base.EndInit();
			// Published only after base setup returns, so a throwing base.EndInit leaves Instance
			// at its earlier value.
			Instance = this;
		}
	}
	public class ThemeKuroshioRankConfig : RankBonusConfig
	{
		/// <summary>
		/// All fields start at 0 and keep that value until the first property read runs Initialize.
		/// </summary>
		protected int m_Group = 0;
		protected int m_Max = 0;
		protected int m_Min = 0;
		protected int m_BonusId1 = 0;
		protected int m_BonusNum1 = 0;
		protected int m_BonusId2 = 0;
		protected int m_BonusNum2 = 0;
		protected int m_BonusId3 = 0;
		protected int m_BonusNum3 = 0;
		protected int m_BonusId4 = 0;
		protected int m_BonusNum4 = 0;

		/// <summary>
		///  分级
		/// </summary>
		public override int Group
		{
			get
			{
				// Any first getter call loads every column before returning this value.
				Initialize();
				return m_Group;
			}
			protected set
			{
				m_Group = value;
			}
		}
		/// <summary>
		///  排名区间<号
		/// </summary>
		public override int Max
		{
			// Max and Min are only stored here; this class makes no comparison against a rank and
			// does not check that Min is below Max.
			get
			{
				Initialize();
				return m_Max;
			}
			protected set
			{
				m_Max = value;
			}
		}
		/// <summary>
		///  排名区间≥号
		/// </summary>
		public override int Min
		{
			get
			{
				Initialize();
				return m_Min;
			}
			protected set
			{
				m_Min = value;
			}
		}
		/// <summary>
		///  奖励道具序号1
		/// </summary>
		public int BonusId1
		{
			// The four bonus pairs are new members rather than overrides of RankBonusConfig, so
			// only this concrete type exposes them.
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
		/// <summary>
		///  奖励道具序号2
		/// </summary>
		public int BonusId2
		{
			get
			{
				Initialize();
				return m_BonusId2;
			}
			protected set
			{
				m_BonusId2 = value;
			}
		}
		/// <summary>
		///  奖励道具数量2
		/// </summary>
		public int BonusNum2
		{
			get
			{
				Initialize();
				return m_BonusNum2;
			}
			protected set
			{
				m_BonusNum2 = value;
			}
		}
		/// <summary>
		///  奖励道具序号3
		/// </summary>
		public int BonusId3
		{
			get
			{
				Initialize();
				return m_BonusId3;
			}
			protected set
			{
				m_BonusId3 = value;
			}
		}
		/// <summary>
		///  奖励道具数量3
		/// </summary>
		public int BonusNum3
		{
			get
			{
				Initialize();
				return m_BonusNum3;
			}
			protected set
			{
				m_BonusNum3 = value;
			}
		}
		/// <summary>
		///  奖励道具序号4
		/// </summary>
		public int BonusId4
		{
			get
			{
				Initialize();
				return m_BonusId4;
			}
			protected set
			{
				m_BonusId4 = value;
			}
		}
		/// <summary>
		///  奖励道具数量4
		/// </summary>
		public int BonusNum4
		{
			get
			{
				Initialize();
				return m_BonusNum4;
			}
			protected set
			{
				m_BonusNum4 = value;
			}
		}
		public ThemeKuroshioRankConfig()
		{
			// Sets m_HasBonus to true for the four BonusId/BonusNum pairs this row reads.
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			// Returns false once m_Initialized is true; this class never sets the flag itself.
			if(m_Initialized)
			{
				return false;
			}
			// Group, Max and Min are read first, then the bonus pairs in order. Each key must
			// match its column name exactly.
			Group = QueryInt("Group");
			Max = QueryInt("Max");
			Min = QueryInt("Min");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			BonusId2 = QueryInt("BonusId2");
			BonusNum2 = QueryInt("BonusNum2");
			BonusId3 = QueryInt("BonusId3");
			BonusNum3 = QueryInt("BonusNum3");
			BonusId4 = QueryInt("BonusId4");
			BonusNum4 = QueryInt("BonusNum4");
			// Runs after all eleven assignments, and its result is returned unchanged.
			return base.Initialize();
		}
	}
}
