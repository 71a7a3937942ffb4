using System;
using System.Collections.Generic;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// 寻路: the grid of a map's nodes (each walkable or an obstacle) and who is next to whom on it,
    /// shared by every player on that map (SecretMapHelper, DiceMapHelper). An enable func, when
    /// set, leaves out the nodes it refuses. Both grids step to the four side neighbours (guessed
    /// from the square grid's name).
    /// </summary>
    public class AStarPathComponent : Component
    {
        private static readonly Vector2Int[] s_SquareNear = { new Vector2Int(0, 1), new Vector2Int(0, -1), new Vector2Int(1, 0), new Vector2Int(-1, 0) };

        private readonly Dictionary<Vector2Int, AStarNodeType> m_Nodes = new Dictionary<Vector2Int, AStarNodeType>();

        private Func<Vector2Int, bool> m_EnableFunc;

        /// <summary>
        /// Starts an empty grid (both types step the same way).
        /// </summary>
        public void InitMap(AStarType type)
        {
            this.m_Nodes.Clear();
        }

        public void AddMapNode(Vector2Int coordinate, AStarNodeType type)
        {
            this.m_Nodes[coordinate] = type;
        }

        /// <summary>
        /// Null lets every node in.
        /// </summary>
        public void SetEnableFunc(Func<Vector2Int, bool> func)
        {
            this.m_EnableFunc = func;
        }

        private bool IsEnable(Vector2Int coordinate)
        {
            return this.m_Nodes.ContainsKey(coordinate) && (this.m_EnableFunc == null || this.m_EnableFunc(coordinate));
        }

        /// <summary>
        /// Whether to is a neighbour of from on the map (a node is not its own neighbour).
        /// </summary>
        public bool CheckIsNear(Vector2Int from, Vector2Int to)
        {
            if (!this.IsEnable(to))
            {
                return false;
            }

            foreach (Vector2Int near in s_SquareNear)
            {
                if (from.x + near.x == to.x && from.y + near.y == to.y)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds the map's nodes up to around steps from the centre (the centre too) to dict, each
        /// with whether it is walkable; the steps go through walkable nodes only.
        /// </summary>
        public void GetNearDict(Vector2Int center, Dictionary<Vector2Int, bool> dict, int around)
        {
            if (!this.IsEnable(center))
            {
                return;
            }

            List<Vector2Int> ring = new List<Vector2Int> { center };
            dict[center] = this.m_Nodes[center] != AStarNodeType.Obstacle;
            for (int step = 0; step < around && ring.Count > 0; step++)
            {
                List<Vector2Int> next = new List<Vector2Int>();
                foreach (Vector2Int p in ring)
                {
                    if (this.m_Nodes[p] == AStarNodeType.Obstacle && p != center)
                    {
                        continue;
                    }

                    foreach (Vector2Int near in s_SquareNear)
                    {
                        Vector2Int q = new Vector2Int(p.x + near.x, p.y + near.y);
                        if (dict.ContainsKey(q) || !this.IsEnable(q))
                        {
                            continue;
                        }

                        dict[q] = this.m_Nodes[q] != AStarNodeType.Obstacle;
                        next.Add(q);
                    }
                }

                ring = next;
            }
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            this.m_Nodes.Clear();
            this.m_EnableFunc = null;
        }
    }
}
