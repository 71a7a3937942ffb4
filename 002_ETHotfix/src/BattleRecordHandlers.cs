/*
 * Gives more battle types a record handler. Each class only sets Type to its BattleType value cast
 * to int and inherits all keeping and listing of records from NormalBattleRecordHandler. Adding a
 * battle type therefore takes one more line of this form with its own BattleType. Any behavior a
 * battle type needs beyond the main line's needs overrides in its own class.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The other battle types the code records (BattleRecordSystem's Record* forms): each keeps and lists its
    /// records as the main line's do, under its own keys (how many a group keeps, as the main line's, is a guess).
    /// </summary>
    public class TowerBattleRecordHandler : NormalBattleRecordHandler { public override int Type => (int)BattleType.Tower; }

    /// <summary>
    /// Each Type in this file is a different BattleType member, so no two of these handlers share
    /// one.
    /// </summary>
    public class RaceTowerBattleRecordHandler : NormalBattleRecordHandler { public override int Type => (int)BattleType.RaceTower; }

    public class TrialTowerSingleBattleRecordHandler : NormalBattleRecordHandler { public override int Type => (int)BattleType.TrialTowerSingle; }

    public class TrialTowerAllBattleRecordHandler : NormalBattleRecordHandler { public override int Type => (int)BattleType.TrialTowerAll; }

    /// <summary>
    /// Like each of the others, Ladder adds no override beyond Type, so its records are kept
    /// exactly as the main line's are.
    /// </summary>
    public class LadderBattleRecordHandler : NormalBattleRecordHandler { public override int Type => (int)BattleType.Ladder; }

    public class LegionBossBattleRecordHandler : NormalBattleRecordHandler { public override int Type => (int)BattleType.LegionBoss; }

    public class LegionWarBattleRecordHandler : NormalBattleRecordHandler { public override int Type => (int)BattleType.LegionWar; }

    public class CastlePeakBattleRecordHandler : NormalBattleRecordHandler { public override int Type => (int)BattleType.CastlePeak; }

    public class ZoneDanBattleRecordHandler : NormalBattleRecordHandler { public override int Type => (int)BattleType.ZoneDan; }

    public class CastleTrainCampBattleRecordHandler : NormalBattleRecordHandler { public override int Type => (int)BattleType.CastleTrainCamp; }

    public class GodRegionBattleRecordHandler : NormalBattleRecordHandler { public override int Type => (int)BattleType.GodRegion; }

    public class RallyMatchBattleRecordHandler : NormalBattleRecordHandler { public override int Type => (int)BattleType.RallyMatch; }

    public class GodFallBattleRecordHandler : NormalBattleRecordHandler { public override int Type => (int)BattleType.GodFall; }

    public class ZoneCupBattleRecordHandler : NormalBattleRecordHandler { public override int Type => (int)BattleType.ZoneCup; }

    /// <summary>
    /// This is the last of fifteen handlers here, all of them one-line subclasses of the same base.
    /// </summary>
    public class ZoneDestinyArenaBattleRecordHandler : NormalBattleRecordHandler { public override int Type => (int)BattleType.ZoneDestinyArena; }
}
