using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The conflicts found for a team preset. A warning needs the player's confirmation; any
    /// graver conflict (Block, Error, Fatal) blocks the action.
    /// </summary>
    public class TeamPresetConflictResult
    {
        public List<TeamPresetConflictItem> Items { get; } = new List<TeamPresetConflictItem>();

        public int Count => this.Items.Count;

        public bool HasBlock => this.Items.Exists(item => item.Severity >= TeamPresetConflictSeverity.Block);

        public bool HasWarning => this.Items.Exists(item => item.Severity == TeamPresetConflictSeverity.Warning);

        public void Add(TeamPresetConflictItem item)
        {
            this.Items.Add(item);
        }

        public void AddRange(IEnumerable<TeamPresetConflictItem> items)
        {
            this.Items.AddRange(items);
        }

        /// <summary>
        /// Puts the conflicts in one fixed order (the gravest first, then by team, slot, code and
        /// unit), so two checks of the same preset list them alike.
        /// </summary>
        public void Sort()
        {
            List<TeamPresetConflictItem> sorted = new List<TeamPresetConflictItem>(this.Items);
            sorted.Sort((a, b) =>
            {
                int c = b.Severity.CompareTo(a.Severity);
                if (c == 0) c = a.TeamIndex.CompareTo(b.TeamIndex);
                if (c == 0) c = a.Slot.CompareTo(b.Slot);
                if (c == 0) c = a.Code.CompareTo(b.Code);
                if (c == 0) c = a.UnitIid.CompareTo(b.UnitIid);
                if (c == 0) c = a.TargetTeamType.CompareTo(b.TargetTeamType);
                return c;
            });
            this.Items.Clear();
            this.Items.AddRange(sorted);
        }
    }
}
