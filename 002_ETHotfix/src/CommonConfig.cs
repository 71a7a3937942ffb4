/*
 * Serves the global settings. CommonConfigCategory is the loaded table and publishes itself as
 * Instance once it has initialised, and CommonConfig turns that table's row with Id 1 into static,
 * read-only settings. Every property is an expression body that calls the private Row getter and
 * then asks that row for the column named by nameof of the property. Nothing is cached, so after a
 * load replaces Instance the next read sees the new row. When there is no table or no row 1, Row
 * hands out a shared blank CommonConfig instead of null.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The global settings table: one row, Id 1.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CommonConfigCategory : ACategory<CommonConfig>
	{
		/// <summary>
		/// Only EndInit sets this. It stays null until a category has finished initialising, and
		/// Row treats null as no table. A later load overwrites it, and the older category is then
		/// no longer reached through these properties.
		/// </summary>
		public static CommonConfigCategory Instance;

		/// <summary>
		/// Runs once the category's rows are in. The base call comes first so that Instance is
		/// published only after the base class has finished its part of initialisation.
		/// </summary>
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// The global settings, each a column of the one row of its table, read through the static
	/// members. With no row loaded every setting reads empty.
	/// </summary>
	public partial class CommonConfig : IConfig
	{
		/// <summary>
		/// The Id of the only row that Row asks for; rows under other Ids are never read through
		/// these properties. As a const, its value is compiled into any code that uses it.
		/// </summary>
		public const int RowId = 1;

		/// <summary>
		/// Created lazily by Row on the first read that finds no row, then shared by every later
		/// such read, so repeated misses do not allocate again.
		/// </summary>
		private static CommonConfig s_Empty;

		/// <summary>
		/// Never returns null: it gives the loaded row with Id 1 when there is one, and otherwise
		/// the shared blank row.
		/// </summary>
		private static CommonConfig Row
		{
			get
			{
				// The null-conditional covers reads made before any table has loaded; in that case
				// Get is not called and row is null.
				CommonConfig row = CommonConfigCategory.Instance?.Get(RowId);
				// Reached when there is no Instance, or when Get gives null for Id 1.
				if (row == null)
				{
					// Example: the first miss sets s_Empty to a new CommonConfig and uses it. A
					// second miss finds s_Empty already set and reuses the same object.
					row = s_Empty ??= new CommonConfig();
					// Gives the blank row a DData so it never carries a null m_Data. Once it is
					// set, later misses leave it as it is.
					row.m_Data ??= new DData();
				}

				return row;
			}
		}

		// 纹章品质权重，下标+1为品质
		public static int[] EmblemRates => Row.QueryIntArrayS(nameof (EmblemRates));

		// 英魂碎片数，按品质
		public static int[] HeroSpiritCompNum => Row.QueryIntArrayS(nameof (HeroSpiritCompNum));

		// 区域训练各服务的等级线，每期开始时记下
		public static int[] AreaTrainLevel => Row.QueryIntArrayS(nameof (AreaTrainLevel));

		// 深渊：战斗奖励、关卡宝箱奖励、积分倍率
		public static int[] Abyss_BattleReward => Row.QueryIntArrayS(nameof (Abyss_BattleReward));
		/// <summary>
		/// Uses the same lookup as its neighbours. The key is the property name exactly as written,
		/// so renaming the property without renaming the table column makes it read another column.
		/// </summary>
		public static int[] Abyss_LevelBoxReward => Row.QueryIntArrayS(nameof (Abyss_LevelBoxReward));
		/// <summary>
		/// A separate column from Abyss_LevelBoxReward; the trailing 2 is part of the key and not
		/// an index.
		/// </summary>
		public static int[] Abyss_LevelBoxReward2 => Row.QueryIntArrayS(nameof (Abyss_LevelBoxReward2));
		/// <summary>
		/// Read as one Fix64 through QueryFix64, not as an array. Changing the property's type also
		/// changes which query parses the column.
		/// </summary>
		public static Fix64 Abyss_ScoreMultiple => Row.QueryFix64(nameof (Abyss_ScoreMultiple));

		// 活动抽奖附赠道具
		public static int[] AnniversaryDrawExtraItems => Row.QueryIntArrayS(nameof (AnniversaryDrawExtraItems));
		/// <summary>
		/// Each activity's extra items live in their own column. There is no lookup by activity, so
		/// a new activity needs its own property with a column of the same name.
		/// </summary>
		public static int[] CarnivalDrawExtraItems => Row.QueryIntArrayS(nameof (CarnivalDrawExtraItems));
		public static int[] IceSnowDrawExtraItems => Row.QueryIntArrayS(nameof (IceSnowDrawExtraItems));
		public static int[] MarketDrawExtraItems => Row.QueryIntArrayS(nameof (MarketDrawExtraItems));
		public static int[] MarketStarDrawExtraItems => Row.QueryIntArrayS(nameof (MarketStarDrawExtraItems));
		public static int[] RallyDrawExtraItems => Row.QueryIntArrayS(nameof (RallyDrawExtraItems));
		// 拼图翻牌：再翻一格的概率（百分比）
		public static RallyPuzzleRule RallyPuzzleRule => new RallyPuzzleRule(Row.QueryInt(nameof (RallyPuzzleRule)));
		public static int[] SpringOutingDrawExtraItems => Row.QueryIntArrayS(nameof (SpringOutingDrawExtraItems));
		/// <summary>
		/// Sits among the extra-item columns but is its own key, read the same way as an int array.
		/// </summary>
		public static int[] MarketDrawScore => Row.QueryIntArrayS(nameof (MarketDrawScore));

		// 周年庆VIP首领伤害
		public static Fix64 AnniversaryVipBossDamage => Row.QueryFix64(nameof (AnniversaryVipBossDamage));

		// 区域训练营：房间数上限
		public static int AreaTrainMaxRoom => Row.QueryInt(nameof (AreaTrainMaxRoom));

		// 神器：激活奖励钻石、分解碎片，按品质
		public static int[] ArtifactActiveReward => Row.QueryIntArrayS(nameof (ArtifactActiveReward));
		public static int[] ArtifactPiece => Row.QueryIntArrayS(nameof (ArtifactPiece));

		// 战场距离、边界，战败天数血量衰减，格挡减伤，首领对城堡伤害，敌方职业战力上限，最小伤害，最大吸血
		public static Fix64 BattleFieldDist => Row.QueryFix64(nameof (BattleFieldDist));
		/// <summary>
		/// BattleFieldDist and BattleFieldLimit are single Fix64 values, while the next property is
		/// a Fix64 array read with QueryFix64ArrayS.
		/// </summary>
		public static Fix64 BattleFieldLimit => Row.QueryFix64(nameof (BattleFieldLimit));
		public static Fix64[] BattleLevelWeakHpPercent => Row.QueryFix64ArrayS(nameof (BattleLevelWeakHpPercent));
		public static Fix64 BlockReduce => Row.QueryFix64(nameof (BlockReduce));
		public static Fix64 CloseBoss2Castle => Row.QueryFix64(nameof (CloseBoss2Castle));
		public static Fix64 EnemyJobFightingLimit => Row.QueryFix64(nameof (EnemyJobFightingLimit));
		public static Fix64 MinDamagePercent => Row.QueryFix64(nameof (MinDamagePercent));
		public static Fix64 MaxLifeSteal => Row.QueryFix64(nameof (MaxLifeSteal));
		public static Fix64 ReinforcementsTime => Row.QueryFix64(nameof (ReinforcementsTime));
		/// <summary>
		/// The key is this exact spelling, so the table column must carry the same name; a change
		/// on either side alone breaks the match.
		/// </summary>
		public static int[] ReinforementLevel => Row.QueryIntArrayS(nameof (ReinforementLevel));
		/// <summary>
		/// StealShieldCd and GameTimeScale are read as float and float array, not as Fix64 like the
		/// battle values around them, so code that combines them with those values has to convert.
		/// </summary>
		public static float StealShieldCd => Row.QueryFloat(nameof (StealShieldCd));
		public static float[] GameTimeScale => Row.QueryFloatArrayS(nameof (GameTimeScale));

		// 清除的控制、地面受击、减速类效果
		public static int[] RB_Control => Row.QueryIntArrayS(nameof (RB_Control));
		/// <summary>
		/// The RB_ prefix is part of each key; these three columns are read independently as int
		/// arrays.
		/// </summary>
		public static int[] RB_GroundAtked => Row.QueryIntArrayS(nameof (RB_GroundAtked));
		public static int[] RB_Slow => Row.QueryIntArrayS(nameof (RB_Slow));

		// 碎片合成所需数量、灵魂石、星尘合成消耗，按品质
		public static int[] Card2Piece => Row.QueryIntArrayS(nameof (Card2Piece));
		public static int[] SoulStoneCount => Row.QueryIntArrayS(nameof (SoulStoneCount));
		/// <summary>
		/// SoulStoneFirstLv and SoulStoneFirstLvPool are two separate columns; nothing here ties
		/// their lengths or indexes together.
		/// </summary>
		public static int[] SoulStoneFirstLv => Row.QueryIntArrayS(nameof (SoulStoneFirstLv));
		public static int[] SoulStoneFirstLvPool => Row.QueryIntArrayS(nameof (SoulStoneFirstLvPool));
		public static int[] StardustComposeCost => Row.QueryIntArrayS(nameof (StardustComposeCost));

		// 嘉年华翻牌：自动得分区间、游戏时间、连击加分
		public static int[] CarnivalCardAutoScore => Row.QueryIntArrayS(nameof (CarnivalCardAutoScore));
		/// <summary>
		/// Like the other carnival card columns, this is read afresh on each access, so a caller
		/// that uses it inside a loop can hold the array in a local.
		/// </summary>
		public static int[] CarnivalCardPlayTime => Row.QueryIntArrayS(nameof (CarnivalCardPlayTime));
		public static int[] CarnivalCardScorePlus => Row.QueryIntArrayS(nameof (CarnivalCardScorePlus));

		// 堡垒之巅膜拜
		public static int[] CastlePeakWorship => Row.QueryIntArrayS(nameof (CastlePeakWorship));
		/// <summary>
		/// The reward for worship is its own column, apart from CastlePeakWorship just above.
		/// </summary>
		public static int[] CastlePeakWorshipReward => Row.QueryIntArrayS(nameof (CastlePeakWorshipReward));

		// 城堡训练营
		public static int[] CastleTrainCampBuyBattle => Row.QueryIntArrayS(nameof (CastleTrainCampBuyBattle));
		public static Fix64[] CastleTrainCampDefBuff => Row.QueryFix64ArrayS(nameof (CastleTrainCampDefBuff));
		/// <summary>
		/// Single ints read with QueryInt sit next to arrays in the same group, and the property
		/// type alone decides which query parses each column.
		/// </summary>
		public static int CastleTrainCampItem => Row.QueryInt(nameof (CastleTrainCampItem));
		public static int CastleTrainCampLocusDiamond => Row.QueryInt(nameof (CastleTrainCampLocusDiamond));
		public static int CastleTrainCampScore => Row.QueryInt(nameof (CastleTrainCampScore));
		/// <summary>
		/// The VIP purchase column is separate from CastleTrainCampBuyBattle; a caller chooses
		/// between the two.
		/// </summary>
		public static int[] CastleTrainCampVipBuyBattle => Row.QueryIntArrayS(nameof (CastleTrainCampVipBuyBattle));

		// 魔像禁狱：祝福、匹配权重与战力百分比、感谢语
		public static Fix64[] ChallengeDungeonBless => Row.QueryFix64ArrayS(nameof (ChallengeDungeonBless));
		/// <summary>
		/// ChallengeDungeonBlessDown and ChallengeDungeonBlessMax are single Fix64 values, while
		/// ChallengeDungeonBless above is a Fix64 array.
		/// </summary>
		public static Fix64 ChallengeDungeonBlessDown => Row.QueryFix64(nameof (ChallengeDungeonBlessDown));
		public static Fix64 ChallengeDungeonBlessMax => Row.QueryFix64(nameof (ChallengeDungeonBlessMax));
		public static int[] ChallengeDungeonMatchNormalPowerPercent => Row.QueryIntArrayS(nameof (ChallengeDungeonMatchNormalPowerPercent));
		public static int[] ChallengeDungeonMatchWeights => Row.QueryIntArrayS(nameof (ChallengeDungeonMatchWeights));
		/// <summary>
		/// Read as a string array through QueryStringArrayS. The only other string-array columns
		/// are the EngramForgeItemAttrPool family.
		/// </summary>
		public static string[] ChallengeDungeonThanksTemplates => Row.QueryStringArrayS(nameof (ChallengeDungeonThanksTemplates));

		// 收藏槽位解锁值
		public static int[] CollectionSlots => Row.QueryIntArrayS(nameof (CollectionSlots));

		// 每日首领、每日签到消耗
		public static int[] DailyBossList => Row.QueryIntArrayS(nameof (DailyBossList));
		public static int[] DailySignCost => Row.QueryIntArrayS(nameof (DailySignCost));

		// 钻石探险
		public static int[] DiamondAdventureBoxValue => Row.QueryIntArrayS(nameof (DiamondAdventureBoxValue));
		/// <summary>
		/// The key is DiamondAdventureBoxWeght as spelled, and the same holds for
		/// DiamondAdventureWheelWeght; the columns must use these exact names.
		/// </summary>
		public static int[] DiamondAdventureBoxWeght => Row.QueryIntArrayS(nameof (DiamondAdventureBoxWeght));
		/// <summary>
		/// The one Fix64 among the diamond adventure settings; the rest are int arrays.
		/// </summary>
		public static Fix64 DiamondAdventureFeature1 => Row.QueryFix64(nameof (DiamondAdventureFeature1));
		public static int[] DiamondAdventureStartDay => Row.QueryIntArrayS(nameof (DiamondAdventureStartDay));
		public static int[] DiamondAdventureWheelValue => Row.QueryIntArrayS(nameof (DiamondAdventureWheelValue));
		public static int[] DiamondAdventureWheelWeght => Row.QueryIntArrayS(nameof (DiamondAdventureWheelWeght));

		// 骰子地图普通格类型
		public static int[] DiceMapNormalType => Row.QueryIntArrayS(nameof (DiceMapNormalType));

		// 躲避球（元素类型为推测）
		public static float[] DodgeBallGift1 => Row.QueryFloatArrayS(nameof (DodgeBallGift1));
		/// <summary>
		/// A float array like DodgeBallGift1. DodgeBallHero, two lines down, is the one int array
		/// in the group.
		/// </summary>
		public static float[] DodgeBallGift2 => Row.QueryFloatArrayS(nameof (DodgeBallGift2));
		public static int[] DodgeBallHero => Row.QueryIntArrayS(nameof (DodgeBallHero));
		public static float[] DodgeBallHero1 => Row.QueryFloatArrayS(nameof (DodgeBallHero1));
		public static float[] DodgeBallHero2 => Row.QueryFloatArrayS(nameof (DodgeBallHero2));
		public static float[] DodgeBallHero3 => Row.QueryFloatArrayS(nameof (DodgeBallHero3));
		/// <summary>
		/// Read with QueryFloatArrayS like the other float columns of this group.
		/// </summary>
		public static float[] DodgeBallStdData => Row.QueryFloatArrayS(nameof (DodgeBallStdData));

		// 风筝：自动得分区间、礼物（元素类型为推测）
		public static int[] PaperKiteAutoScore => Row.QueryIntArrayS(nameof (PaperKiteAutoScore));
		public static float[] PaperKiteGift1 => Row.QueryFloatArrayS(nameof (PaperKiteGift1));
		/// <summary>
		/// PaperKiteGift1 and PaperKiteGift2 are floats while PaperKiteAutoScore is ints, each
		/// following its property type.
		/// </summary>
		public static float[] PaperKiteGift2 => Row.QueryFloatArrayS(nameof (PaperKiteGift2));

		// 抽卡首次橙卡、替换
		public static int[] DrawFirstOrange => Row.QueryIntArrayS(nameof (DrawFirstOrange));
		public static int[] DrawFirstOrangeDimming => Row.QueryIntArrayS(nameof (DrawFirstOrangeDimming));
		public static int[] DrawFirstOrangeSS => Row.QueryIntArrayS(nameof (DrawFirstOrangeSS));
		public static int[] DrawFirstOrangeSSS => Row.QueryIntArrayS(nameof (DrawFirstOrangeSSS));
		/// <summary>
		/// ReplacementS, SS and SSS are three columns, one per grade in the name; there is no
		/// shared accessor across grades.
		/// </summary>
		public static int[] ReplacementS => Row.QueryIntArrayS(nameof (ReplacementS));
		public static int[] ReplacementSS => Row.QueryIntArrayS(nameof (ReplacementSS));
		public static int[] ReplacementSSS => Row.QueryIntArrayS(nameof (ReplacementSSS));
		/// <summary>
		/// RaceDrawFirstCard, RaceDrawSecondCard and RaceDrawSecondCount are independent keys read
		/// as int arrays.
		/// </summary>
		public static int[] RaceDrawFirstCard => Row.QueryIntArrayS(nameof (RaceDrawFirstCard));
		public static int[] RaceDrawSecondCard => Row.QueryIntArrayS(nameof (RaceDrawSecondCard));
		public static int[] RaceDrawSecondCount => Row.QueryIntArrayS(nameof (RaceDrawSecondCount));
		public static int[] ShapeMinDrawItems2 => Row.QueryIntArrayS(nameof (ShapeMinDrawItems2));
		/// <summary>
		/// The one single Fix64 among the draw settings.
		/// </summary>
		public static Fix64 ShapePunishTime => Row.QueryFix64(nameof (ShapePunishTime));

		// 主题钻石抽保底次数区间
		public static int[] ThemeDrawDiamondFirst => Row.QueryIntArrayS(nameof (ThemeDrawDiamondFirst));
		public static int[] ThemeDrawDiamondNormal => Row.QueryIntArrayS(nameof (ThemeDrawDiamondNormal));
		/// <summary>
		/// The three theme draw columns are read separately; a caller picking first, second or
		/// normal has to name the property.
		/// </summary>
		public static int[] ThemeDrawDiamondSecond => Row.QueryIntArrayS(nameof (ThemeDrawDiamondSecond));

		// 纹章合成成功率，按数量
		public static int[] EmblemComposeRate => Row.QueryIntArrayS(nameof (EmblemComposeRate));

		// 铭刻锻造
		public static int[] EngramForgeFirst1 => Row.QueryIntArrayS(nameof (EngramForgeFirst1));
		/// <summary>
		/// EngramForgeFirst1 to 4 are four separate columns with no indexed access.
		/// </summary>
		public static int[] EngramForgeFirst2 => Row.QueryIntArrayS(nameof (EngramForgeFirst2));
		public static int[] EngramForgeFirst3 => Row.QueryIntArrayS(nameof (EngramForgeFirst3));
		public static int[] EngramForgeFirst4 => Row.QueryIntArrayS(nameof (EngramForgeFirst4));
		/// <summary>
		/// Level, Pool and Weight each have one property per level from 0 to 5, and the Ex pools
		/// exist only for 3 to 5. A caller choosing by level number has to branch among these
		/// properties.
		/// </summary>
		public static int[] EngramForgeItemAttrLevel0 => Row.QueryIntArrayS(nameof (EngramForgeItemAttrLevel0));
		public static int[] EngramForgeItemAttrLevel1 => Row.QueryIntArrayS(nameof (EngramForgeItemAttrLevel1));
		public static int[] EngramForgeItemAttrLevel2 => Row.QueryIntArrayS(nameof (EngramForgeItemAttrLevel2));
		public static int[] EngramForgeItemAttrLevel3 => Row.QueryIntArrayS(nameof (EngramForgeItemAttrLevel3));
		public static int[] EngramForgeItemAttrLevel4 => Row.QueryIntArrayS(nameof (EngramForgeItemAttrLevel4));
		public static int[] EngramForgeItemAttrLevel5 => Row.QueryIntArrayS(nameof (EngramForgeItemAttrLevel5));
		/// <summary>
		/// The pools are read as string arrays, while the matching Level and Weight columns are int
		/// arrays.
		/// </summary>
		public static string[] EngramForgeItemAttrPool0 => Row.QueryStringArrayS(nameof (EngramForgeItemAttrPool0));
		public static string[] EngramForgeItemAttrPool1 => Row.QueryStringArrayS(nameof (EngramForgeItemAttrPool1));
		public static string[] EngramForgeItemAttrPool2 => Row.QueryStringArrayS(nameof (EngramForgeItemAttrPool2));
		public static string[] EngramForgeItemAttrPool3 => Row.QueryStringArrayS(nameof (EngramForgeItemAttrPool3));
		public static string[] EngramForgeItemAttrPool4 => Row.QueryStringArrayS(nameof (EngramForgeItemAttrPool4));
		public static string[] EngramForgeItemAttrPool5 => Row.QueryStringArrayS(nameof (EngramForgeItemAttrPool5));
		public static string[] EngramForgeItemAttrPoolEx3 => Row.QueryStringArrayS(nameof (EngramForgeItemAttrPoolEx3));
		public static string[] EngramForgeItemAttrPoolEx4 => Row.QueryStringArrayS(nameof (EngramForgeItemAttrPoolEx4));
		public static string[] EngramForgeItemAttrPoolEx5 => Row.QueryStringArrayS(nameof (EngramForgeItemAttrPoolEx5));
		public static int[] EngramForgeItemAttrWeight0 => Row.QueryIntArrayS(nameof (EngramForgeItemAttrWeight0));
		public static int[] EngramForgeItemAttrWeight1 => Row.QueryIntArrayS(nameof (EngramForgeItemAttrWeight1));
		public static int[] EngramForgeItemAttrWeight2 => Row.QueryIntArrayS(nameof (EngramForgeItemAttrWeight2));
		public static int[] EngramForgeItemAttrWeight3 => Row.QueryIntArrayS(nameof (EngramForgeItemAttrWeight3));
		public static int[] EngramForgeItemAttrWeight4 => Row.QueryIntArrayS(nameof (EngramForgeItemAttrWeight4));
		public static int[] EngramForgeItemAttrWeight5 => Row.QueryIntArrayS(nameof (EngramForgeItemAttrWeight5));
		/// <summary>
		/// A single Fix64, unlike the array columns around it.
		/// </summary>
		public static Fix64 EngramForgePublicCd => Row.QueryFix64(nameof (EngramForgePublicCd));
		public static int[] EngramForgeReBuid => Row.QueryIntArrayS(nameof (EngramForgeReBuid));
		/// <summary>
		/// The key is EngramForgeTimeInteval as spelled, as is EngramForgeReBuid above; the column
		/// names must match exactly.
		/// </summary>
		public static Fix64 EngramForgeTimeInteval => Row.QueryFix64(nameof (EngramForgeTimeInteval));

		// 探险：快速探险消耗、引导道具；VIP卡加成
		public static int[] ExploreQuickCost => Row.QueryIntArrayS(nameof (ExploreQuickCost));
		public static int[] ExploreTutorialItems => Row.QueryIntArrayS(nameof (ExploreTutorialItems));
		/// <summary>
		/// The VIP card bonuses are single Fix64 values read with QueryFix64.
		/// </summary>
		public static Fix64 VipCardExploreDust => Row.QueryFix64(nameof (VipCardExploreDust));
		public static Fix64 VipCardExploreUnitExpGold => Row.QueryFix64(nameof (VipCardExploreUnitExpGold));

		// 首充、脸书奖励
		public static int[] FaceBookReward => Row.QueryIntArrayS(nameof (FaceBookReward));
		public static int[] FirstChargeGroup => Row.QueryIntArrayS(nameof (FirstChargeGroup));
		/// <summary>
		/// The skin column is separate from FirstChargeRewards, and each is read as an int array.
		/// </summary>
		public static int[] FirstChargeJpSkin => Row.QueryIntArrayS(nameof (FirstChargeJpSkin));
		public static int[] FirstChargeRewards => Row.QueryIntArrayS(nameof (FirstChargeRewards));

		// 荣耀征程
		public static long GloryJourney_CurshPower => Row.QueryLong(nameof (GloryJourney_CurshPower));
		/// <summary>
		/// Read with QueryLongArrayS, while the two single GloryJourney values use QueryLong, so
		/// values beyond int's range fit. The key GloryJourney_CurshPower is spelled as written.
		/// </summary>
		public static long[] GloryJourney_LevelRewardFun => Row.QueryLongArrayS(nameof (GloryJourney_LevelRewardFun));
		public static long GloryJourney_QuickPower => Row.QueryLong(nameof (GloryJourney_QuickPower));
		/// <summary>
		/// A Fix64 in a group that is otherwise long.
		/// </summary>
		public static Fix64 GloryJourney_SneakWeak => Row.QueryFix64(nameof (GloryJourney_SneakWeak));

		// 神域
		public static int[] GodRegionBattleDiamond => Row.QueryIntArrayS(nameof (GodRegionBattleDiamond));
		/// <summary>
		/// Both god region columns are int arrays read on each access.
		/// </summary>
		public static int[] GodRegionBoxGuarantees => Row.QueryIntArrayS(nameof (GodRegionBoxGuarantees));

		// 金币赠送
		public static int[] GoldPresentCritica => Row.QueryIntArrayS(nameof (GoldPresentCritica));
		/// <summary>
		/// The key GoldPresentCritica is this exact spelling.
		/// </summary>
		public static int[] GoldPresentNeed => Row.QueryIntArrayS(nameof (GoldPresentNeed));
		public static int[] GoldPresentNum => Row.QueryIntArrayS(nameof (GoldPresentNum));
		public static int[] GoldPresentRefreshTime => Row.QueryIntArrayS(nameof (GoldPresentRefreshTime));
		public static int[] GoldPresentTime => Row.QueryIntArrayS(nameof (GoldPresentTime));

		// 英雄图鉴钻石，按品质；怪物图鉴发现奖励，按怪物类型
		public static int[] HeroAtlasDiamonds => Row.QueryIntArrayS(nameof (HeroAtlasDiamonds));
		/// <summary>
		/// A separate column from HeroAtlasDiamonds; nothing here joins the two.
		/// </summary>
		public static int[] MonsterAtlasDiscoveryReward => Row.QueryIntArrayS(nameof (MonsterAtlasDiscoveryReward));

		// 英魂
		public static int[] HeroSpiritBoxItem => Row.QueryIntArrayS(nameof (HeroSpiritBoxItem));
		public static int[] HeroSpiritChapterCond => Row.QueryIntArrayS(nameof (HeroSpiritChapterCond));
		/// <summary>
		/// The one Fix64 among the hero spirit settings.
		/// </summary>
		public static Fix64 HeroSpiritChgPercent => Row.QueryFix64(nameof (HeroSpiritChgPercent));
		public static int[] HeroSpiritTutorial => Row.QueryIntArrayS(nameof (HeroSpiritTutorial));

		// 家园守卫（攻击加成类型为推测）
		public static Fix64 HomeGuardArcherAtkUp => Row.QueryFix64(nameof (HomeGuardArcherAtkUp));
		/// <summary>
		/// Each class bonus is its own single Fix64 column, and HomeGuardMaxAtkUp is a further
		/// separate column.
		/// </summary>
		public static Fix64 HomeGuardGuardianAtkUp => Row.QueryFix64(nameof (HomeGuardGuardianAtkUp));
		public static Fix64 HomeGuardMageAtkUp => Row.QueryFix64(nameof (HomeGuardMageAtkUp));
		public static Fix64 HomeGuardMaxAtkUp => Row.QueryFix64(nameof (HomeGuardMaxAtkUp));
		public static Fix64 HomeGuardSummonerAtkUp => Row.QueryFix64(nameof (HomeGuardSummonerAtkUp));
		public static Fix64 HomeGuardVanguardAtkUp => Row.QueryFix64(nameof (HomeGuardVanguardAtkUp));
		public static Fix64 HomeGuardCd => Row.QueryFix64(nameof (HomeGuardCd));
		public static int[] HomeGuardEndlessWinReward => Row.QueryIntArrayS(nameof (HomeGuardEndlessWinReward));
		/// <summary>
		/// The key HomeGuardHolyUpLevle is spelled exactly as written.
		/// </summary>
		public static int[] HomeGuardHolyUpLevle => Row.QueryIntArrayS(nameof (HomeGuardHolyUpLevle));
		public static int[] HomeGuardReward => Row.QueryIntArrayS(nameof (HomeGuardReward));

		// 职业试炼
		public static Fix64 JobTrialBattleAddtiton => Row.QueryFix64(nameof (JobTrialBattleAddtiton));
		/// <summary>
		/// The key of the Fix64 just above is JobTrialBattleAddtiton as written; this reward column
		/// is an int array.
		/// </summary>
		public static int[] JobTrialFreeReward => Row.QueryIntArrayS(nameof (JobTrialFreeReward));

		// 军团
		public static int[] LegionBossBuyCost => Row.QueryIntArrayS(nameof (LegionBossBuyCost));
		public static int[] LegionJoinPower => Row.QueryIntArrayS(nameof (LegionJoinPower));
		public static int[] LegionWildRoarPower1 => Row.QueryIntArrayS(nameof (LegionWildRoarPower1));
		/// <summary>
		/// LegionWildRoarPower2 is long[] while LegionWildRoarPower1 is int[]. The two columns are
		/// parsed at different widths, so they cannot be swapped without changing the type.
		/// </summary>
		public static long[] LegionWildRoarPower2 => Row.QueryLongArrayS(nameof (LegionWildRoarPower2));

		// 幸运码奖品数
		public static int[] LuckyCodePrizes => Row.QueryIntArrayS(nameof (LuckyCodePrizes));

		// 迷宫
		public static long[] MazeAssistant => Row.QueryLongArrayS(nameof (MazeAssistant));
		/// <summary>
		/// MazeAssistant above is a long array, and this column is an int array.
		/// </summary>
		public static int[] MazeBattlePlayerProb => Row.QueryIntArrayS(nameof (MazeBattlePlayerProb));

		// 快速完成钻石（分钟、钻石），快速升级
		public static int[] QuickCompleteDiamond => Row.QueryIntArrayS(nameof (QuickCompleteDiamond));
		/// <summary>
		/// Read as an int array like QuickCompleteDiamond, each from its own column.
		/// </summary>
		public static int[] QuickLevelUpList => Row.QueryIntArrayS(nameof (QuickLevelUpList));

		// 拉力赛冲刺积分
		public static int[] RallyRushScores => Row.QueryIntArrayS(nameof (RallyRushScores));

		// 区域调查刷新价格
		public static int[] RegionSurveyRefreshPrices => Row.QueryIntArrayS(nameof (RegionSurveyRefreshPrices));

		// 遗物核心抽取次数
		public static int RelicCoreDrawCount => Row.QueryInt(nameof (RelicCoreDrawCount));

		// 共鸣英雄品质等级
		public static int[] ResonanceUnitQualityLv => Row.QueryIntArrayS(nameof (ResonanceUnitQualityLv));

		// 悬赏板加速消耗
		public static int[] RewardBoardSpeedCost => Row.QueryIntArrayS(nameof (RewardBoardSpeedCost));

		// 机器人阵容
		public static int[] RobotArmor => Row.QueryIntArrayS(nameof (RobotArmor));
		/// <summary>
		/// The robot lineup is spread over four independent int-array columns.
		/// </summary>
		public static int[] RobotArmy => Row.QueryIntArrayS(nameof (RobotArmy));
		public static int[] RobotShape => Row.QueryIntArrayS(nameof (RobotShape));
		public static int[] RobotTurret => Row.QueryIntArrayS(nameof (RobotTurret));

		// 秘境地图
		public static int SecretMapMaxNum => Row.QueryInt(nameof (SecretMapMaxNum));
		/// <summary>
		/// SecretMapMaxNum is a single int read with QueryInt; the two unlock columns after it are
		/// arrays.
		/// </summary>
		public static int[] SecretMapUnlock => Row.QueryIntArrayS(nameof (SecretMapUnlock));
		public static int[] SecretMapUnlockLv => Row.QueryIntArrayS(nameof (SecretMapUnlockLv));

		// 主题首领填充
		public static int[] ThemeBossFills => Row.QueryIntArrayS(nameof (ThemeBossFills));

		// 契物重生返还比例
		public static Fix64 ThroneRebirthPec => Row.QueryFix64(nameof (ThroneRebirthPec));

		// 爬塔奖励（类型为推测）
		public static int[] TowerBattleDust => Row.QueryIntArrayS(nameof (TowerBattleDust));
		public static int[] TowerBattleGold => Row.QueryIntArrayS(nameof (TowerBattleGold));
		/// <summary>
		/// The three tower battle rewards are separate int-array columns.
		/// </summary>
		public static int[] TowerBattleUnitExp => Row.QueryIntArrayS(nameof (TowerBattleUnitExp));

		// 试炼塔
		public static int[] TrialTowerOpenTimeSingle => Row.QueryIntArrayS(nameof (TrialTowerOpenTimeSingle));
		/// <summary>
		/// An int-array column like TrialTowerOpenTimeSingle, read independently of it.
		/// </summary>
		public static int[] TrialTowerStageRewardIndex => Row.QueryIntArrayS(nameof (TrialTowerStageRewardIndex));

		// 引导道具
		public static int[] TutorialStudyItems => Row.QueryIntArrayS(nameof (TutorialStudyItems));

		// 皮肤开放时间对这些英雄不生效（列名为推测）
		public static int[] IgnoreOpenTimeUnits => Row.QueryIntArrayS(nameof (IgnoreOpenTimeUnits));

		// 段位赛
		public static int[] ZoneDanWorBattleDiamond => Row.QueryIntArrayS(nameof (ZoneDanWorBattleDiamond));
		/// <summary>
		/// The last column of this part. A new setting follows the same pattern: a static
		/// expression-bodied property whose name equals the column and whose type picks the Query
		/// method.
		/// </summary>
		public static int[] ZoneDanWorBattleNum => Row.QueryIntArrayS(nameof (ZoneDanWorBattleNum));
	}
}
