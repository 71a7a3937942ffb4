/*
 * Collects fixed names and numbers for battle code: one class of string constants for battle data
 * entries, then five classes of int codes for log levels, bar kinds, entry scenes, tally kinds and
 * skill kinds. Nothing here runs or keeps state, so the only rules are the texts and numbers
 * themselves. Every member is const, so C# copies its value into each caller when that caller is
 * compiled. A changed value reaches only the callers that are rebuilt.
 */
namespace ETHotfix
{
    /// <summary>
    /// 战斗数据字段
    /// </summary>
    public class BattleDataField
    {
        /// <summary>
        /// Each text repeats its constant's own name, with two exceptions: ThemeID, whose text is
        /// Theme, and TestKey, whose text is IsTest. Code that writes the literal text instead of
        /// using the constant has to use Theme and IsTest for those two.
        /// </summary>
        public const string OriginData          = "OriginData";
        public const string SkillActive         = "SkillActive";
        public const string HeroJar             = "HeroJar"; // 主角专属技能
        public const string TutorialCage        = "TutorialCage"; // 教学笼子
        public const string TutorialRepairStation = "TutorialRepairStation"; // 教学修理站
        public const string IsRecommend         = "IsRecommend"; // 是否是推荐队伍战斗
        public const string IsContinueBattle    = "IsContinueBattle"; // 是否继续作战轮次
        /// <summary>
        /// IsContinueBattle is a prefix of IsContinueBattleEx, and the three continue texts share
        /// one description but never compare equal as whole strings. A StartsWith check on
        /// IsContinueBattle would also match IsContinueBattleEx.
        /// </summary>
        public const string IsContinueBattleEx  = "IsContinueBattleEx"; // 是否继续作战轮次
        public const string IsMultipleContinueBattle  = "IsMultipleContinueBattle"; // 是否继续作战轮次
        public const string ContinueData        = "ContinueData"; // 作战继续轮次保存的数据
        public const string EnemyBirthPoint     = "EnemyBirthPoint"; // 敌方出生点
        public const string BossUnit            = "BossUnit";
        public const string CustomAppearTime    = "CustomAppearTime";
        public const string Totem               = "Totem"; // 阵图
        public const string BossID              = "BossID"; // boss id
        /// <summary>
        /// The text is Theme rather than ThemeID. ThemePoolID below keeps its full name as text, so
        /// the two never match even though both are described as theme ids.
        /// </summary>
        public const string ThemeID             = "Theme"; // 主题id
        public const string ThemePoolID         = "ThemePoolID"; // 主题id
        public const string InSummonNum         = "InSummonNum"; // 突破继承召唤数量
        public const string DailyBossUIItem    = "DailyBossUIItem";
        public const string PreloadDone         = "PreloadDone";
        public const string UIHoldItem         = "UIHoldItem";
        public const string HoldTime            = "HoldTime";
        public const string HoldStartTime       = "HoldStartTime";
        public const string HoldProgressDamage  = "HoldProgressDamage";
        public const string WeakenPercent        = "WeakenPercent"; // 单位加快视图结束显示
        public const string CureSkillList        = "CureSkillList"; // 单位加快视图结束显示

        public const string ReadyExit            = "ReadyExit"; //准备结束
        /// <summary>
        /// ReadyExit and RecordClose carry the same description but distinct texts, so each stands
        /// on its own.
        /// </summary>
        public const string RecordClose          = "RecordClose"; //准备结束

        // ████████████████████████ 外部参数BEGIN ██████████████████████████

        /// <summary>
        /// 战斗模拟
        /// </summary>
        public const string TestKey         = "IsTest";
        public const string IsDebug         = "IsDebug";
        public const string IsReplay        = "IsReplay";
        public const string TestResult      = "TestResult";

        /// <summary>
        /// 默认从哪个页面进入，决定了战斗结束后返回渠道
        /// </summary>
        public const string FromScene       = "FromScene";
        public const string FromResult      = "FromResult";
        public const string FromStat        = "FromStat";
        public const string FromLogIndex    = "FromLogIndex";
        public const string FromLogData     = "FromLogData";
        public const string FromData        = "FromData";
        public const string FromBonus       = "FromBonus";
        public const string FromNewRecord    = "FromNewRecord";

        /// <summary>
        /// 快进标识
        /// </summary>
        public const string InSpeedUp       = "InSpeedUp";
        /// <summary>
        /// InSpeedUp is a prefix of InSpeedUpEx, so only whole-string comparison keeps the two
        /// apart.
        /// </summary>
        public const string InSpeedUpEx       = "InSpeedUpEx";
        /// <summary>
        /// 战斗试图专有
        /// </summary>
        public const string UIViewScale       = "UIViewScale";
        public const string UIViewParent       = "UIViewParent";
        public const string UIViewReadyAction  = "UIViewReadyAction";
        public const string UIViewEndAction    = "UIViewEndAction";
        public const string UIViewEndTask      = "UIViewEndTask";
        public const string NoMove             = "NoMove";
        public const string NoAppear           = "NoAppear";
        /// <summary>
        /// 竞技场Id
        /// </summary>
        public const string ArenaId         = "ArenaId";
        public const string OpposeResult    = "OpposeResult";
        public const string LadderInfo      = "LadderInfo";
        public const string LadderRecord    = "LadderRecord";

        /// <summary>
        /// 难度
        /// </summary>
        public const string Difficulty      = "Difficulty";
        /// <summary>
        /// HeroCD is a prefix of HeroCDTime, so the same whole-string rule applies to this pair.
        /// </summary>
        public const string HeroCD          = "HeroCD";
        public const string HeroCDTime      = "HeroCDTime";
        // ████████████████████████ 外部参数 END ██████████████████████████

        public const string LegionBuff      = "LegionBuff"; // 兵团统一buff
        /// <summary>
        /// DonateBuff has its own text although its description matches LegionBuff's.
        /// </summary>
        public const string DonateBuff      = "DonateBuff"; // 兵团统一buff
        public const string BeforeFailTutorial = "BeforeFailTutorial";

        public const string KuroshioRank    = "KuroshioRank"; // 排名
        public const string RallyMatch      = "RallyMatch"; // 集结赛比赛prop
        /// <summary>
        /// CastlePeak begins CastlePeakRegion and CastlePeakScore, ZoneDan begins ZoneDanRank, and
        /// GodRegion begins the three GodRegionBattle texts. Matching on the shorter text by prefix
        /// would catch the longer ones too.
        /// </summary>
        public const string CastlePeak      = "CastlePeak"; // 巅峰赛比赛prop
        public const string CastlePeakRegion = "CastlePeakRegion"; // 巅峰赛赛区
        public const string CastlePeakScore = "CastlePeakScore"; // 巅峰赛获取积分
        public const string ZoneDan         = "ZoneDan"; // 区域赛段位
        public const string CastleTrainCamp = "CastleTrainCamp"; // 挑战训练营
        public const string ZoneDanRank     = "ZoneDanRank"; // 区域赛段位排名
        public const string DestinyArenaRoundIndex = "DestinyArenaRoundIndex"; // 当前轮次
        public const string DestinyArenaBattleWins = "DestinyArenaBattleWins"; // 战斗胜利次数
        public const string GodRegion = "GodRegion"; // 诸神赛区
        public const string GodRegionBattleRank = "GodRegionBattleRank"; // 诸神赛排名
        public const string GodRegionBattleEnemy = "GodRegionBattleEnemy"; // 诸神赛对手名称
        public const string GodRegionBattleMyRank = "GodRegionBattleMyRank"; // 我方排名
        public const string GodFall             = "GodFall"; // 真理降临活动id

        // 启动时记录生效的盾之刻技能集
        public const string MainSkillEffectEmblem          = "MainSkillEffectEmblem";

        // 启动时记录生效的异能图纸技能集
        public const string MainSkillEffectDown            = "MainSkillEffectDown";

        /// <summary>
        /// These four texts begin in lower case, and C# string equality is case-sensitive, so
        /// Teamcache would not match teamcache. teamcache is also a prefix of teamcacheEnd, and
        /// eteamcache is a prefix of eteamcacheEnd.
        /// </summary>
        public const string teamcache         = "teamcache";
        public const string eteamcache         = "eteamcache";
        public const string teamcacheEnd         = "teamcacheEnd";
        public const string eteamcacheEnd         = "eteamcacheEnd";
        public const string PvpEnmeyWave = "PvpEnmeyWave";
        public const string PvpMyWave = "PvpMyWave";
        public const string PvpMyMaxWave = "PvpMyMaxWave";
        public const string TrialTowerChangeTeam = "TrialTowerChangeTeam";
        public const string TrialTowerCheckData = "TrialTowerCheckData";

        public const string PlayerMove = "PlayerMove"; // 玩家移动

        public const string EnemyMove = "EnemyMove"; // 敌人移动

        public const string ShapeSkillRecord = "ShapeSkillRecord";   // 圣痕技能记录

        public const string EngramForgeSkillRecord = "EngramForgeSkillRecord";   // 异能符文技能记录

        public const string DelayRelive = "DelayRelive"; // 死亡延迟复活

        public const string AllMaxCount = "AllMaxCount"; // 战斗结束总共出招数

        // 主题显示皮肤key
        public const string ThemeDisplayDress = "ThemeDisplayDress";

        public const string ThemeDisplayUnit = "ThemeDisplayUnit";

        // 首充战斗时对应的模型
        public const string FirstChargeDisplay = "FirstChargeDisplay";

        public const string ZoneCupBackType = "ZoneCupBackType"; // ZoneCup界面返回类型

        public const string ZoneCupIsLook = "ZoneCupIsLook"; // ZoneCup界面查看竞猜

        // 游戏内战斗显示等级
        public const string ShowUnitLevel = "ShowUnitLevel";

        /// <summary>
        /// ZoneCupVoteIndex, ZoneCupVoteNum and the two role texts share the ZoneCupVote prefix.
        /// The role texts differ only in their last digit, 1 or 2.
        /// </summary>
        public const string ZoneCupVoteIndex = "ZoneCupVoteIndex";

        public const string ZoneCupVoteNum = "ZoneCupVoteNum";
        public const string ZoneCupVoteRole1 = "ZoneCupVoteRole1";
        public const string ZoneCupVoteRole2 = "ZoneCupVoteRole2";

        public const string NoBossComming = "NoBossComming";
        public const string BossLevel = "BossLevel";
        public const string BurdensBit = "BurdensBit";
        public const string BurdensScore = "BurdensScore";
        //驱魔异闻录
        public const string TheMaxDamage = "TheMaxDamage";
        public const string NoRaceBonus = "NoRaceBonus";
        public const string Step = "Step";//驱魔异闻录重伤灰烬(标记是在第几阶段)
    }

    /// <summary>
    /// 日志类型
    /// </summary>
    public class BattleLog
    {
        /// <summary>
        /// These are plain int constants, not an enum, so any int is accepted where one of them is
        /// expected. None to Error run from 0 to 3 and Empty sits at 99. A test such as level &gt;=
        /// Warning therefore matches Warning (2) and Error (3), and also Empty (99).
        /// </summary>
        public const int None    = 0;
        public const int Info    = 1;
        public const int Warning = 2;
        public const int Error   = 3;

        public const int Empty   = 99;
    }

    /// <summary>
    /// 占用能量条类型
    /// </summary>
    public class OtherBarType
    {
        /// <summary>
        /// ControlValue and FightMana here are the ints 2 and 3. UnitAttrField has string constants
        /// with the same names, and the two kinds cannot be compared with each other.
        /// </summary>
        public const int None    = 0;
        public const int Anger   = 1; // 怒气
        public const int ControlValue = 2; // 控制值
        public const int FightMana = 3; // 法力值
    }

    /// <summary>
    /// 从当前场景进入战斗
    /// </summary>
    public class BattleFromScene
    {
        /// <summary>
        /// There are three codes: None 0, BattleRecord 1 and Ladder 2. An int outside 0 to 2
        /// matches none of them.
        /// </summary>
        public const int None = 0;
        public const int BattleRecord = 1;
        public const int Ladder = 2;
    }

    /// <summary>
    /// 数值的分类
    /// </summary>
    public class DamageCountType
    {
        /// <summary>
        /// Damage, Suffer, Cure, ReviveHp and HealthCount run from 0 to 4 without gaps, so an array
        /// indexed by them needs a length of 5.
        /// </summary>
        public const int Damage = 0; // 伤害
        public const int Suffer = 1; // 承受
        public const int Cure   = 2; // 治疗
        // NPRelive's and ReliveImpact's revive counts; numbers guessed.
        public const int ReviveHp    = 3;
        public const int HealthCount = 4;
    }

    public class SkillKind
    {
        /// <summary>
        /// Kinds run from 0 to 11 without gaps, then jump to 50, 51, 52 and 99. Nothing here stops
        /// two names from sharing a number, so a new kind needs a value not already listed to stay
        /// distinguishable. SkillKind.Drone is the int 7, unlike SkillFeatureType.Drone, which is a
        /// string.
        /// </summary>
        public const int None                      = 0;   // 默认
        public const int Shape                     = 1;   // 圣痕
        public const int Collect                   = 2;   // 收藏家
        public const int Throne                    = 3;   // 王座技能
        public const int Emblem                    = 4;   // 盾的刻印
        public const int Zodiac                    = 5;   // 命格
        public const int DivineEquip               = 6;   // 神装
        public const int Drone                     = 7;   // 无人机
        public const int MainSkill                 = 8;   // 主角技
        public const int SubSkill                  = 9;   // 辅助技
        // BuffHelper's heal kind and SubUnit's shape-on-shape hit; numbers guessed.
        public const int Cure                      = 10;
        public const int ShapeToShape              = 11;
        /// <summary>
        /// Other, Survive and Atk sit at 50 to 52, away from the main run. A range check such as
        /// kind &lt;= SubSkill (9) excludes them, and it also excludes Cure and ShapeToShape at 10
        /// and 11.
        /// </summary>
        public const int Other                     = 50;   // other
        public const int Survive                     = 51;   // Survive
        public const int Atk                     = 52;   // 战斗
        /// <summary>
        /// GM at 99 is the highest value, so kind &gt;= Other covers Other, Survive, Atk and GM.
        /// </summary>
        public const int GM                        = 99;  // GM技能，用gm指令释放
    }
}
