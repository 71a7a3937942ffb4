/*
 * Loads the enemy entries that LevelConfig.Detail refers to by id. Each row overrides the
 * TroopsConfig properties, so code written against TroopsConfig gets this row's values. Every
 * getter first runs Initialize, which reads all twelve columns once. RandomLength is the one
 * column added here rather than overridden. The category is reached through its static Instance
 * after loading ends.
 */
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class LevelDetailConfigCategory : ACategory<LevelDetailConfig>
	{
		public static LevelDetailConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			// Instance becomes non-null only after base.EndInit returns.
			Instance = this;
		}
	}

	/// <summary>
	/// One enemy entry of a level (a unit, or with IsTeam a TeamConfig row): how many, their level,
	/// the spawn delays, the rows (BirthPos) and the site they are born on.
	/// </summary>
	public class LevelDetailConfig : TroopsConfig
	{
		protected int m_Wave;
		protected int m_UnitID;
		protected int m_Num;
		protected int m_Level;
		protected int m_ShowLv;
		protected bool m_IsTeam;
		protected float[] m_Delay;
		protected DData m_Other;
		protected int[] m_BirthPos;
		protected int m_Site;
		protected int m_BirthType;
		protected int m_RandomLength;

		public override int Wave { get { Initialize(); return m_Wave; } protected set { m_Wave = value; } }
		/// <summary>
		/// When IsTeam is set, this holds a TeamConfig id rather than a unit id, as
		/// LevelHelper.GetLevelTeam reads it.
		/// </summary>
		public override int UnitID { get { Initialize(); return m_UnitID; } protected set { m_UnitID = value; } }
		public override int Num { get { Initialize(); return m_Num; } protected set { m_Num = value; } }
		/// <summary>
		/// For a team entry, this is the level at which BattleHelper.ExchangeDb builds its slots.
		/// </summary>
		public override int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		public override int ShowLv { get { Initialize(); return m_ShowLv; } protected set { m_ShowLv = value; } }
		public override bool IsTeam { get { Initialize(); return m_IsTeam; } protected set { m_IsTeam = value; } }
		public override float[] Delay { get { Initialize(); return m_Delay; } protected set { m_Delay = value; } }
		public override DData Other { get { Initialize(); return m_Other; } protected set { m_Other = value; } }
		// 出生行
		public override int[] BirthPos { get { Initialize(); return m_BirthPos; } protected set { m_BirthPos = value; } }
		// 1 地面 2 空中
		public override int Site { get { Initialize(); return m_Site; } protected set { m_Site = value; } }
		public override int BirthType { get { Initialize(); return m_BirthType; } protected set { m_BirthType = value; } }
		// 随机出生间隔（秒）
		public int RandomLength { get { Initialize(); return m_RandomLength; } protected set { m_RandomLength = value; } }

		public override bool Initialize()
		{
			if (this.m_Initialized)
			{
				return false;
			}
			// Each column is assigned through its setter, which skips Initialize, so filling the
			// row cannot loop back into this method.
			this.Wave = this.QueryInt("Wave");
			this.UnitID = this.QueryInt("UnitID");
			this.Num = this.QueryInt("Num");
			this.Level = this.QueryInt("Level");
			this.ShowLv = this.QueryInt("ShowLv");
			this.IsTeam = this.QueryBoolean("IsTeam");
			// Delay and BirthPos come from array columns, so one entry can carry several delays or
			// several birth rows.
			this.Delay = this.QueryFloatArrayS("Delay");
			this.Other = this.QueryDataS("Other");
			this.BirthPos = this.QueryIntArrayS("BirthPos");
			this.Site = this.QueryInt("Site");
			this.BirthType = this.QueryInt("BirthType");
			this.RandomLength = this.QueryInt("RandomLength");
			return base.Initialize();
		}
	}
}
