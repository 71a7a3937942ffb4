/*
 * Describes the attack rank reward table as a category plus a row class. The category names the
 * row type and the resource path under CampWar. Each row holds nine integer columns: Max and Min,
 * overriding RankBonusConfig members, then a bonus type and three bonus id and count pairs. Every
 * getter calls Initialize first, so the first read fills all columns through QueryInt. The
 * category is published through static Instance after EndInit.
 */
using System;
using System.Xml.Serialization;
using NLog;
using ETModel;


namespace ETHotfix
{
	[ConfigAttribute(ETModel.ConfigType.Category)]
	public class CampWarAttackRankRewardConfigCategory : RankBonusConfigCategory
	{
		/// <summary>
		/// Null until EndInit runs. If several category objects run EndInit, the last one wins.
		/// </summary>
		public static CampWarAttackRankRewardConfigCategory Instance;
		public override Type ConfigType
		{
			 get { return typeof(CampWarAttackRankRewardConfig); }
		}

		public override string ConfigFile
		{
			 get { return "CampWar/CampWarAttackRankRewardConfig"; }
		}

		/// <summary>
		/// Instance is assigned only after base.EndInit, so it never exposes a category whose base
		/// end-of-load step is unfinished.
		/// </summary>
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class CampWarAttackRankRewardConfig : RankBonusConfig
	{
		protected int m_Max;
		protected int m_Min;
		protected int m_BonusType1;
		protected int m_BonusId1;
		protected int m_BonusNum1;
		protected int m_BonusId2;
		protected int m_BonusNum2;
		protected int m_BonusId3;
		protected int m_BonusNum3;

		public override int Max
		{
			get { Initialize(); return m_Max; }
			protected set { m_Max = value; }
		}
		  
		public override int Min
		{
			get { Initialize(); return m_Min; }
			protected set { m_Min = value; }
		}
		  
		/// <summary>
		/// Only the first bonus slot has a type column. Slots 2 and 3 carry just an id and a count.
		/// </summary>
		public int BonusType1
		{
			get { Initialize(); return m_BonusType1; }
			protected set { m_BonusType1 = value; }
		}
		  
		public int BonusId1
		{
			get { Initialize(); return m_BonusId1; }
			protected set { m_BonusId1 = value; }
		}
		  
		public int BonusNum1
		{
			get { Initialize(); return m_BonusNum1; }
			protected set { m_BonusNum1 = value; }
		}
		  
		public int BonusId2
		{
			get { Initialize(); return m_BonusId2; }
			protected set { m_BonusId2 = value; }
		}
		  
		public int BonusNum2
		{
			get { Initialize(); return m_BonusNum2; }
			protected set { m_BonusNum2 = value; }
		}
		  
		public int BonusId3
		{
			get { Initialize(); return m_BonusId3; }
			protected set { m_BonusId3 = value; }
		}
		  
		public int BonusNum3
		{
			get { Initialize(); return m_BonusNum3; }
			protected set { m_BonusNum3 = value; }
		}

		public CampWarAttackRankRewardConfig()
		{
			m_HasBonus = true;
		}

		 public override bool Initialize()
		{
			// Once m_Initialized is true, this returns false and re-reads nothing.
			if (m_Initialized) { return false; }

			// The setters write fields directly without calling Initialize, so this loading cannot
			// recurse.
			Max = QueryInt("Max");
			Min = QueryInt("Min");
			BonusType1 = QueryInt("BonusType1");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			BonusId2 = QueryInt("BonusId2");
			BonusNum2 = QueryInt("BonusNum2");
			BonusId3 = QueryInt("BonusId3");
			BonusNum3 = QueryInt("BonusNum3");
			return base.Initialize();
		}
	}
}
