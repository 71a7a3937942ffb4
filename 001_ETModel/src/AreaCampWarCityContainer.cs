/*
 * Holds the camp-war cities and an id-to-city dictionary. RefreshCities rebuilds the dictionary
 * from the stored entities. GetCity tries the dictionary and then queries by the id's text.
 * NewCity creates an empty city and caches it. The typed Values property casts each stored entity
 * to a city for iteration.
 */
using System.Collections.Generic;

namespace ETModel {
    public class AreaCampWarCityContainer : AGameplayContainer {

        public readonly Dictionary<int, AreaCampWarCity> Cities = new Dictionary<int, AreaCampWarCity>();

        public override string DataKey => AreaCampWar.SaveKey.Cities;

        /// <summary>
        /// The entities, as citys.
        /// </summary>
        public new IEnumerable<AreaCampWarCity> Values => System.Linq.Enumerable.Cast<AreaCampWarCity>(base.Values);

        public AreaCampWarCityContainer(DDomain domain, DData db) : base(domain, db) {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB) {
            return new AreaCampWarCity(this, index, entityDB, isDirty);
        }

        public override void Clear() {
            base.Clear();
            Cities.Clear();
        }

        /// <summary>
        /// Clears first so cities that are no longer stored are dropped; the typed Values is used
        /// here.
        /// </summary>
        public void RefreshCities() {
            Cities.Clear();
            foreach (AreaCampWarCity city in Values) {
                Cities[city.Id] = city;
            }
        }

        public AreaCampWarCity GetCity(int id) {
            if (Cities.TryGetValue(id, out AreaCampWarCity city)) return city;

            // Fallback for ids not yet cached; the as-cast yields null for anything that is not a
            // city.
            return Query(id.ToString()) as AreaCampWarCity;
        }

        /// <summary>
        /// Starts with empty data and replaces any cached city with the same id.
        /// </summary>
        public AreaCampWarCity NewCity(int id) {
            var result = New(id.ToString(), new DData()) as AreaCampWarCity;
            Cities[id] = result;
            return result;
        }
    }
}
