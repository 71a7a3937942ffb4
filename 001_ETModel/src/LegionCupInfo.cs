/*
 * Exposes a legion cup record under key "ci", whose slot p1 holds a list of team strings.
 */
using System.Collections.Generic;

namespace ETModel;

public class LegionCupInfo : ILegionObject
    {
        public override string DataKey => "ci";
        public LegionCupInfo(DDomain domain, DData db) : base(domain, db)
        {
        }

        public List<string> TeamList
        {
            get { return GetStringList("p1"); }
            set { Set("p1", value); }
        }
    }
