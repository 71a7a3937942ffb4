namespace ETModel
{
	/// <summary>
	/// 排行类型: the Type of a ranking board. The T numbers are in their names; the others follow
	/// from the boards and the calls that name the same numbers, except those marked guessed.
	/// </summary>
	public static class RankType
	{
		public const int Power = 7;
		public const int Tower = 8;
		public const int Ladder = 9;
		/// <summary>
		/// 收集战榜: the collect value's board (RankingCollect).
		/// </summary>
		public const int Artifact = 10;
		/// <summary>
		/// The race tower of race 1; race n is RaceTowerBase + n - 1.
		/// </summary>
		public const int RaceTowerBase = 12;
		// 堡垒之巅: the castle peak members' board, the number RankingCastlePeak serves.
		public const int CastlePeakMember = 22;
		public const int WorldTree = 30;
		/// <summary>
		/// 职业试炼总榜: the job trial's overall board (RankingJobTrialAll).
		/// </summary>
		public const int Job = 37;

		// 狂猎: the dist's boards by their handlers (RankingDistWildRoarLegionD/PlayerD/LegionW): the
		// legions' day, the players' day and the legions' week (the clone the week settles); the
		// cross players' board is guessed (the next number).
		public const int WildRoarRank = 32;
		public const int WildRoarPlayerRank = 33;
		public const int WildRoarRankClone = 34;
		public const int WildRoarCrossPlayerRank = 35;

		// The legion boards below are guessed: numbers no board here uses (the legion system only
		// deletes a dissolved legion from them).
		public const int Legion = 19;
		public const int MyLegionMembers = 21;
		public const int LegionContribution = 25;
		public const int LegionMemberContribution = 26;
		public const int Legioneworshiprank = 28;
		public const int LegionCupRank = 29;

		public const int T1003_Dan = 1003;
		public const int T1009_Cup = 1009;
		public const int T1012_Abyss = 1012;
		public const int T1017_DailyBoss = 1017;
		public const int T1018_ChallengeDungeon = 1018;
		public const int T1019_HeroSpirit = 1019;
		// 铁域争锋: the arena's board (ZoneDestinyArena ranks on 1020); its cup's board is guessed (the next number).
		public const int DestinyArena = 1020;
		public const int DestinyArenaCupRank = 1021;
		public const int T1996_AnniversaryGame = 1996;
		// 许愿抽卡积分榜 (CMD_RALLY_DRAW): guessed, a number no board here uses.
		public const int ActivityWillDrawScore = 1998;

		public const int AreaTrain = 2001;	// guessed: its service boards are 2002 to 2011
		public const int AreaThemeRank = 2021;	// guessed: between the train and god fall boards
		public const int AreaGodFall = 2031;
		public const int AreaGodFallChild1 = 2032;	// guessed, as the ten children below
		public const int AreaGodFallChild2 = 2033;
		public const int AreaGodFallChild3 = 2034;
		public const int AreaGodFallChild4 = 2035;
		public const int AreaGodFallChild5 = 2036;
		public const int AreaGodFallChild6 = 2037;
		public const int AreaGodFallChild7 = 2038;
		public const int AreaGodFallChild8 = 2039;
		public const int AreaGodFallChild9 = 2040;
		public const int AreaGodFallChild10 = 2041;
		public const int CampWarOccupy = 2062;
		public const int CampWarKill = 2063;
		public const int CampWarDamage = 2064;
	}
}
