/*
 * Keeps two indexes of a container's special units, each mapping a key to a list of IIDs: ID2List
 * keyed by unit id, Type2List by the entity's Step value, which GetUnitEnsList looks up as a
 * UnitEnsType. Bind adds an entity to both or removes it from both, and the getters read these
 * lists, resolving IIDs through GetUnit.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The indexes of a role's special units: by unit id and by UnitEnsType (kept under the
    /// "step" key, DataKey.Step).
    /// </summary>
    public static class SpecialUnitContainerExtension
    {
        public static void Awake(this SpecialUnitContainer self)
        {
            self.Bind();
        }

        public static void Bind(SpecialUnitContainer self, UnitEns entity, bool add)
        {
            // Step defaults to 0; a removal must read the same Step the add did, or the IID stays
            // listed under the old key.
            int type = entity.GetInt(DataKey.Step, 0);
            if (add)
            {
                Add(self.ID2List, entity.UnitId, entity.IID);
                Add(self.Type2List, type, entity.IID);
            }
            else
            {
                Remove(self.ID2List, entity.UnitId, entity.IID);
                Remove(self.Type2List, type, entity.IID);
            }
        }

        /// <summary>
        /// Creates the key's list on first use; adding the same IID twice lists it twice.
        /// </summary>
        private static void Add(Dictionary<int, List<long>> index, int key, long iid)
        {
            if (!index.TryGetValue(key, out List<long> list))
            {
                list = new List<long>();
                index[key] = list;
            }
            list.Add(iid);
        }

        /// <summary>
        /// Removes one occurrence of the IID and drops the key when its list empties, so lookups
        /// give null rather than an empty list.
        /// </summary>
        private static void Remove(Dictionary<int, List<long>> index, int key, long iid)
        {
            if (index.TryGetValue(key, out List<long> list))
            {
                list.Remove(iid);
                if (list.Count == 0)
                {
                    index.Remove(key);
                }
            }
        }

        public static UnitEns GetSpecialUnit(this SpecialUnitContainer self, long iid)
        {
            return self.GetUnit(iid);
        }

        /// <summary>
        /// The special units of this unit id (their IIDs), or null.
        /// </summary>
        public static List<long> GetSpecialUnitList(this SpecialUnitContainer self, int classId)
        {
            // Returns the index's own list, not a copy, so changing it changes the index.
            return self.ID2List != null && self.ID2List.TryGetValue(classId, out List<long> list) ? list : null;
        }

        public static int GetCount(this SpecialUnitContainer self, int classId)
        {
            return self.GetSpecialUnitList(classId)?.Count ?? 0;
        }

        /// <summary>
        /// A new list of the special units of this type, or null when there is none.
        /// </summary>
        public static List<UnitEns> GetUnitEnsList(this SpecialUnitContainer self, UnitEnsType type)
        {
            if (self.Type2List == null || !self.Type2List.TryGetValue((int)type, out List<long> iids))
            {
                return null;
            }
            // IIDs that GetUnit can't resolve are skipped, so the result can be shorter than the
            // index list, even empty.
            List<UnitEns> units = new List<UnitEns>(iids.Count);
            foreach (long iid in iids)
            {
                UnitEns unit = self.GetUnit(iid);
                if (unit != null)
                {
                    units.Add(unit);
                }
            }
            return units;
        }
    }
}
