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
        /// <summary>
        /// The slots' unit positions as the panel file lists them, keyed by the slot number in
        /// string form (LitJson reads an object's keys as strings only).
        /// </summary>
        public Dictionary<string, Vector3> Slots;

        public Dictionary<int, Vector3> Nodes;

        public List<int> Armys;

        public List<int> Turrets;

        /// <summary>
        /// After loading: the slot table by slot number, from the file's slots (empty without).
        /// </summary>
        public void Init()
        {
            Nodes = new Dictionary<int, Vector3>();
            if (Slots == null)
            {
                return;
            }
            foreach (var slot in Slots)
            {
                Nodes[int.Parse(slot.Key)] = slot.Value;
            }
        }
    }
}
