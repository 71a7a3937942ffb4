/*
 * Models one camp-war city with a numeric id, its owning faction, occupation and last-battle
 * times, a defeated robot count, and two guid sets: guards and temporary stays. Both sets are
 * stored as string lists and are edited only through AddMember and RemoveMember. AddMember rejects
 * duplicates. RemoveMember deletes the stored key once a list becomes empty. GetMembers turns a
 * missing or empty list into an empty array, so readers never see null.
 */
using System;

namespace ETModel {
    public class AreaCampWarCity : AGameplayEntity {

        public int Id { get; }

        //城市所属阵营
        public int FactionId {
            get => GetInt(Key.FactionId);
            set => SetInt(Key.FactionId, value);
        }

        //城市占领时间
        public long OccupiedTime {
            get => GetLong(Key.OccupiedTime);
            set => SetLong(Key.OccupiedTime, value);
        }

        //最后一次战斗的时间
        public long LastBattleTime {
            get => GetLong(Key.LastBattleTime);
            set => SetLong(Key.LastBattleTime, value);
        }

        //城市驻守的幻灵的guid
        public System.Collections.Generic.IReadOnlyList<string> Guards => GetMembers(Key.Guards);

        /// <summary>
        /// Same handling as Guards, but under its own key.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<string> TempStayGuids => GetMembers(Key.TempStayGuids);

        //城市已讨杀机器人数量
        public int DefeatedRobotCount {
            get => GetInt(Key.DefeatedRobotCount);
            set => SetInt(Key.DefeatedRobotCount, value);
        }

        /// <summary>
        /// Returns false when the guid is already a guard, leaving data unchanged.
        /// </summary>
        public bool AddGuard(string guid) => AddMember(Key.Guards, guid);

        public bool RemoveGuard(string guid) => RemoveMember(Key.Guards, guid);

        public bool AddTempStay(string guid) => AddMember(Key.TempStayGuids, guid);

        public bool RemoveTempStay(string guid) => RemoveMember(Key.TempStayGuids, guid);

        /// <summary>
        /// Drops both member keys at once; readers then get empty arrays.
        /// </summary>
        public void ClearMembers() {
            TryRemove(Key.Guards);
            TryRemove(Key.TempStayGuids);
        }

        /// <summary>
        /// Returns the stored list itself when it has entries, so callers see it through a
        /// read-only interface.
        /// </summary>
        private System.Collections.Generic.IReadOnlyList<string> GetMembers(string key) {
            var values = GetStringList(key);
            return values == null || values.Count == 0
                    ? Array.Empty<string>()
                    : values;
        }

        /// <summary>
        /// The duplicate check applies only to an existing list; a new list is created when the key
        /// is absent.
        /// </summary>
        private bool AddMember(string key, string guid) {
            var values = GetStringList(key);
            if (values == null) {
                values = new System.Collections.Generic.List<string>();
            }
            else if (values.Contains(guid)) {
                return false;
            }
            values.Add(guid);
            Set(key, values);
            return true;
        }

        /// <summary>
        /// Returns false when the key is absent or the guid is not present. An emptied list is
        /// removed instead of stored empty.
        /// </summary>
        private bool RemoveMember(string key, string guid) {
            var values = GetStringList(key);
            if (values == null || !values.Remove(guid)) {
                return false;
            }
            if (values.Count == 0) {
                TryRemove(key);
            } else {
                Set(key, values);
            }
            return true;
        }

        /// <summary>
        /// The index must parse as an integer or Int32.Parse throws.
        /// </summary>
        public AreaCampWarCity(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty) {
            Id = Int32.Parse(index);
        }

        /// <summary>
        /// Stored field keys; values under an old key are no longer read if one is changed.
        /// </summary>
        private static class Key {
            public const string FactionId = "p1";
            public const string OccupiedTime = "p2";
            public const string LastBattleTime = "p3";
            public const string Guards = "p4";
            public const string TempStayGuids = "p5";
            public const string DefeatedRobotCount = "p6";
        }
    }
}
