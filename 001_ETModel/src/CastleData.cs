using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 堡垒面板数据 (Other/CastlePanel): the castle panels by name.
    /// </summary>
    public class CastleData
    {
        public Dictionary<string, CastleNode> Nodes = new Dictionary<string, CastleNode>();
    }
}
