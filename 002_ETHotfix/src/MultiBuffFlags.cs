namespace ETHotfix
{
    /// <summary>
    /// What a behaviour-tree buff entry carries besides its value (tested bit by bit). The bits' order is a guess.
    /// </summary>
    [System.Flags]
    public enum MultiBuffFlags
    {
        特效 = 1,
        其它 = 2,
        死亡绑定 = 4,
        前提增益 = 8,
    }
}
