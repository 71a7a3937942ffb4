using UnityEngine;

namespace ETHotfix
{
    /// <summary>
    /// 秘境地图节点数据: its place, type (SecretMapNodeType, 0 plain), event config (SecretMapConfig,
    /// 0 none) and model.
    /// </summary>
    [System.Serializable]
    public class SecretMapNodeInfo
    {
        public int X;
        public int Y;
        public int Type;            // 节点类型
        public int Config;          // 事件配置
        public string Prefab;       // 预制模型

        public Vector2Int Coordinate()
        {
            return new Vector2Int(X, Y);
        }

        public int Node()
        {
            return SecretMapLvInfo.Vec2Int(Coordinate());
        }

        public string GetPrefab()
        {
            return Prefab;
        }
    }
}
