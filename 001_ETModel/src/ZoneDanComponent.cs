/*
 * Singleton state for the zone dan feature: a timer, its data, a scanner, a set of busy string ids
 * and the open battles keyed by battle id. ZoneDanBattle records both sides of a fight with their
 * names and ranks. Create stamps each battle with a new id and an expiry time.
 */
using System.Collections.Generic;

namespace ETModel
{
    public class ZoneDanComponent : SingleComponent<ZoneDanComponent>
    {
        public ChainTimer Timer;
        public ZoneDan Data;
        public Scanner Scanner;
		/// <summary>
		/// A string is either in the set or not, so adding it twice has no extra effect.
		/// </summary>
		public HashSet<string> BusyList = new HashSet<string>();
        public Dictionary<long, ZoneDanBattle> Battles = new Dictionary<long, ZoneDanBattle>();
    }
    
    public class ZoneDanBattle
    {
        public long ID;
        public string Attacker;
        public string AtkName;
        public int AtkRank;
        public string Defender;
        public string DefName;
        public int DefRank;
        public long ExpiredTime;

        /// <summary>
        /// expired is added straight to DateMgr.Game.Now, so it is in the same unit as Now: with
        /// Now at 1000 and the default of 10, ExpiredTime is 1010.
        /// </summary>
        public static ZoneDanBattle Create(string attacker, string atkName, int atkRank, 
            string defender, string defName, int defRank, int expired = 10)
        {
            return new ZoneDanBattle
            {
                ID = IdGenerater.GenerateId(),
                Attacker = attacker, AtkName = atkName, AtkRank = atkRank,
                Defender = defender, DefName = defName, DefRank = defRank,
                ExpiredTime = DateMgr.Game.Now + expired,
            };
        }
    }
}
