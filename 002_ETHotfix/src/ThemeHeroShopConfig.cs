/*
 * Defines a shop-style config table. The category names the row type and data path, and once
 * base.EndInit completes it stores itself in the static Instance. On the first property read, each
 * row uses Initialize and the inherited Query helpers to read eleven columns. These are a loop
 * count, sequence, group, condition, unlock type and value, cost-item and cost-count int arrays,
 * one bonus item/count pair and a worth value. Every property except the bonus pair overrides a
 * ThemeConfig member.
 */
using Newtonsoft.Json;
using System;
using NLog;
using MongoDB.Bson.Serialization.Attributes;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute(-1073741568)]
	public class ThemeHeroShopConfigCategory : ThemeConfigCategory
	{
		public static ThemeHeroShopConfigCategory Instance = null;
		public override Type ConfigType
		{
			get
			{
				return typeof(ThemeHeroShopConfig);
			}
		}
		public override string ConfigFile
		{
			get
			{
				return "Theme/ThemeHeroShopConfig";
			}
		}
		public override void EndInit()
		{
			base.EndInit();
			// Published only after the base setup finishes, so a throwing base.EndInit leaves
			// Instance unset.
			Instance = this;
		}
	}
	public class ThemeHeroShopConfig : ThemeConfig
	{
		protected int m_Loops = 0;
		protected int m_No = 0;
		protected int m_Group = 0;
		protected int m_Cond = 0;
		protected int m_UnlockType = 0;
		protected int m_UnlockValue = 0;
		/// <summary>
		/// The two cost arrays have no initializer and are null until Initialize reads them.
		/// </summary>
		protected int[] m_CostItems;
		protected int[] m_CostNums;
		protected int m_BonusId1 = 0;
		protected int m_BonusNum1 = 0;
		protected int m_Worth = 0;

		/// <summary>
		///  循环次数
		/// </summary>
		public override int Loops
		{
			get
			{
				// Any first getter call loads every column, so later reads of other properties see
				// filled fields.
				Initialize();
				return m_Loops;
			}
			protected set
			{
				m_Loops = value;
			}
		}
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
		///  分级
		/// </summary>
		public override int Group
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
		///  解锁类型
		/// </summary>
		public override int UnlockType
		{
			get
			{
				Initialize();
				return m_UnlockType;
			}
			protected set
			{
				m_UnlockType = value;
			}
		}
		/// <summary>
		///  解锁值
		/// </summary>
		public override int UnlockValue
		{
			get
			{
				Initialize();
				return m_UnlockValue;
			}
			protected set
			{
				m_UnlockValue = value;
			}
		}
		/// <summary>
		///  消耗道具
		/// </summary>
		public override int[] CostItems
		{
			get
			{
				Initialize();
				return m_CostItems;
			}
			protected set
			{
				m_CostItems = value;
			}
		}
		/// <summary>
		///  消耗数量
		/// </summary>
		public override int[] CostNums
		{
			get
			{
				Initialize();
				return m_CostNums;
			}
			protected set
			{
				m_CostNums = value;
			}
		}
		/// <summary>
		///  奖励道具序号1
		/// </summary>
		public int BonusId1
		{
			// BonusId1 and BonusNum1 are plain members, not overrides, so a ThemeConfig reference
			// cannot see them.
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
		///  道具价值
		/// </summary>
		public override int Worth
		{
			get
			{
				Initialize();
				return m_Worth;
			}
			protected set
			{
				m_Worth = value;
			}
		}
		public ThemeHeroShopConfig()
		{
			// Sets the inherited m_HasBonus flag to true for the single bonus pair this row reads.
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			// Once m_Initialized is true, the method returns false and reads nothing. Setting the
			// flag is up to base.Initialize.
			if(m_Initialized)
			{
				return false;
			}
			Loops = QueryInt("Loops");
			No = QueryInt("No");
			Group = QueryInt("Group");
			Cond = QueryInt("Cond");
			UnlockType = QueryInt("UnlockType");
			UnlockValue = QueryInt("UnlockValue");
			// CostItems and CostNums are read as two independent arrays. Nothing here checks that
			// their lengths match, so any pairing by index is up to whoever reads them.
			CostItems = QueryIntArrayS("CostItems");
			CostNums = QueryIntArrayS("CostNums");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			Worth = QueryInt("Worth");
			// All eleven fields are assigned before the base step runs; its return value is passed
			// straight back.
			return base.Initialize();
		}
	}
}
