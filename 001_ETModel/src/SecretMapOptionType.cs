namespace ETModel
{
    /// <summary>
    /// 秘境选项子类型 (SecretMapConfig.SubType of an Option event); CMD_SECRETMAP_OPTION reads it
    /// without telling its kinds apart.
    /// </summary>
    public enum SecretMapOptionType
    {
    }
}
