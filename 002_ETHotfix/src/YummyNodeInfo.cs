namespace ETHotfix
{

    /// <summary>
    /// 节点信息
    /// </summary>
    [System.Serializable]
    public class YummyNodeInfo : DiceMapNodeInfo
    {
    }
}
