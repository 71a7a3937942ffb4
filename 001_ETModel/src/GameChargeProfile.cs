/*
 * Holds charge-related values for one server object stored under data key "p7": four shared
 * fragment descriptors and a PassFight integer kept in field "p1" through base-class accessors.
 */
using System.Collections.Concurrent;
namespace ETModel {
    public class GameChargeProfile : AServerObject {
        public override string DataKey {
            get {
                return "p7";
            }
        }
        /// <summary>
        /// Passes false as the third base argument, like the world profile; db may be omitted and
        /// defaults to null.
        /// </summary>
        public GameChargeProfile(DDomain domain, DData db = null) : base(domain, db, false) {
        }
        public static readonly FragmentValue FundTower = new FragmentValue("0a", 12);
        
        public static readonly FragmentValue FundChapter = new FragmentValue("0b", 12);
        
        public static readonly FragmentValue FundTitle = new FragmentValue("0c", 12);
        
        public static readonly FragmentValue FundFishing = new FragmentValue("0d", 12);
        
        /// <summary>
        /// Its setter calls SetInt directly, unlike the world profile's scalar setters.
        /// </summary>
        public int PassFight {
            get {
                return this.GetInt("p1");
            }
            set {
                this.SetInt("p1", value);
            }
        }
    }
}
