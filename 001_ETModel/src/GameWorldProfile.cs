/*
 * Stores world-wide values in a server object saved under data key "p1": open time, ladder top
 * players, trial tower figures, and area training time and levels. Each property maps to one field
 * key, "p1" through "p6", read and written through base-class accessors.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
namespace ETModel {
    public class GameWorldProfile : AServerObject {
        public override string DataKey {
            get {
                return "p1";
            }
        }
        public GameWorldProfile(DDomain domain, DData db = null) : base(domain, db, false) {
        }
        /// <summary>
        /// Written through CompareSetLong, as are the other scalar properties; the list and array
        /// properties use plain Set.
        /// </summary>
        public long OpenTime {
            get {
                return this.GetLong("p1");
            }
            set {
                this.CompareSetLong("p1", value);
            }
        }
        /// <summary>
        /// Kept as a list of longs under "p2"; the setter passes the whole list to Set.
        /// </summary>
        public List<long> LadderTopPlayer {
            get {
                return this.GetLongList("p2");
            }
            set {
                this.Set("p2", value);
            }
        }
        public int TrialTowerSingle {
            get {
                return this.GetInt("p3");
            }
            set {
                this.CompareSetInt("p3", value);
            }
        }
        public int TrialTowerAll {
            get {
                return this.GetInt("p4");
            }
            set {
                this.CompareSetInt("p4", value);
            }
        }
        public long AreaTrainTime {
            get {
                return this.GetLong("p5");
            }
            set {
                this.CompareSetLong("p5", value);
            }
        }
        /// <summary>
        /// Kept as an int array under "p6" and replaced whole by Set.
        /// </summary>
        public int[] AreaTrainLevel {
            get {
                return this.GetIntArray("p6");
            }
            set {
                this.Set("p6", value);
            }
        }
    }
}
