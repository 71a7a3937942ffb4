using System.Collections.Generic;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// One castle panel: the unit position of each slot, and for each slot step the army and
    /// turret positions as x, y, z triples in ten-thousandths.
    /// </summary>
    public class CastleNode
    {
        public Dictionary<int, Vector3> Nodes;

        public List<int> Armys;

        public List<int> Turrets;

        /// <summary>
        /// After loading: a panel without slots gets an empty slot table.
        /// </summary>
        public void Init()
        {
            Nodes ??= new Dictionary<int, Vector3>();
        }
    }
}
