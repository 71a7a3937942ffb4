/*
 * Holds one snapshot together with the unit, shape-skill, collection-skill and engram-forge
 * references found missing for it, each in a list that starts empty.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public sealed class TeamPresetSnapshotPreview
    {
        public TeamPresetSnapshot Snapshot { get; set; }
        public List<long> MissingUnitIids { get; } = new List<long>();
        public List<int> MissingShapeSkillIds { get; } = new List<int>();
        public List<int> MissingCollectionSkillIds { get; } = new List<int>();
        public List<long> MissingEngramForgeIids { get; } = new List<long>();
    }
}
