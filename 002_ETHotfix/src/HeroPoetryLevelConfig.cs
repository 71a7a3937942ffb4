/*
 * Holds one row of the HeroPoetryLevelConfig table, read lazily: every property getter calls
 * Initialize. On its first run Initialize copies each named column through QueryInt into the
 * protected fields and then defers to base.Initialize; later runs return false once m_Initialized
 * is true. IsCanBattle combines these ids with the category's per-chapter lists and the player's
 * clearance bits to decide whether a level may be fought.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
	public class HeroPoetryLevelConfig : IConfig
	{
		protected int m_MaxId;
		protected int m_ChapterId;
		protected int m_LevelId;
		protected int m_BattleId;
		protected int m_PlotId1;
		protected int m_PlotId2;
		protected int m_Map;
		protected int m_BonusId1;
		protected int m_BonusNum1;
		protected int m_BonusId2;
		protected int m_BonusNum2;

		public HeroPoetryLevelConfig()
		{
			// Sets the base flag m_HasBonus to true for this table; HeroRankConfig sets the same
			// flag to false.
			m_HasBonus = true;
		}

		/// <summary>
		/// Gates levels on progress: level 2 onward needs the previous level id cleared, and level
		/// 1 of chapter 2 onward needs the last listed level of the previous chapter cleared. Level
		/// 1 of chapter 1 returns true only while its own clearance bit is unset.
		/// </summary>
		public bool IsCanBattle(Player player)
		{
			if (LevelId == 1)
			{
				if (ChapterId == 1)
				{
					return !player.HeroPoetryInfo.CheckClearanceBit(MaxId, ChapterId, LevelId);
				}

				// "Last" means the final entry in the category's list, which follows the order
				// rows were added, not a sort by LevelId; an empty previous chapter blocks the
				// level.
				List<HeroPoetryLevelConfig> lst = HeroPoetryLevelConfigCategory.Instance.GetConfigs(MaxId, ChapterId - 1);
				if (lst.Count == 0)
				{
					return false;
				}
				return player.HeroPoetryInfo.CheckClearanceBit(MaxId, ChapterId - 1, lst[lst.Count - 1].LevelId);
			}
			return player.HeroPoetryInfo.CheckClearanceBit(MaxId, ChapterId, LevelId - 1);
		}

		public override bool Initialize()
		{
			if (m_Initialized == true)
			{
				return false;
			}
			MaxId = QueryInt("MaxId");
			ChapterId = QueryInt("ChapterId");
			LevelId = QueryInt("LevelId");
			BattleId = QueryInt("BattleId");
			PlotId1 = QueryInt("PlotId1");
			PlotId2 = QueryInt("PlotId2");
			Map = QueryInt("Map");
			BonusId1 = QueryInt("BonusId1");
			BonusNum1 = QueryInt("BonusNum1");
			BonusId2 = QueryInt("BonusId2");
			BonusNum2 = QueryInt("BonusNum2");
			return base.Initialize();
		}

		public int MaxId
		{
			get
			{
				Initialize();
				return this.m_MaxId;
			}
			protected set
			{
				this.m_MaxId = value;
			}
		}

		public int ChapterId
		{
			get
			{
				Initialize();
				return this.m_ChapterId;
			}
			protected set
			{
				this.m_ChapterId = value;
			}
		}

		public int LevelId
		{
			get
			{
				Initialize();
				return this.m_LevelId;
			}
			protected set
			{
				this.m_LevelId = value;
			}
		}

		public int BattleId
		{
			get
			{
				Initialize();
				return this.m_BattleId;
			}
			protected set
			{
				this.m_BattleId = value;
			}
		}

		public int PlotId1
		{
			get
			{
				Initialize();
				return this.m_PlotId1;
			}
			protected set
			{
				this.m_PlotId1 = value;
			}
		}

		public int PlotId2
		{
			get
			{
				Initialize();
				return this.m_PlotId2;
			}
			protected set
			{
				this.m_PlotId2 = value;
			}
		}

		public int Map
		{
			get
			{
				Initialize();
				return this.m_Map;
			}
			protected set
			{
				this.m_Map = value;
			}
		}

		public int BonusId1
		{
			get
			{
				Initialize();
				return this.m_BonusId1;
			}
			protected set
			{
				this.m_BonusId1 = value;
			}
		}

		public int BonusNum1
		{
			get
			{
				Initialize();
				return this.m_BonusNum1;
			}
			protected set
			{
				this.m_BonusNum1 = value;
			}
		}

		public int BonusId2
		{
			get
			{
				Initialize();
				return this.m_BonusId2;
			}
			protected set
			{
				this.m_BonusId2 = value;
			}
		}

		public int BonusNum2
		{
			get
			{
				Initialize();
				return this.m_BonusNum2;
			}
			protected set
			{
				this.m_BonusNum2 = value;
			}
		}
	}
}
