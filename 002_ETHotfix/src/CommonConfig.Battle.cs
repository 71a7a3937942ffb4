using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The settings the battles read.
	/// </summary>
	public partial class CommonConfig
	{
		// 最低伤害比例
		public static Fix64 MinDamagePercent => Row.QueryFix64(nameof (MinDamagePercent));

		// 战场左右边界（距中线）
		public static Fix64 BattleFieldLimit => Row.QueryFix64(nameof (BattleFieldLimit));

		// 可以战斗的距离
		public static Fix64 BattleFieldDist => Row.QueryFix64(nameof (BattleFieldDist));

		// 关卡虚弱血量比例，按停留天数
		public static Fix64[] BattleLevelWeakHpPercent => Row.QueryFix64ArrayS(nameof (BattleLevelWeakHpPercent));

		// 快速升级的等级线
		public static int[] QuickLevelUpList => Row.QueryIntArrayS(nameof (QuickLevelUpList));

		// 近战Boss打城堡的伤害系数（0不改）
		public static Fix64 CloseBoss2Castle => Row.QueryFix64(nameof (CloseBoss2Castle));

		// 格挡减伤（百分比）
		public static Fix64 BlockReduce => Row.QueryFix64(nameof (BlockReduce));

		// 敌方职业战力限制系数
		public static Fix64 EnemyJobFightingLimit => Row.QueryFix64(nameof (EnemyJobFightingLimit));

		// 英魂变化比例
		public static Fix64 HeroSpiritChgPercent => Row.QueryFix64(nameof (HeroSpiritChgPercent));

		// 空技能位耗时（秒）
		public static Fix64 ShapePunishTime => Row.QueryFix64(nameof (ShapePunishTime));

		// 刻印能量间隔（秒）
		public static Fix64 EngramForgeTimeInteval => Row.QueryFix64(nameof (EngramForgeTimeInteval));

		// 刻印公共冷却（秒）
		public static Fix64 EngramForgePublicCd => Row.QueryFix64(nameof (EngramForgePublicCd));

		// 援军到达时间（秒）
		public static Fix64 ReinforcementsTime => Row.QueryFix64(nameof (ReinforcementsTime));

		// 减速、控制结束时和被地面单位攻击时驱散的Buff
		public static int[] RB_Slow => Row.QueryIntArrayS(nameof (RB_Slow));
		public static int[] RB_Control => Row.QueryIntArrayS(nameof (RB_Control));
		public static int[] RB_GroundAtked => Row.QueryIntArrayS(nameof (RB_GroundAtked));

		// 吸血上限
		public static Fix64 MaxLifeSteal => Row.QueryFix64(nameof (MaxLifeSteal));

		// 偷取护盾间隔（秒）
		public static Fix64 StealShieldCd => Row.QueryFix64(nameof (StealShieldCd));

		// 城堡训练营防御加成，按等级（百分比）
		public static Fix64[] CastleTrainCampDefBuff => Row.QueryFix64ArrayS(nameof (CastleTrainCampDefBuff));

		// 职业试炼生命、攻击加成
		public static Fix64 JobTrialBattleAddtiton => Row.QueryFix64(nameof (JobTrialBattleAddtiton));

		// 荣耀之路偷袭虚弱（百分比）
		public static Fix64 GloryJourney_SneakWeak => Row.QueryFix64(nameof (GloryJourney_SneakWeak));

		// 家园守卫技能冷却
		public static Fix64 HomeGuardCd => Row.QueryFix64(nameof (HomeGuardCd));

		// 家园守卫天赋技能升级的等级
		public static int[] HomeGuardHolyUpLevle => Row.QueryIntArrayS(nameof (HomeGuardHolyUpLevle));

		// 家园守卫各职业攻击提升，和上限
		public static Fix64 HomeGuardMageAtkUp => Row.QueryFix64(nameof (HomeGuardMageAtkUp));
		public static Fix64 HomeGuardArcherAtkUp => Row.QueryFix64(nameof (HomeGuardArcherAtkUp));
		public static Fix64 HomeGuardSummonerAtkUp => Row.QueryFix64(nameof (HomeGuardSummonerAtkUp));
		public static Fix64 HomeGuardVanguardAtkUp => Row.QueryFix64(nameof (HomeGuardVanguardAtkUp));
		public static Fix64 HomeGuardGuardianAtkUp => Row.QueryFix64(nameof (HomeGuardGuardianAtkUp));
		public static Fix64 HomeGuardMaxAtkUp => Row.QueryFix64(nameof (HomeGuardMaxAtkUp));

		// 战斗速度倍率，按玩家选的档位
		public static float[] GameTimeScale => Row.QueryFloatArrayS(nameof (GameTimeScale));

		// 神器激活奖励的钻石，按品质
		public static int[] ArtifactActiveReward => Row.QueryIntArrayS(nameof (ArtifactActiveReward));
	}
}
