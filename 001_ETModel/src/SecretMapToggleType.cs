namespace ETModel
{
    /// <summary>
    /// 秘境机关子类型 (SecretMapConfig.SubType of a Toggle event). The numbers are guessed.
    /// </summary>
    public enum SecretMapToggleType
    {
        Open = 1,
        Move = 2,
        Switch = 3,
    }
}
