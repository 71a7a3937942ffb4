namespace ETHotfix
{
    /// <summary>
    /// 地图节点数据（序号）
    /// </summary>
    [System.Serializable]
    public class DiceMapNodeInfo
    {
        public int Index;       // 节点序号
        public int SubIndex;    // 子节点序号
    }
}
