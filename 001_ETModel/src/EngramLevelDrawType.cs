namespace ETModel
{
    /// <summary>
    /// 机魂锻造抽取类型, sent with TaskEnum.EngramForgeTargetPromote. The number is guessed.
    /// </summary>
    public enum EngramLevelDrawType
    {
        Normal = 0,
    }
}
