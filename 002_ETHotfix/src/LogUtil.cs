/*
 * Each public method builds one text line and passes it to Write, which puts the role's Guid in
 * front and hands it to Log.Event under that method's kind name. Holding lines give the direction
 * word, the amount, the count after it and the source; growth lines give a before and after value.
 * Nothing is stored between calls.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The game's operation log: each change of a role's holdings (currencies, items, units,
    /// equips) and each unit or castle growth step is written as one event line, with the role,
    /// what changed, the count held after it, the amount, where it came from and whether it was
    /// gained or spent.
    /// </summary>
    public static partial class LogUtil
    {
        /// <summary>
        /// role may be null: role?.Guid then adds nothing before the text, so the line is still
        /// written.
        /// </summary>
        private static void Write(string kind, Role role, string text)
        {
            Log.Event(kind, $"{role?.Guid} {text}");
        }

        /// <summary>
        /// Gives the word each holding line starts with: true gives add, false gives cost.
        /// </summary>
        private static string Way(bool isAdd)
        {
            return isAdd ? "add" : "cost";
        }

        public static void LogVoucher(Role role, long count, long value, string logFrom, bool isAdd)
        {
            Write("voucher", role, $"{Way(isAdd)} {value} now {count} from {logFrom}");
        }

        /// <summary>
        /// isAdd defaults to false, so a caller that leaves it out logs a spend; LogItem defaults
        /// to a gain.
        /// </summary>
        public static void LogDiamond(Role role, long count, long value, string logFrom, bool isAdd = false)
        {
            Write("diamond", role, $"{Way(isAdd)} {value} now {count} from {logFrom}");
        }

        public static void LogGold(Role role, long count, long value, string logFrom, bool isAdd)
        {
            Write("gold", role, $"{Way(isAdd)} {value} now {count} from {logFrom}");
        }

        public static void LogUnitExp(Role role, long count, long value, string logFrom, bool isAdd)
        {
            Write("unitExp", role, $"{Way(isAdd)} {value} now {count} from {logFrom}");
        }

        /// <summary>
        /// amount is the change and count the total after it, e.g. gaining 5 of class 1001 up to 12
        /// writes "add 1001 x5 now 12 from ...".
        /// </summary>
        public static void LogItem(Role role, int classId, long count, long amount, string logFrom, bool isAdd = true)
        {
            Write("item", role, $"{Way(isAdd)} {classId} x{amount} now {count} from {logFrom}");
        }

        public static void LogRelic(Role role, int classId, long count, long amount, string logFrom, bool isAdd)
        {
            Write("relic", role, $"{Way(isAdd)} {classId} x{amount} now {count} from {logFrom}");
        }

        public static void LogArtifact(Role role, int classId, long count, long amount, string logFrom, bool isAdd)
        {
            Write("artifact", role, $"{Way(isAdd)} {classId} x{amount} now {count} from {logFrom}");
        }

        public static void LogUnit(Role role, UnitEns unit, long count, long amount, string logFrom, bool isAdd)
        {
            Write("unit", role, $"{Way(isAdd)} {unit.UnitId}({unit.IID}) x{amount} now {count} from {logFrom}");
        }

        public static void LogSpecialUnit(Role role, UnitEns unit, long count, long amount, string logFrom, bool isAdd)
        {
            Write("specialUnit", role, $"{Way(isAdd)} {unit.UnitId}({unit.IID}) x{amount} now {count} from {logFrom}");
        }

        public static void LogEquip(Role role, EquipEns equip, long count, long amount, string logFrom, int openWay, bool isAdd)
        {
            Write("equip", role, $"{Way(isAdd)} {equip.ClassId}({equip.IID}) x{amount} now {count} from {logFrom} way {openWay}");
        }

        /// <summary>
        /// The open way here is always OpenWayType.Other, and any ChangeType but Cost is logged as
        /// a gain.
        /// </summary>
        public static void LogEquip(Role role, EquipEns equip, long count, long amount, string logFrom, ChangeType change)
        {
            LogEquip(role, equip, count, amount, logFrom, (int)EasyLog.LogEquip.OpenWayType.Other, change != ChangeType.Cost);
        }

        public static void UnitQualityUp(Player player, UnitEns unit, int prevQuality)
        {
            // The new quality is read from unit.Quality, so call this after the unit holds it.
            Write("unitQuality", player.Role, $"{unit.UnitId}({unit.IID}) {prevQuality} -> {unit.Quality}");
        }

        /// <summary>
        /// A unit's level-up (breakThrough: the level-up was a break through, CMD_UNIT_LEVELUP's up type 1).
        /// </summary>
        public static void UnitLevelUp(Player player, UnitEns unit, int level, int add, bool breakThrough)
        {
            // E.g. add 2 reaching level 10 as a break through gives "+2 -> 10 break" after the
            // unit's id.
            Write("unitLevel", player.Role, $"{unit.UnitId}({unit.IID}) +{add} -> {level}{(breakThrough ? " break" : "")}");
        }

        public static void UnitRebirth(Player player, UnitEns unit, int oldLevel)
        {
            // unit.Level is read as the level after the rebirth, so call this once the level is
            // already set.
            Write("unitRebirth", player.Role, $"{unit.UnitId}({unit.IID}) {oldLevel} -> {unit.Level}");
        }

        public static void CastleLevelUp(Player player, int beforeLevel, int level)
        {
            Write("castleLevel", player.Role, $"{beforeLevel} -> {level}");
        }
    }
}
