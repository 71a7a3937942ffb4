/*
 * Declares the power-chip science category and its row type. The category ties ACategory to
 * PowerChipScienceConfig and the PowerChipScienceConfig file, and sets the static Instance once
 * base.EndInit has returned. A row describes one technology at one level: its type, prerequisite
 * type and tree, description text with display values, the attribute it boosts and by how much, a
 * requirement, a linked item, two costs and a needed level. All fifteen columns are read in one
 * Initialize pass, triggered by the first property read.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute((int)ETModel.ConfigType.Config)]
	public class PowerChipScienceConfigCategory: ACategory<PowerChipScienceConfig>
	{
		/// <summary>
		/// Null before EndInit, and a later category instance replaces it.
		/// </summary>
		public static PowerChipScienceConfigCategory Instance;
		public override System.Type ConfigType => typeof(PowerChipScienceConfig);
		public override string ConfigFile => "PowerChipScienceConfig";
		
		public override void EndInit()
		{
			base.EndInit();
			// Set after the base call, so a throw there leaves Instance untouched.
			Instance = this;
		}
	}

	/// <summary>动力芯片科技</summary>
	public class PowerChipScienceConfig: IConfig
	{
		/// <summary>科技类型</summary>
		protected int m_Type;
		/// <summary>科技类型</summary>
		public int Type
		{
			get
			{
				Initialize();
				return m_Type;
			}
			protected set
			{
				m_Type = value;
			}
		}
		/// <summary>科技等级</summary>
		protected int m_Level;
		/// <summary>科技等级</summary>
		public int Level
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
		/// <summary>前置类型</summary>
		protected int m_PreType;
		/// <summary>前置类型</summary>
		public int PreType
		{
			get
			{
				Initialize();
				return m_PreType;
			}
			protected set
			{
				m_PreType = value;
			}
		}
		/// <summary>树ID</summary>
		protected int m_Tree;
		/// <summary>树ID</summary>
		public int Tree
		{
			get
			{
				Initialize();
				return m_Tree;
			}
			protected set
			{
				m_Tree = value;
			}
		}
		/// <summary>科技加成详情</summary>
		protected string m_Introduce;
		/// <summary>科技加成详情</summary>
		public string Introduce
		{
			get
			{
				Initialize();
				return m_Introduce;
			}
			protected set
			{
				m_Introduce = value;
			}
		}
		/// <summary>科技加成数值</summary>
		protected string[] m_IntroduceValue;
		/// <summary>科技加成数值</summary>
		public string[] IntroduceValue
		{
			get
			{
				Initialize();
				return m_IntroduceValue;
			}
			protected set
			{
				m_IntroduceValue = value;
			}
		}
		/// <summary>加成类型 1. Rite 2. Camp</summary>
		protected int m_AttrType;
		/// <summary>加成类型 1. Rite 2. Camp</summary>
		public int AttrType
		{
			get
			{
				Initialize();
				return m_AttrType;
			}
			protected set
			{
				m_AttrType = value;
			}
		}
		/// <summary>属性名</summary>
		protected string m_Attr;
		/// <summary>属性名</summary>
		public string Attr
		{
			get
			{
				Initialize();
				return m_Attr;
			}
			protected set
			{
				m_Attr = value;
			}
		}
		/// <summary>属性加成</summary>
		protected int m_AttrValue;
		/// <summary>属性加成</summary>
		public int AttrValue
		{
			get
			{
				Initialize();
				return m_AttrValue;
			}
			protected set
			{
				m_AttrValue = value;
			}
		}
		/// <summary>需求</summary>
		protected string m_Cond;
		/// <summary>需求</summary>
		public string Cond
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
		/// <summary>需求值</summary>
		protected int m_Require;
		/// <summary>需求值</summary>
		public int Require
		{
			get
			{
				Initialize();
				return m_Require;
			}
			protected set
			{
				m_Require = value;
			}
		}
		/// <summary>功能解锁关联道具ID</summary>
		protected int m_Item;
		/// <summary>功能解锁关联道具ID</summary>
		public int Item
		{
			get
			{
				Initialize();
				return m_Item;
			}
			protected set
			{
				m_Item = value;
			}
		}
		/// <summary>花费</summary>
		protected int m_CostBrilliant;
		/// <summary>花费</summary>
		public int CostBrilliant
		{
			get
			{
				Initialize();
				return m_CostBrilliant;
			}
			protected set
			{
				m_CostBrilliant = value;
			}
		}
		/// <summary>花费</summary>
		protected int m_CostSecret;
		/// <summary>花费</summary>
		public int CostSecret
		{
			get
			{
				Initialize();
				return m_CostSecret;
			}
			protected set
			{
				m_CostSecret = value;
			}
		}
		/// <summary>母舰中需求等级</summary>
		protected int m_NeedLevel;
		/// <summary>母舰中需求等级</summary>
		public int NeedLevel
		{
			get
			{
				Initialize();
				return m_NeedLevel;
			}
			protected set
			{
				m_NeedLevel = value;
			}
		}
		/// <summary>
		/// No bonus pairs here, so m_HasBonus is false.
		/// </summary>
		public PowerChipScienceConfig(): base()
		{
			m_HasBonus = false;
		}

		
		public override bool Initialize()
		{
			if (m_Initialized) {
				return false;
			}
			
			// Each value goes through its protected setter, which only stores it and does not call
			// Initialize, so there is no recursion.
			Type = QueryInt("Type");
			Level = QueryInt("Level");
			PreType = QueryInt("PreType");
			Tree = QueryInt("Tree");
			// Introduce is one string and IntroduceValue is a string array from QueryStringArrayS.
			// Both stay as text and are not parsed to numbers here.
			Introduce = QueryString("Introduce");
			IntroduceValue = QueryStringArrayS("IntroduceValue");
			AttrType = QueryInt("AttrType");
			// Attr holds the attribute as a name string, while AttrValue holds its amount as an
			// integer.
			Attr = QueryString("Attr");
			AttrValue = QueryInt("AttrValue");
			// Cond is read as a string here, unlike the integer Cond in the task and gift rows;
			// Require is read separately as an integer.
			Cond = QueryString("Cond");
			Require = QueryInt("Require");
			Item = QueryInt("Item");
			// CostBrilliant and CostSecret are two separate integer costs, and nothing in this
			// class combines them.
			CostBrilliant = QueryInt("CostBrilliant");
			CostSecret = QueryInt("CostSecret");
			NeedLevel = QueryInt("NeedLevel");
			return base.Initialize();
		}
	}
}
