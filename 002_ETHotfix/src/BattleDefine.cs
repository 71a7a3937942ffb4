namespace ETHotfix
{
	#region 战斗
	
	/// <summary>
	/// 战斗阵营
	/// </summary>
	public enum BattleCamp
	{
		Player,
		Enemy,
		Other,
	}

	/// <summary>
	/// 战斗状态
	/// </summary>
	public enum BattleState
	{
		None,
		Ready,
		Fighting,
		LoseOver,
		WinOver,
		Finish,
		/// <summary>
		/// Set to 99 so that it stays apart from the sequential states above it.
		/// </summary>
		Hanging = 99,
		// The other names the battle files use for the same states.
		ReadyBattle = Ready,
		Lose = LoseOver,
		Win = WinOver,
		End = Finish,
	}
	
	/// <summary>
	/// 战斗怪物类型
	/// </summary>
	public enum BattleEnemyType
	{
		Ordinary,
		Elite,
		Boss		
	}

	/// <summary>
	/// 作用于类型
	/// </summary>
	public enum AttrBuffType
	{
		/// <summary>
		/// The gaps in the numbering mean these values must stay fixed.
		/// </summary>
		None = 0,
		AllBuff = 1, //我方全体
		JobBuff = 7, //职业
		TypeBuff = 8, //系
		EnemyHeroBuff = 10, //敌方所有英雄
		EnemyCastleBuff = 11, //敌方所有城堡
		EnemyMonsterBuff = 12, //敌方所有怪物
	}

	/// <summary>
	/// 战斗种类
	/// </summary>
	public enum BattleKind
	{
		None, 
		Against,
		Normal,
		Fight,
		Abyss,
		BossRelay,
		BossRise,
		CampWar,
		CastlePeak,
		CastleTrainCamp,
		Challenge,
		Challenge_Single,
		DiamondAdv,
		GloryJourney,
		GodFall,
		GodRegion_Field,
		GodRegion_Link,
		HeroPoetry,
		Hg_Endless,
		Hg_Main,
		HolyVault,
		JobTrial,
		LegionCup,
		Maze,
		RallyMatch,
		Rift,
		ThemeBoss,
		TrialTower_All,
		TrialTower_Single,
		VoidClash,
		ZoneCup,
		ZoneDan,
		ZoneDestinyArena,
		ZoneDestinyArenaCup,
		/// <summary>
		/// Kinds from Max (100) on are level battles.
		/// </summary>
		Max = 100,
		/// <summary>
		/// Starts at 100, so AbyssTotems is 101 and Boss is 102.
		/// </summary>
		Wall = 100,		//城墙战
		AbyssTotems,	//深渊战
		Boss,			//boss战

	}
	/// <summary>
	/// 战斗加载信息数据
	/// </summary>
	public struct BattleLoadInfo
	{
		/// <summary>
		/// Order within a wave goes Wave, DetailIndex, then Index.
		/// </summary>
		public int Wave;
		public int DetailIndex;
		public int Index;
		public int Time;
	}
	
	/// <summary>
	/// 战斗模拟默认错误检测值
	/// </summary>
	public enum BattleCheckKind
	{
		None = 0,
		Lazy,
		Battle,
		/// <summary>
		/// Direct and Default have explicit values, so the implicit ones above stop at Battle = 2.
		/// </summary>
		Direct = 9,
		Default = 999
	}
	
	/// <summary>
	/// 战斗记录时间
	/// </summary>
	public static class BattleRecordPeriodType
	{
		/// <summary>
		/// These are int constants rather than an enum; Forever is 99 so it stays apart from the
		/// calendar periods.
		/// </summary>
		public const int Day = 0;
		public const int Week = 1;
		public const int Month = 2;
		public const int Year = 3;
		public const int Forever = 99;
	}

	/// <summary>
	/// 战斗镜头聚焦类型
	/// </summary>
	public enum BattleFocusType
	{
		/// <summary>
		/// Unnumbered, so inserting a member shifts the value of every member after it.
		/// </summary>
		ShapeSkill,
		Reinforcements,
		Rebirth,
		RebirthGroup,
		UnitSkill,
		EngraveSkill
	}

	#endregion
}
