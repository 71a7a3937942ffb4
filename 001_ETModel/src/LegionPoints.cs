/*
 * Container of a legion's strongholds, stored under the key points, which creates each child as a
 * LegionPoint.
 */
using NLog;

namespace ETModel
{
    public class LegionPoints : ILegionContainer
    {
        public override string DataKey { get { return "points"; } }
        public LegionPoints(DDomain domain, DData db, bool isDirty = true, bool fromDomain = true) : base(domain, db, isDirty, fromDomain)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return new LegionPoint(this, index, entityDB, true);
        }

        public LegionPoint GetPoint(string guid)
        {
            return Query<LegionPoint>(guid);
        }

        /// <summary>
        /// Scans every point in turn and returns the first whose PointId matches, or null if none
        /// does. Unset points have PointId 0, so an id of 0 can match them.
        /// </summary>
        public LegionPoint GetPointById(int id)
        {
            foreach (LegionPoint point in Values)
            {
                if (point.PointId == id)
                {
                    return point;
                }
            }
            return null;
        }
    }
}
