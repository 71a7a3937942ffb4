/*
 * Indexes the drone level table by drone, so callers can find a drone's level bands. OnInitialized
 * groups every row by DroneId into m_Drones. GetConfig and GetMaxLevel both read through
 * GetConfigs, so a drone with no rows gives them an empty band list. Each row loads its columns
 * lazily on first property access: the costs of a level, a slot and a break, the score each adds,
 * and the level, slot and break stats as Fix64.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class DroneLevelConfigCategory : ACategory<DroneLevelConfig>
	{
		public static DroneLevelConfigCategory Instance;

		/// <summary>
		/// Per-drone band lists keyed by DroneId. The map is empty until OnInitialized fills it, so
		/// any lookup before then finds no bands.
		/// </summary>
		private readonly Dictionary<int, List<DroneLevelConfig>> m_Drones = new Dictionary<int, List<DroneLevelConfig>>();

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			// Cleared first so that a second OnInitialized rebuilds the index instead of appending
			// every row again.
			m_Drones.Clear();
			foreach (DroneLevelConfig config in dict.Values)
			{
				// Reading config.DroneId runs that row's Initialize, so building the index also
				// loads every row's columns.
				if (!m_Drones.TryGetValue(config.DroneId, out List<DroneLevelConfig> bands))
				{
					bands = new List<DroneLevelConfig>();
					m_Drones.Add(config.DroneId, bands);
				}
				bands.Add(config);
			}
		}

		/// <summary>
		/// The level bands of a drone (empty for a drone without bands).
		/// </summary>
		public List<DroneLevelConfig> GetConfigs(int droneId)
		{
			// A hit returns the stored list itself, so a caller that changes it also changes the
			// index. A miss returns a new empty list on each call.
			return m_Drones.TryGetValue(droneId, out List<DroneLevelConfig> bands) ? bands : new List<DroneLevelConfig>();
		}

		/// <summary>
		/// The band that holds a level (Min to Max), or null.
		/// </summary>
		public DroneLevelConfig GetConfig(int droneId, int level)
		{
			// Both bounds are inclusive, and the first band in list order wins. Example: with
			// bands 1–10 and 11–20, level 10 gives the first band and level 21 gives null.
			return GetConfigs(droneId).Find(c => c.Min <= level && level <= c.Max);
		}

		/// <summary>
		/// A drone's highest level (0 without bands).
		/// </summary>
		public int GetMaxLevel(int droneId)
		{
			// Starts at 0, so a drone with no bands, or whose bands all end at or below 0, reports
			// 0. Example: bands ending at 10 and 20 give 20.
			int max = 0;
			foreach (DroneLevelConfig config in GetConfigs(droneId))
			{
				if (config.Max > max)
					max = config.Max;
			}
			return max;
		}
	}

	/// <summary>
	/// One level band (Min to Max) of a drone: its break index, the costs of a level, a slot and a
	/// break, and the stats and score it adds per level and once broken.
	/// </summary>
	public class DroneLevelConfig : IConfig
	{
		protected int m_DroneId;
		protected int m_Index;
		protected int m_Min;
		protected int m_Max;
		protected int m_LevelCost;
		protected int m_LevelGold;
		protected int m_SlotCost;
		protected int m_BreakCost;
		protected int m_BreakGold;
		protected int m_LevelScore;
		protected int m_BreakScore;
		protected Fix64 m_Atk;
		protected Fix64 m_Hp;
		protected Fix64 m_Def;
		protected Fix64 m_Res;
		protected Fix64 m_SlotAtk;
		protected Fix64 m_SlotHp;
		protected Fix64 m_SlotDef;
		protected Fix64 m_SlotRes;
		protected Fix64 m_BreakAtk;
		protected Fix64 m_BreakHp;
		protected Fix64 m_BreakDef;
		protected Fix64 m_BreakRes;

		// 无人机 Id（列名为推测）
		public int DroneId { get { Initialize(); return m_DroneId; } protected set { m_DroneId = value; } }
		public int Index { get { Initialize(); return m_Index; } protected set { m_Index = value; } }
		public int Min { get { Initialize(); return m_Min; } protected set { m_Min = value; } }
		public int Max { get { Initialize(); return m_Max; } protected set { m_Max = value; } }
		// 升级、槽位、突破消耗（道具 1181 与金币）
		public int LevelCost { get { Initialize(); return m_LevelCost; } protected set { m_LevelCost = value; } }
		public int LevelGold { get { Initialize(); return m_LevelGold; } protected set { m_LevelGold = value; } }
		public int SlotCost { get { Initialize(); return m_SlotCost; } protected set { m_SlotCost = value; } }
		public int BreakCost { get { Initialize(); return m_BreakCost; } protected set { m_BreakCost = value; } }
		public int BreakGold { get { Initialize(); return m_BreakGold; } protected set { m_BreakGold = value; } }
		public int LevelScore { get { Initialize(); return m_LevelScore; } protected set { m_LevelScore = value; } }
		public int BreakScore { get { Initialize(); return m_BreakScore; } protected set { m_BreakScore = value; } }
		public Fix64 Atk { get { Initialize(); return m_Atk; } protected set { m_Atk = value; } }
		public Fix64 Hp { get { Initialize(); return m_Hp; } protected set { m_Hp = value; } }
		public Fix64 Def { get { Initialize(); return m_Def; } protected set { m_Def = value; } }
		public Fix64 Res { get { Initialize(); return m_Res; } protected set { m_Res = value; } }
		public Fix64 SlotAtk { get { Initialize(); return m_SlotAtk; } protected set { m_SlotAtk = value; } }
		public Fix64 SlotHp { get { Initialize(); return m_SlotHp; } protected set { m_SlotHp = value; } }
		public Fix64 SlotDef { get { Initialize(); return m_SlotDef; } protected set { m_SlotDef = value; } }
		public Fix64 SlotRes { get { Initialize(); return m_SlotRes; } protected set { m_SlotRes = value; } }
		public Fix64 BreakAtk { get { Initialize(); return m_BreakAtk; } protected set { m_BreakAtk = value; } }
		public Fix64 BreakHp { get { Initialize(); return m_BreakHp; } protected set { m_BreakHp = value; } }
		public Fix64 BreakDef { get { Initialize(); return m_BreakDef; } protected set { m_BreakDef = value; } }
		public Fix64 BreakRes { get { Initialize(); return m_BreakRes; } protected set { m_BreakRes = value; } }

		public override bool Initialize()
		{
			// Returns false without rereading once m_Initialized is set. The setters write the
			// fields directly, so these assignments do not re-enter Initialize.
			if (m_Initialized)
				return false;
			DroneId = QueryInt("DroneId");
			Index = QueryInt("Index");
			Min = QueryInt("Min");
			Max = QueryInt("Max");
			LevelCost = QueryInt("LevelCost");
			LevelGold = QueryInt("LevelGold");
			SlotCost = QueryInt("SlotCost");
			BreakCost = QueryInt("BreakCost");
			BreakGold = QueryInt("BreakGold");
			LevelScore = QueryInt("LevelScore");
			BreakScore = QueryInt("BreakScore");
			// The twelve stat columns are read as Fix64, four each for level, slot and break. The
			// eleven columns above are ints.
			Atk = QueryFix64("Atk");
			Hp = QueryFix64("Hp");
			Def = QueryFix64("Def");
			Res = QueryFix64("Res");
			SlotAtk = QueryFix64("SlotAtk");
			SlotHp = QueryFix64("SlotHp");
			SlotDef = QueryFix64("SlotDef");
			SlotRes = QueryFix64("SlotRes");
			BreakAtk = QueryFix64("BreakAtk");
			BreakHp = QueryFix64("BreakHp");
			BreakDef = QueryFix64("BreakDef");
			BreakRes = QueryFix64("BreakRes");
			return base.Initialize();
		}
	}
}
