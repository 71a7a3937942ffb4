/*
 * Holds the camp-war factions plus a dictionary from faction id to faction. RefreshFactions
 * rebuilds the dictionary from the stored entities via the typed Values. GetFaction checks the
 * dictionary before querying storage by the id's text. NewFaction creates an empty faction and
 * caches it at once.
 */
using System.Collections.Generic;

namespace ETModel {
    public class AreaCampWarFactionContainer : AGameplayContainer {

        public readonly Dictionary<int, AreaCampWarFaction> Factions = new Dictionary<int, AreaCampWarFaction>();

        public override string DataKey => AreaCampWar.SaveKey.Factions;

        /// <summary>
        /// The entities, as factions.
        /// </summary>
        public new IEnumerable<AreaCampWarFaction> Values => System.Linq.Enumerable.Cast<AreaCampWarFaction>(base.Values);

        public AreaCampWarFactionContainer(DDomain domain, DData db) : base(domain, db) {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB) {
            return new AreaCampWarFaction(this, index, entityDB, isDirty);
        }

        /// <summary>
        /// Keeps storage and the lookup cache empty together.
        /// </summary>
        public override void Clear() {
            base.Clear();
            Factions.Clear();
        }

        /// <summary>
        /// Clearing first drops factions no longer stored.
        /// </summary>
        public void RefreshFactions() {
            Factions.Clear();
            foreach (AreaCampWarFaction faction in Values) {
                Factions[faction.Id] = faction;
            }
        }

        public AreaCampWarFaction GetFaction(int id) {
            if (Factions.TryGetValue(id, out AreaCampWarFaction faction)) return faction;

            // Covers ids not yet cached; the as-cast returns null for other entity types.
            return Query(id.ToString()) as AreaCampWarFaction;
        }

        /// <summary>
        /// Any earlier cached entry under the same id is overwritten.
        /// </summary>
        public AreaCampWarFaction NewFaction(int id) {
            var result = New(id.ToString(), new DData()) as AreaCampWarFaction;
            Factions[id] = result;
            return result;
        }
    }
}
