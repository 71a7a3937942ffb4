namespace ETModel
{
    /// <summary>
    /// One conflict of a team preset: what (Code), how grave (Severity), and where: the preset,
    /// the team index (-1 for the whole preset), the slot, the unit (or skill) and the team type
    /// it was checked for.
    /// </summary>
    public class TeamPresetConflictItem
    {
        public TeamPresetConflictCode Code { get; set; }

        public TeamPresetConflictSeverity Severity { get; set; }

        public long PresetId { get; set; }

        public int TeamIndex { get; set; }

        public int Slot { get; set; }

        public long UnitIid { get; set; }

        public int TargetTeamType { get; set; }
    }
}
