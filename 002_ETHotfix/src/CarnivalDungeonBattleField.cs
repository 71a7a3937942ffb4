/*
 * Sets up a carnival dungeon level inside a theme. FillData or OnConfig supply the theme id and
 * dungeon number, and FillData also fixes the chapter to 91000 and reads the level. OnEnterBattle
 * resolves the theme's chapter config, loads the matching level and its buff, and rebuilds
 * LevelDict as the level's details grouped by wave, with levels taken from the dungeon level group
 * when there is one. It then sets a battle time of 180 and calls BaseEnterBattle.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix;

public class CarnivalDungeonBattleField : NormalBattleField
{
    protected ThemeChapterConfig m_Config;
    public int ThemeId;
    public int DungeonNo;

    public override BattleType BattleType => BattleType.CarnivalDungeon;
    public override TeamType TeamType => TeamType.Normal;
    /// <summary>
    /// The before-battle result is enabled only when the player has unlock 123; a null BattleInfo
    /// or Player counts as false.
    /// </summary>
    public override bool BeforeBattleResult => BattleInfo?.Player?.IsUnlock(123) == true;

    public ThemeChapterConfig Config => m_Config;

    protected override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void OnEnterBattle()
    {
        FillLogDb.SetInt("cpt", BattleInfo.Chapter);
        FillLogDb.SetInt("lv", BattleInfo.Level);
        FillLogDb.SetInt("tId", ThemeId);
        FillLogDb.SetInt("dNo", DungeonNo);

        var themesConfig = ThemesConfigCategory.Instance.Get(ThemeId);
        var chapterConfigCategory = themesConfig.GetCategory2<ThemeChapterConfigCategory>();
        // The last digit of the level picks the chapter config, e.g. level 23 uses entry 3; that
        // entry's Level then selects the level inside the chapter.
        var chapterConfig = chapterConfigCategory.GetConfig(BattleInfo.Level % 10);
        LevelConfig = SingleComponent<LevelHelper>.Instance.GetLevel(BattleInfo.Chapter, chapterConfig.Level);
        Progress = Fix64.zero;
        CurWave = 1;
        var levelBuffConfig = LevelBuffConfigCategory.Instance.Get(LevelConfig.Id);
        RefreshBattleBuff(levelBuffConfig);
        // The dictionary is cleared before refilling, so the waves hold only this level's details.
        LevelDict.Clear();

        var dungeonLevelConfigCategory = themesConfig.GetCategory3<CarnivalDungeonLevelConfigCategory>();
        var dungeonLevelConfig = dungeonLevelConfigCategory.GetGroup(BattleInfo.Level);
        for (var i = 0; i < LevelConfig.Detail.Length; i++)
        {
            var detailConfig = SingleComponent<LevelHelper>.Instance.GetDetail(BattleInfo.Chapter,
                LevelConfig.Detail[i]);
            // Detail ids with no config are skipped.
            if (detailConfig == null)
            {
                continue;
            }

            if (detailConfig.IsTeam)
            {
                // Only team details set BattleKind, from the team's castle unit; if several
                // details are teams, the last one wins.
                var v = TeamConfigCategory.Instance.Get(detailConfig.UnitID);
                var castle = UnitConfigCategory.Instance.Get(v.Castle);
                BattleKind = GetBattleKind(castle);
            }

            // When the dungeon has a level group for this level, its Level replaces each detail's
            // own level.
            var d = dungeonLevelConfig != null ? dungeonLevelConfig.Level : detailConfig.Level;
            detailConfig.SetLevel(d, d);

            var wave = detailConfig.Wave;
            if (!LevelDict.ContainsKey(wave))
            {
                LevelDict[wave] = new List<LevelDetailConfig>();
            }

            LevelDict[wave].Add(detailConfig);
        }

        BattleTime = 180;
        // m_Config uses the same level % 10 index as the chapter config above.
        m_Config = CarnivalDungeonChapterConfigCategory.Instance.GetConfig(BattleInfo.Level % 10);
        BaseEnterBattle();
    }

    public override void FillData(DData data)
    {
        base.FillData(data);
        // The chapter is assigned after base.FillData, so it replaces any chapter that call set.
        BattleInfo.Chapter = 91000;
        BattleInfo.Level = data.QueryInt("lv");
        ThemeId = data.QueryInt("tId");
        DungeonNo = data.QueryInt("dNo");
    }

    protected override void OnConfig(object args)
    {
        if (args != null)
        {
            // A non-int[] argument throws on this cast; index 0 is the theme id and index 1 the
            // dungeon number.
            var data = (int[])args;
            ThemeId = data[0];
            DungeonNo = data[1];
        }
    }
}
