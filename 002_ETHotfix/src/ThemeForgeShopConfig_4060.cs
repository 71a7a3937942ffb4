/*
 * Binds the table file Theme/ThemeForgeShopConfig_4060 to a row type with loop, number, group,
 * condition, unlock, cost, one bonus pair and worth columns. The category supplies the row type
 * and file path to the loader. It exposes itself through the static Instance once EndInit is done.
 * Each row loads every column lazily, on the first read of any property, through Initialize.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class ThemeForgeShopConfig_4060Category: ThemeConfigCategory
	{
		public static ThemeForgeShopConfig_4060Category Instance;
		
		public override Type ConfigType{get{return typeof(ThemeForgeShopConfig_4060);}}
		public override string ConfigFile{get{return "Theme/ThemeForgeShopConfig_4060";}}
		
		
		public override void EndInit()
		{
			base.EndInit();
			// Because this runs after base.EndInit, Instance is null until loading completes. A
			// category instance that finishes afterwards takes its place.
			Instance = this;
		}
	}
	
	public class ThemeForgeShopConfig_4060 : ThemeConfig
	{
		protected int m_Loops;
		protected int m_No;
		protected int m_Group;
		protected int m_Cond;
		protected int m_UnlockType;
		protected int m_UnlockValue;
		protected int[] m_CostItems;
		protected int[] m_CostNums;
		protected int m_BonusId1;
		protected int m_BonusNum1;
		protected int m_Worth;

		public override int Loops { get { Initialize(); return m_Loops; } protected set { m_Loops = value; } }
		public override int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
		public override int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public override int Cond { get { Initialize(); return m_Cond; } protected set { m_Cond = value; } }
		public override int UnlockType { get { Initialize(); return m_UnlockType; } protected set { m_UnlockType = value; } }
		public override int UnlockValue { get { Initialize(); return m_UnlockValue; } protected set { m_UnlockValue = value; } }
		/// <summary>
		/// The stored array is returned as it is, so modifying one of its elements modifies the row
		/// itself.
		/// </summary>
		public override int[] CostItems { get { Initialize(); return m_CostItems; } protected set { m_CostItems = value; } }
		public override int[] CostNums { get { Initialize(); return m_CostNums; } protected set { m_CostNums = value; } }
		public int BonusId1 { get { Initialize(); return m_BonusId1; } protected set { m_BonusId1 = value; } }
		public int BonusNum1 { get { Initialize(); return m_BonusNum1; } protected set { m_BonusNum1 = value; } }
		public override int Worth { get { Initialize(); return m_Worth; } protected set { m_Worth = value; } }

		public ThemeForgeShopConfig_4060()
		{
			// The constructor sets m_HasBonus to true on every row of this type, before Initialize
			// has read anything.
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			// When the row is already loaded, this returns false and reads nothing. Otherwise it
			// returns the base result at the end.
			if (m_Initialized) return false;
			Loops = QueryInt("Loops");
			No = QueryInt("No");
			Group = QueryInt("Group");
			Cond = QueryInt("Cond");
			UnlockType = QueryInt("UnlockType");
			UnlockValue = QueryInt("UnlockValue");
			// Item ids and counts are separate columns, each parsed into an int array by
			// QueryIntArrayS.
			CostItems = QueryIntArrayS("CostItems");
			CostNums = QueryIntArrayS("CostNums");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			Worth = QueryInt("Worth");
			return base.Initialize();
		}
	}
}
