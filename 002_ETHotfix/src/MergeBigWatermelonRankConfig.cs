/*
 * Pairs a rank-reward category for the merge game with its row type. The category names
 * MergeBigWatermelonRankConfig and its path, and publishes itself in Instance after base.EndInit.
 * Each row lazily loads Group, Max, Min and five id/count reward slots, thirteen integers in all.
 * Group, Max and Min override members of RankBonusConfig, while the reward slots are declared only
 * on this row type.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class MergeBigWatermelonRankConfigCategory : RankGroupBonusConfigCategory
	{
		/// <summary>
		/// Typed static handle hiding the inherited one. It is null before EndInit.
		/// </summary>
		public new static MergeBigWatermelonRankConfigCategory Instance;

		public override Type ConfigType => typeof(MergeBigWatermelonRankConfig);

		public override string ConfigFile => "Theme/MergeBigWatermelonRankConfig";

		public override void EndInit()
		{
			base.EndInit();
			// Published only after the base rank category has finished its own EndInit.
			Instance = this;
		}
	}

	public class MergeBigWatermelonRankConfig : RankBonusConfig
	{
		protected int m_Group;

		/// <summary>
		/// Max and Min are read independently, and nothing here checks that Min does not exceed
		/// Max.
		/// </summary>
		protected int m_Max;

		protected int m_Min;

		/// <summary>
		/// Five reward slots, from BonusId1/BonusNum1 through BonusId5/BonusNum5.
		/// </summary>
		protected int m_BonusId1;

		protected int m_BonusNum1;

		protected int m_BonusId2;

		protected int m_BonusNum2;

		protected int m_BonusId3;

		protected int m_BonusNum3;

		protected int m_BonusId4;

		protected int m_BonusNum4;

		protected int m_BonusId5;

		protected int m_BonusNum5;

		public override int Group
		{
			get
			{
				// The first property read loads all thirteen columns at once.
				Initialize();
				return m_Group;
			}
			protected set
			{
				m_Group = value;
			}
		}

		public override int Max
		{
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

		public int BonusId1
		{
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

		public int BonusId5
		{
			get
			{
				Initialize();
				return m_BonusId5;
			}
			protected set
			{
				m_BonusId5 = value;
			}
		}

		public int BonusNum5
		{
			get
			{
				Initialize();
				return m_BonusNum5;
			}
			protected set
			{
				m_BonusNum5 = value;
			}
		}

		public MergeBigWatermelonRankConfig()
			: base()
		{
			// Set in the constructor so it precedes any lazy load.
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
			{
				// Returns false on repeat calls without reloading.
				return false;
			}
			Group = QueryInt("Group");
			// Max is read before Min, but each is an independent lookup, so their order here has
			// no effect on the values.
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
			BonusId5 = QueryInt("BonusId5");
			BonusNum5 = QueryInt("BonusNum5");
			// Runs only after every one of the thirteen fields is stored.
			return base.Initialize();
		}
	}
}
