/*
 * Check categories covering battle, boss modes, emblem work, board refreshes, dungeons and trials
 * take 1 to 22; then BindPlayer and GloryJourneySweep jump to 200 and 201, leaving 23 to 199
 * unnamed.
 */
namespace ETHotfix
{
    public enum CheckType
    {
        None = 0,
        Battle = 1,
        Shape = 2,
        DailyBoss = 3,
        LegionBoss = 4,
        Kuroshio = 5,
        EmblemCompose = 6,
        EmblemDecompose = 7,
        RewardBoardRefresh = 8,
        ThemeBoss = 9,
        IceSnowHouse = 10,
        BossRise = 11,
        Discord = 12,
        RewardBoardRefreshPoint = 13,
        ChallengeDungeon = 14,
        GodFall = 15,
        Maze = 16, //迷局
        JobTrial1 = 17, //英灵神殿
        JobTrial2 = 18, //灵魂试炼
        JobTrial3 = 19,//特殊事件
        VoidClash1 = 20,//虚像交锋austFlame
        VoidClash2 = 21,//Frost
        VoidClash3 = 22,//Thunder

        BindPlayer = 200,
        GloryJourneySweep = 201,
    }
}
