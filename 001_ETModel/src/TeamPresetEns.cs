/*
 * Keeps saved lineup presets. Each preset entity holds a name, tags, sort order, draft flag,
 * version counters and a list of embedded team snapshots under "t". TeamPresetSnapshot wraps one
 * snapshot DData bag and reads and writes its fields through fixed short keys, so edits land
 * directly in the wrapped bag. It also packs engram-forge skill entries as small DData records,
 * where the sign of the slot marks a child skill.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 阵容预设。每个预设保存一套独立的阵容快照。
    /// </summary>
    public class TeamPresetEns : IRoleEntity
    {
        /// <summary>
        /// SchemaVersionV2 is defined from this constant, so raising it also changes
        /// SchemaVersionV2.
        /// </summary>
        public const int CurrentSchemaVersion = 2;

        public long PresetId { get; private set; }

        /// <summary>Version number.</summary>
        public int Version { get { return GetInt("v", 0); } set { SetInt("v", value); } }

        /// <summary>Snapshot schema version.</summary>
        public int SchemaVersion { get { return GetInt("sv", 0); } set { SetInt("sv", value); } }

        /// <summary>Embedded team count.</summary>
        public int TeamCount { get { return GetInt("tc", 0); } set { SetInt("tc", value); } }

        /// <summary>Preset name.</summary>
        public string Name { get { return GetString("n", null); } set { SetString("n", value); } }

        /// <summary>Serial number for the default preset name.</summary>
        public int DefaultNameNo { get { return GetInt("dn", 0); } set { SetInt("dn", value); } }

        public List<int> Tags { get { return GetIntList("tg"); } set { Set("tg", value); } }

        public int SortOrder { get { return GetInt("so", 0); } set { SetInt("so", value); } }

        public bool IsDraft { get { return GetBoolean("d", false); } set { SetBoolean("d", value); } }

        /// <summary>Id of the last request applied to this preset.</summary>
        public string LastRequestId { get { return GetString("rq", null); } set { SetString("rq", value); } }

        /// <summary>Embedded team snapshots.</summary>
        public List<DData> Teams { get { return GetDataList("t"); } set { Set("t", value); } }

        public TeamPresetEns(DContainer container, string index, DData db) : this(container, index, db, true)
        {
        }

        public TeamPresetEns(DContainer container, string index, DData db, bool isDirty)
            : base(container, index, db, isDirty)
        {
        }

        protected override void OnCreated()
        {
            // PresetId is derived from Index by RadixHelper.UID on creation and is not kept under
            // any data key.
            PresetId = RadixHelper.UID(Index);
        }
    }

    /// <summary>
    /// Embedded team snapshot stored in a preset.
    /// </summary>
    public sealed class TeamPresetSnapshot
    {
        /// <summary>
        /// Every property below reads and writes this one bag, so two snapshots built on the same
        /// DData see each other's changes.
        /// </summary>
        public DData Data { get; }

        /// <summary>The snapshot layout 2 (TeamPresetEns.CurrentSchemaVersion).</summary>
        public const int SchemaVersionV2 = TeamPresetEns.CurrentSchemaVersion;

        private const string SlotsKey = "l";
        private const string UnitIdsKey = "u";
        private const string ShapeKey = "s";
        private const string SkillAppointKey = "sa";
        private const string ReinforcementsSetKey = "rs";
        private const string ShapeSkillsKey = "ss";
        private const string CollectionSkillsKey = "cs";
        private const string EngramForgeSkillLayoutKey = "es";

        public DData Slots { get { return Data.QueryData(SlotsKey); } set { Data.SetData(SlotsKey, value); } }
        public DData UnitIds { get { return Data.QueryData(UnitIdsKey); } set { Data.SetData(UnitIdsKey, value); } }
        public int Shape { get { return Data.QueryInt(ShapeKey, 0); } set { Data.SetInt(ShapeKey, value); } }
        public DData SkillAppoint { get { return Data.QueryData(SkillAppointKey); } set { Data.SetData(SkillAppointKey, value); } }
        public DData ReinforcementsSet { get { return Data.QueryData(ReinforcementsSetKey); } set { Data.SetData(ReinforcementsSetKey, value); } }

        /// <summary>Skill loadout keys.</summary>
        public List<int> ShapeSkills { get { return Data.QueryIntList(ShapeSkillsKey, false); } set { Data.Set(ShapeSkillsKey, value); } }
        public List<int> CollectionSkills { get { return Data.QueryIntList(CollectionSkillsKey, false); } set { Data.Set(CollectionSkillsKey, value); } }
        public List<DData> EngramForgeSkillLayout { get { return Data.QueryDataList(EngramForgeSkillLayoutKey, false); } set { Data.Set(EngramForgeSkillLayoutKey, value); } }

        public TeamPresetSnapshot() : this(new DData())
        {
        }

        /// <summary>
        /// A null bag is replaced with a fresh empty one, so Data is never null.
        /// </summary>
        public TeamPresetSnapshot(DData data) { Data = data ?? new DData(); }

        public static DData CreateEngramForgeSkill(long iid, int slot)
        {
            // Each entry is a two-key record: "i" holds the iid and "s" holds the slot.
            return new DData("i", iid, "s", slot);
        }

        public static DData CreateEngramForgeSkill(long iid, int slot, bool child)
        {
            // A child skill is stored with its slot negated: slot 3 as a child becomes -3. Because
            // -0 equals 0, slot 0 always reads back as a non-child.
            return CreateEngramForgeSkill(iid, child ? -slot : slot);
        }

        public static long GetEngramForgeSkillIid(DData data)
        {
            // Null data gives 0 without a lookup.
            return data?.QueryLong("i", 0L) ?? 0L;
        }

        public static int GetEngramForgeSkillSlot(DData data)
        {
            // Abs undoes the child negation, so a stored -3 or 3 both give slot 3; null data gives
            // 0.
            return System.Math.Abs(data?.QueryInt("s", 0) ?? 0);
        }

        public static bool IsEngramForgeChildSkill(DData data)
        {
            // Only a negative stored slot counts as a child; null data gives false.
            return (data?.QueryInt("s", 0) ?? 0) < 0;
        }
    }
}
