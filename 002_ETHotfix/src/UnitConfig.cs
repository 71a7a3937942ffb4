using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One unit row.
	/// </summary>
	public partial class UnitConfig : IConfig
	{
		protected UnitType m_UnitType;
		protected int m_Quality;
		protected UnitForce m_Force;
		protected bool m_Disable;
		protected long m_OpenTime;
		protected UnitRace m_UnitRace;
		protected MonsterType m_MonsterType;
		protected UnitJob m_UnitJob;
		protected ExQuality m_ExQuality;
		protected bool m_Atlas;
		protected bool m_IsClose;
		protected int m_UnitSite;
		protected int m_PowerSort;
		protected string m_Model;
		protected DData m_Other;

		public bool Disable { get { Initialize(); return m_Disable; } protected set { m_Disable = value; } }
		public UnitRace UnitRace { get { Initialize(); return m_UnitRace; } protected set { m_UnitRace = value; } }
		public MonsterType MonsterType { get { Initialize(); return m_MonsterType; } protected set { m_MonsterType = value; } }
		public UnitJob UnitJob { get { Initialize(); return m_UnitJob; } protected set { m_UnitJob = value; } }
		public ExQuality ExQuality { get { Initialize(); return m_ExQuality; } protected set { m_ExQuality = value; } }
		/// <summary>
		/// Shown in the monster atlas.
		/// </summary>
		public bool Atlas { get { Initialize(); return m_Atlas; } protected set { m_Atlas = value; } }
		/// <summary>
		/// A close (melee) unit; the others attack from afar.
		/// </summary>
		public bool IsClose { get { Initialize(); return m_IsClose; } protected set { m_IsClose = value; } }
		/// <summary>
		/// The site the unit stands on: 2 is air, the others land.
		/// </summary>
		public int UnitSite { get { Initialize(); return m_UnitSite; } protected set { m_UnitSite = value; } }
		public int PowerSort { get { Initialize(); return m_PowerSort; } protected set { m_PowerSort = value; } }
		public string Model { get { Initialize(); return m_Model; } protected set { m_Model = value; } }
		/// <summary>
		/// The row's free-form settings (PartNewIcon, ...), never null.
		/// </summary>
		public DData Other { get { Initialize(); return m_Other; } protected set { m_Other = value; } }

		public bool IsHero => UnitType.IsHero();
		public bool IsSummon => UnitType == UnitType.Summon;
		/// <summary>
		/// Turrets, armors and amplifiers: the units built into a castle.
		/// </summary>
		public bool IsComponent => UnitType == UnitType.Turret || UnitType == UnitType.Armor || UnitType == UnitType.Amplifier;

		/// <summary>
		/// Not open yet: the row names an open time still to come.
		/// </summary>
		public bool IsTimeDisable()
		{
			Initialize();
			return m_OpenTime > 0 && DateMgr.Game.Now < m_OpenTime;
		}

		public UnitType UnitType
		{
			get
			{
				Initialize();
				return this.m_UnitType;
			}
			protected set
			{
				this.m_UnitType = value;
			}
		}

		public int Quality
		{
			get
			{
				Initialize();
				return this.m_Quality;
			}
			protected set
			{
				this.m_Quality = value;
			}
		}

		/// <summary>
		/// The unit's force; a unit that names none is Common.
		/// </summary>
		public UnitForce GetUnitForce()
		{
			Initialize();
			return this.m_Force == 0 ? UnitForce.Common : this.m_Force;
		}

		public override bool Initialize()
		{
			if (this.m_Initialized)
			{
				return false;
			}
			this.UnitType = this.QueryEnum<UnitType>("UnitType");
			this.Quality = this.QueryInt("Quality");
			this.m_Force = this.QueryEnum<UnitForce>("Force");
			this.Disable = this.QueryBoolean("Disable");
			this.m_OpenTime = this.QueryLong("OpenTime");
			this.UnitRace = this.QueryEnum<UnitRace>("UnitRace");
			this.MonsterType = this.QueryEnum<MonsterType>("MonsterType");
			this.UnitJob = this.QueryEnum<UnitJob>("UnitJob");
			this.ExQuality = this.QueryEnum<ExQuality>("ExQuality");
			this.Atlas = this.QueryBoolean("Atlas");
			this.IsClose = this.QueryBoolean("IsClose");
			this.UnitSite = this.QueryInt("UnitSite");
			this.PowerSort = this.QueryInt("PowerSort");
			this.Model = this.QueryString("Model");
			this.Other = this.QueryDataS("Other");
			return base.Initialize();
		}
	}
}
