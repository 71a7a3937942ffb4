namespace ETModel
{
    /// <summary>
    /// 秘境地图节点类型 (SecretMapNodeInfo.Type; 0 is a plain node). The numbers are guessed.
    /// </summary>
    public enum SecretMapNodeType
    {
        Birth = 1,
        Event = 2,
        Obstacle = 3,
        TransmitEnter = 4,
    }
}
