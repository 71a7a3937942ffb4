using System;

namespace ETHotfix
{
    /// <summary>
    /// Values are persisted and exchanged as integers, so existing numbers must never be renumbered
    /// or reused; add new modes with fresh values.
    /// </summary>
    public enum BattleType
    {
        /// <summary>
        /// Negative so it never collides with a real mode; None at zero is the default of an unset
        /// field.
        /// </summary>
        Temp=-1,        //临时情况下的战斗类型      如：征兆
        None = 0,

        Normal = 1,

        Ladder = 2,

        Abyss = 3,

        Tower = 4,

        SecretMap = 5,
        
        DailyBoss = 6,

        RaceTower = 7,

        [Obsolete("高阶竞技场已废弃")]
        Arena = 8,
        
        Lode = 9,

        Trial = 10,

        ThemeHero = 11,

        ExercisePve = 12,

        ExercisePvp = 13,

        LegionBoss = 14,

        LodeBoss = 15,

        Duel = 16,

        LegionWar = 17,

        LegionWarRaid = 18,

        Tohno = 19,

        KuroshioJoy = 20,

        Kuroshio = 21,

        //嘉年华地下城非Boss战斗(废弃)
        CarnivalDungeon = 22,

        //嘉年华地下城Boss战斗
        CarnivalDungeonBoss = 23,

        DiamondAdv = 24,

        CastlePeak = 25,

        ZoneDan = 26,

        CastleTrainCamp = 27,

        ThemeDisplay = 28,

        RallyMatch = 29,

        //跨服组队/战力排行——战斗
        GodRegion = 30,

        HomeGuard = 31,

        DiceMapPvp = 32,

        TrialTowerSingle = 33,

        TrialTowerAll = 34,

        TohnoTower = 35,

        //全服竞技场杯赛（海选）
        ZoneCup = 36,

        //锁妖塔竞技场
        ThemeHeroPVP = 37,

        //锁妖塔boss战
        ThemeBoss = 38,

        //荣耀之路Boss战持久化
        GloryJourney = 39,

        //紫魇之隙
        Rift = 40,

        //Boss降临
        BossRise = 41,

        //竞技场展示
        PvPDisplay = 42,

        //剧情展示
        PvEDisplay = 43,

        //诗社战斗（展示系统）
        HeroPoetry = 44,

        //军团杯
        LegionCup = 45,

        //多PVE
        MultiplePve = 46,

        //地下城挑战——终
        Challenge = 47,

        //地下城挑战——终·单
        ChallengeSingle = 48,

        //宝库挑战
        HolyVault = 49,

        //灵族暗香——神坠之境
        GodFall = 50,
        
        //灵族暗香——迷局
        Maze = 51,

        //灵魂试炼
        JobTrial = 52,

        //boss接力
        BossRelay = 53,

        //区宿命竞技场
        ZoneDestinyArena = 54,

        //区宿命竞技场杯赛
        ZoneDestinyArenaCup = 55,
        
        //虚像交锋
        VoidClash = 56,

        //阵营战
        CampWar = 57,
        // The next three numbers are guessed: only EnemyGrowConfigCategory names them (Introduce and
        // AtkDemoBattle read the _ArenaDef growth table).
        Introduce = 58,
        AtkDemoBattle = 59,
        _ArenaDef = 60,
        // The unit components' Main, Preview, BossRush and BeAided: numbers guessed.
        Main = 61,
        Preview = 62,
        BossRush = 63,
        BeAided = 64,
        // The next two numbers are guessed: only the charge buff check names them (the battle won
        // shares the lost one's buff config).
        HandOutWin = 65,
        HandOutLose = 66,
        // 掠夺: number guessed; only the attack component names it (Battle.EBattleType.Plunder).
        Plunder = 67,

        /////////////////非展示,都需要在下面//////////////////
        Test = 900,

        /// <summary>
        /// Non-display test modes are kept in the 900 range, between Test and HeroDrill, apart from
        /// the playable modes below 100.
        /// </summary>
        PlayerTest = 901,

        Display = 902,

        DpsTest = 903,

        HeroDrill = 904,
        // 构造测试: number guessed, after the other test modes (BaseBattleField compares modes with it).
        ConstructTest = 905,
        /////////////////非展示,都需要在上面//////////////////

        //故事模式查看英雄战斗结果
        StoryView = 998,

        //探索模式
        Explore = 999,


        /// <summary>
        /// Upper bound sentinel; every real mode stays below it.
        /// </summary>
        Max = 1000,
    }
}
