namespace ETModel
{
    /// <summary>
    /// 秘境事件类型 (SecretMapConfig.Type). 1 is the collection event (secret_oper checks Type 1 for
    /// its SecretMapAssignType sub types); the other numbers are guessed. LightFog is also the state a
    /// lit fog node gets (CMD_SECRETMAP_SPECIAL).
    /// </summary>
    public enum SecretMapEventType
    {
        Default = 0,
        Collection = 1,
        Product = 2,
        Monster = 3,
        Nest = 4,
        Case = 5,
        Option = 6,
        GamePoint = 7,
        Special = 8,
        Toggle = 9,
        Move = 10,
        Turret = 11,
        LightFog = 12,
    }
}
