/*
 * Holds one unit row: its type, quality, force, open time, base combat stats, attack and AI
 * settings, projectile and display values, names and draw flags. Every property getter calls
 * Initialize, which parses all the columns once into the fields. m_Force and m_OpenTime have no
 * property and are read only through GetUnitForce and IsTimeDisable, which call Initialize
 * themselves. ExDrawType and IsMiddle are never stored: GetUnitExDrawType and GetIsMiddle query
 * the row on each call. The Is members turn UnitType and the draw kind into the yes/no checks that
 * callers use.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One unit row.
	/// </summary>
	public partial class UnitConfig : IConfig
	{
		/// <summary>
		/// These backing fields are set by Initialize, and the getters below return them only after
		/// calling it.
		/// </summary>
		protected UnitType m_UnitType;
		/// <summary>
		/// Quality is kept as an int; GetUnitQuality casts it to the Quality enum on each call.
		/// </summary>
		protected int m_Quality;
		protected UnitForce m_Force;
		protected bool m_Disable;
		/// <summary>
		/// IsTimeDisable compares this with DateMgr.Game.Now; a value of 0 or less means the unit
		/// has no open time.
		/// </summary>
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
		protected Fix64 m_Hp;
		protected Fix64 m_Atn;
		protected Fix64 m_Def;
		protected Fix64 m_Int;
		protected Fix64 m_Res;
		protected Fix64 m_Speed;
		protected Fix64 m_AtkSpeed;
		protected Fix64 m_AtkCount;
		protected Fix64 m_AtkWave;
		protected Fix64 m_AtkArea;
		protected Fix64 m_SputArea;
		protected Fix64 m_SputDamage;
		protected Fix64 m_HitSputArea;
		protected Fix64 m_HitSputDamage;
		protected Fix64 m_HitValue;
		protected Fix64 m_DodgeValue;
		protected float m_Crit;
		protected float m_Block;
		protected float m_BreakBlock;
		protected Fix64 m_HarmRatio;
		protected Fix64 m_WaveTime;
		protected Fix64 m_AtkAnimTime;
		protected int m_AtkAnimCount;
		protected int m_Hatred;
		protected int m_HatredPvP;
		protected int m_Defy;
		protected int m_DefyPvP;
		protected AtkType m_AtkType;
		protected int m_UnitAtkType;
		protected UnitAttr m_UnitAttr;
		protected int m_AtkSite;
		protected int m_AtkSound;
		protected int m_UnitAI;
		protected int[] m_FloorAI;
		protected int[] m_RandomAttrs;
		protected int[] m_Skills;
		protected int m_GrowConfig;
		protected int m_Child;
		protected int m_Num;
		protected int m_MaxNum;
		protected int m_MoveType;
		protected Fix64 m_ArrowSpeed;
		protected int m_ArrowHitTime;
		protected Fix64[] m_ArrowOffset;
		protected string m_ArrowPrefab;
		protected string[] m_ArrowPrefabs;
		protected string m_FallMagic;
		protected Fix64 m_BodyWidth;
		protected float m_Scale;
		protected float m_HpOffset;
		protected bool m_HideModel;
		protected Fix3 m_HeadOffset;
		protected Fix3 m_CenterOffset;
		protected Fix3 m_HitedOffset;
		protected string m_Name;
		protected string m_Heading;
		protected string m_AnalyticsName;
		protected string m_AnalyticsHeading;
		protected int m_AnalyticsAttackSkillId;
		protected int m_Appoint;
		protected bool m_IsLimitDraw;
		protected bool m_NoNewEnemy;
		protected int m_Push;

		/// <summary>
		/// Disable is a fixed column flag. IsTimeDisable is a separate check that depends on the
		/// current time.
		/// </summary>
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

		// 战斗属性
		public Fix64 Hp { get { Initialize(); return m_Hp; } protected set { m_Hp = value; } }
		public Fix64 Atn { get { Initialize(); return m_Atn; } protected set { m_Atn = value; } }
		public Fix64 Def { get { Initialize(); return m_Def; } protected set { m_Def = value; } }
		public Fix64 Int { get { Initialize(); return m_Int; } protected set { m_Int = value; } }
		public Fix64 Res { get { Initialize(); return m_Res; } protected set { m_Res = value; } }
		public Fix64 Speed { get { Initialize(); return m_Speed; } protected set { m_Speed = value; } }
		public Fix64 AtkSpeed { get { Initialize(); return m_AtkSpeed; } protected set { m_AtkSpeed = value; } }
		public Fix64 AtkCount { get { Initialize(); return m_AtkCount; } protected set { m_AtkCount = value; } }
		public Fix64 AtkWave { get { Initialize(); return m_AtkWave; } protected set { m_AtkWave = value; } }
		public Fix64 AtkArea { get { Initialize(); return m_AtkArea; } protected set { m_AtkArea = value; } }
		public Fix64 SputArea { get { Initialize(); return m_SputArea; } protected set { m_SputArea = value; } }
		public Fix64 SputDamage { get { Initialize(); return m_SputDamage; } protected set { m_SputDamage = value; } }
		public Fix64 HitSputArea { get { Initialize(); return m_HitSputArea; } protected set { m_HitSputArea = value; } }
		public Fix64 HitSputDamage { get { Initialize(); return m_HitSputDamage; } protected set { m_HitSputDamage = value; } }
		public Fix64 HitValue { get { Initialize(); return m_HitValue; } protected set { m_HitValue = value; } }
		public Fix64 DodgeValue { get { Initialize(); return m_DodgeValue; } protected set { m_DodgeValue = value; } }
		// 暴击、格挡、破格挡（百分数）
		public float Crit { get { Initialize(); return m_Crit; } protected set { m_Crit = value; } }
		public float Block { get { Initialize(); return m_Block; } protected set { m_Block = value; } }
		public float BreakBlock { get { Initialize(); return m_BreakBlock; } protected set { m_BreakBlock = value; } }
		public Fix64 HarmRatio { get { Initialize(); return m_HarmRatio; } protected set { m_HarmRatio = value; } }
		public Fix64 WaveTime { get { Initialize(); return m_WaveTime; } protected set { m_WaveTime = value; } }
		public Fix64 AtkAnimTime { get { Initialize(); return m_AtkAnimTime; } protected set { m_AtkAnimTime = value; } }
		public int AtkAnimCount { get { Initialize(); return m_AtkAnimCount; } protected set { m_AtkAnimCount = value; } }
		// 仇恨、抗性，PvP另配（类型为推测）
		public int Hatred { get { Initialize(); return m_Hatred; } protected set { m_Hatred = value; } }
		public int HatredPvP { get { Initialize(); return m_HatredPvP; } protected set { m_HatredPvP = value; } }
		public int Defy { get { Initialize(); return m_Defy; } protected set { m_Defy = value; } }
		public int DefyPvP { get { Initialize(); return m_DefyPvP; } protected set { m_DefyPvP = value; } }
		// 攻击方式
		public AtkType AtkType { get { Initialize(); return m_AtkType; } protected set { m_AtkType = value; } }
		/// <summary>
		/// UnitAtkType is a plain int, separate from the AtkType enum above.
		/// </summary>
		public int UnitAtkType { get { Initialize(); return m_UnitAtkType; } protected set { m_UnitAtkType = value; } }
		public UnitAttr UnitAttr { get { Initialize(); return m_UnitAttr; } protected set { m_UnitAttr = value; } }
		public int AtkSite { get { Initialize(); return m_AtkSite; } protected set { m_AtkSite = value; } }
		public int AtkSound { get { Initialize(); return m_AtkSound; } protected set { m_AtkSound = value; } }
		/// <summary>
		/// This is stored as a raw int. Inside this class, the simple name UnitAI in an expression
		/// means this int property, so the UnitAI enum must be written with its namespace here, for
		/// example ETHotfix.UnitAI.Boss.
		/// </summary>
		public int UnitAI { get { Initialize(); return m_UnitAI; } protected set { m_UnitAI = value; } }
		public int[] FloorAI { get { Initialize(); return m_FloorAI; } protected set { m_FloorAI = value; } }
		public int[] RandomAttrs { get { Initialize(); return m_RandomAttrs; } protected set { m_RandomAttrs = value; } }
		public int[] Skills { get { Initialize(); return m_Skills; } protected set { m_Skills = value; } }
		public int GrowConfig { get { Initialize(); return m_GrowConfig; } protected set { m_GrowConfig = value; } }
		public int Child { get { Initialize(); return m_Child; } protected set { m_Child = value; } }
		public int Num { get { Initialize(); return m_Num; } protected set { m_Num = value; } }
		public int MaxNum { get { Initialize(); return m_MaxNum; } protected set { m_MaxNum = value; } }
		// 弹道与表现
		public int MoveType { get { Initialize(); return m_MoveType; } protected set { m_MoveType = value; } }
		/// <summary>
		/// Projectile values are parsed once with the rest. ArrowPrefab (one string) and
		/// ArrowPrefabs (a string array) are separate columns.
		/// </summary>
		public Fix64 ArrowSpeed { get { Initialize(); return m_ArrowSpeed; } protected set { m_ArrowSpeed = value; } }
		public int ArrowHitTime { get { Initialize(); return m_ArrowHitTime; } protected set { m_ArrowHitTime = value; } }
		public Fix64[] ArrowOffset { get { Initialize(); return m_ArrowOffset; } protected set { m_ArrowOffset = value; } }
		public string ArrowPrefab { get { Initialize(); return m_ArrowPrefab; } protected set { m_ArrowPrefab = value; } }
		public string[] ArrowPrefabs { get { Initialize(); return m_ArrowPrefabs; } protected set { m_ArrowPrefabs = value; } }
		public string FallMagic { get { Initialize(); return m_FallMagic; } protected set { m_FallMagic = value; } }
		public Fix64 BodyWidth { get { Initialize(); return m_BodyWidth; } protected set { m_BodyWidth = value; } }
		public float Scale { get { Initialize(); return m_Scale; } protected set { m_Scale = value; } }
		public float HpOffset { get { Initialize(); return m_HpOffset; } protected set { m_HpOffset = value; } }
		public bool HideModel { get { Initialize(); return m_HideModel; } protected set { m_HideModel = value; } }
		public Fix3 HeadOffset { get { Initialize(); return m_HeadOffset; } protected set { m_HeadOffset = value; } }
		public Fix3 CenterOffset { get { Initialize(); return m_CenterOffset; } protected set { m_CenterOffset = value; } }
		public Fix3 HitedOffset { get { Initialize(); return m_HitedOffset; } protected set { m_HitedOffset = value; } }
		// 名称、称号与统计用名称
		public string Name { get { Initialize(); return m_Name; } protected set { m_Name = value; } }
		public string Heading { get { Initialize(); return m_Heading; } protected set { m_Heading = value; } }
		public string AnalyticsName { get { Initialize(); return m_AnalyticsName; } protected set { m_AnalyticsName = value; } }
		public string AnalyticsHeading { get { Initialize(); return m_AnalyticsHeading; } protected set { m_AnalyticsHeading = value; } }
		public int AnalyticsAttackSkillId { get { Initialize(); return m_AnalyticsAttackSkillId; } protected set { m_AnalyticsAttackSkillId = value; } }
		// 其他
		public int Appoint { get { Initialize(); return m_Appoint; } protected set { m_Appoint = value; } }
		public bool IsLimitDraw { get { Initialize(); return m_IsLimitDraw; } protected set { m_IsLimitDraw = value; } }
		public bool NoNewEnemy { get { Initialize(); return m_NoNewEnemy; } protected set { m_NoNewEnemy = value; } }
		public int Push { get { Initialize(); return m_Push; } protected set { m_Push = value; } }

		/// <summary>
		/// IsCastle, IsHero, IsSummon and IsComponent all read UnitType, so each one triggers
		/// Initialize like any other getter.
		/// </summary>
		public bool IsCastle => UnitType == UnitType.Castle;

		/// <summary>
		/// The base value of a stat by its property name ("Hp", "Atn", ...), as UnitGrowConfig
		/// maps its growth; other names give zero.
		/// </summary>
		public Fix64 GetValue(string type)
		{
			// Only these seven names map to a stat, and the match is exact and case-sensitive. So
			// GetValue("Speed") or GetValue("hp") gives Fix64.zero even though the row has a Speed
			// and an Hp.
			switch (type)
			{
				case "Hp": return Hp;
				case "Atn": return Atn;
				case "Int": return Int;
				case "Def": return Def;
				case "Res": return Res;
				case "HitValue": return HitValue;
				case "DodgeValue": return DodgeValue;
				default: return Fix64.zero;
			}
		}

		public Quality GetUnitQuality()
		{
			// The cast names the Quality type while its operand is the int Quality property. In a
			// type position C# looks up only types, so the two names do not clash. An int that is
			// not one of the enum's members is still cast, without a check.
			return (Quality)Quality;
		}

		/// <summary>
		/// IsHero defers to the UnitType extension, unlike the direct comparisons beside it.
		/// </summary>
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
			// Initialize is needed here because the method reads the bare field m_OpenTime, which
			// has no getter to trigger parsing.
			Initialize();
			// For example, an OpenTime of 0 never disables the unit. An OpenTime later than Now
			// disables it until Now reaches that time, and when Now equals it the unit is already
			// open.
			return m_OpenTime > 0 && DateMgr.Game.Now < m_OpenTime;
		}

		/// <summary>
		/// UnitType and Quality follow the same lazy pattern as the one-line properties, only
		/// written out in full.
		/// </summary>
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
			// Initialize runs first because m_Force is a bare field. A parsed 0 compares equal to
			// the enum's zero and yields Common; any other value is returned as parsed.
			return this.m_Force == 0 ? UnitForce.Common : this.m_Force;
		}

		/// <summary>
		/// The unit's extra draw kind (column ExDrawType; the column name is guessed from the callers).
		/// </summary>
		public ExDrawType GetUnitExDrawType()
		{
			// The result is not cached: each call runs QueryEnum on the row again, so IsSS, IsSSS
			// and IsMatchExDrawType each parse the column once per call.
			return QueryEnum<ExDrawType>("ExDrawType");
		}

		public bool IsSS()
		{
			// This is an exact match, so an SSS unit is not counted as SS here.
			return GetUnitExDrawType() == ExDrawType.SS;
		}

		public bool IsSSS()
		{
			return GetUnitExDrawType() == ExDrawType.SSS;
		}

		/// <summary>
		/// A draw of kind All takes every unit; any other kind only the units of that kind.
		/// </summary>
		public bool IsMatchExDrawType(ExDrawType exDrawType)
		{
			// For example, a draw of kind SS matches only SS units. A draw of kind All matches
			// every unit, whatever kind the unit holds.
			return exDrawType == ExDrawType.All || GetUnitExDrawType() == exDrawType;
		}

		/// <summary>
		/// The unit stands on the middle line of its site (column IsMiddle; the column name is guessed
		/// from the callers).
		/// </summary>
		public bool GetIsMiddle()
		{
			// Read fresh on each call, like GetUnitExDrawType; Initialize does not store it.
			return QueryBoolean("IsMiddle");
		}

		public override bool Initialize()
		{
			// Returns false at once when the row is already parsed, so the getter calls cost only
			// this check.
			if (this.m_Initialized)
			{
				return false;
			}
			// Fields are written through their setters, or directly for m_Force and m_OpenTime,
			// which have no setter. They are never written through a getter, because every getter
			// calls Initialize.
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
			// These are the base stats; GetValue returns seven of these column values by name.
			Hp = QueryFix64("Hp");
			Atn = QueryFix64("Atn");
			Def = QueryFix64("Def");
			Int = QueryFix64("Int");
			Res = QueryFix64("Res");
			Speed = QueryFix64("Speed");
			AtkSpeed = QueryFix64("AtkSpeed");
			AtkCount = QueryFix64("AtkCount");
			AtkWave = QueryFix64("AtkWave");
			AtkArea = QueryFix64("AtkArea");
			SputArea = QueryFix64("SputArea");
			SputDamage = QueryFix64("SputDamage");
			HitSputArea = QueryFix64("HitSputArea");
			HitSputDamage = QueryFix64("HitSputDamage");
			HitValue = QueryFix64("HitValue");
			DodgeValue = QueryFix64("DodgeValue");
			// Crit, Block and BreakBlock use QueryFloat, so they stay float, unlike the Fix64
			// stats around them.
			Crit = QueryFloat("Crit");
			Block = QueryFloat("Block");
			BreakBlock = QueryFloat("BreakBlock");
			HarmRatio = QueryFix64("HarmRatio");
			WaveTime = QueryFix64("WaveTime");
			AtkAnimTime = QueryFix64("AtkAnimTime");
			AtkAnimCount = QueryInt("AtkAnimCount");
			Hatred = QueryInt("Hatred");
			HatredPvP = QueryInt("HatredPvP");
			Defy = QueryInt("Defy");
			DefyPvP = QueryInt("DefyPvP");
			AtkType = QueryEnum<AtkType>("AtkType");
			UnitAtkType = QueryInt("UnitAtkType");
			UnitAttr = QueryEnum<UnitAttr>("UnitAttr");
			AtkSite = QueryInt("AtkSite");
			AtkSound = QueryInt("AtkSound");
			UnitAI = QueryInt("UnitAI");
			FloorAI = QueryIntArrayS("FloorAI");
			RandomAttrs = QueryIntArrayS("RandomAttrs");
			Skills = QueryIntArrayS("Skills");
			GrowConfig = QueryInt("GrowConfig");
			Child = QueryInt("Child");
			Num = QueryInt("Num");
			MaxNum = QueryInt("MaxNum");
			MoveType = QueryInt("MoveType");
			ArrowSpeed = QueryFix64("ArrowSpeed");
			ArrowHitTime = QueryInt("ArrowHitTime");
			ArrowOffset = QueryFix64ArrayS("ArrowOffset");
			ArrowPrefab = QueryString("ArrowPrefab");
			ArrowPrefabs = QueryStringArrayS("ArrowPrefabs");
			FallMagic = QueryString("FallMagic");
			BodyWidth = QueryFix64("BodyWidth");
			Scale = QueryFloat("Scale");
			HpOffset = QueryFloat("HpOffset");
			HideModel = QueryBoolean("HideModel");
			// The three Fix3 offsets are read through m_Data with QueryFix3, not through a Query
			// helper on the row.
			HeadOffset = m_Data.QueryFix3("HeadOffset");
			CenterOffset = m_Data.QueryFix3("CenterOffset");
			HitedOffset = m_Data.QueryFix3("HitedOffset");
			Name = QueryString("Name");
			Heading = QueryString("Heading");
			AnalyticsName = QueryString("AnalyticsName");
			AnalyticsHeading = QueryString("AnalyticsHeading");
			AnalyticsAttackSkillId = QueryInt("AnalyticsAttackSkillId");
			// Like every other column, these are read by exact key, so a renamed column would no
			// longer be found here.
			Appoint = QueryInt("Appoint");
			IsLimitDraw = QueryBoolean("IsLimitDraw");
			NoNewEnemy = QueryBoolean("NoNewEnemy");
			Push = QueryInt("Push");
			// base.Initialize runs last, and its result is what this method returns; the getters
			// discard it.
			return base.Initialize();
		}
	}
}
