namespace ETModel
{
    /// <summary>
    /// 秘境特殊事件子类型 (SecretMapConfig.SubType of a Special event). The numbers are guessed.
    /// </summary>
    public enum SecretMapSpecialType
    {
        Resist = 1,
        SubResist = 2,
        Buff = 3,
        Hero = 4,
        ChangeEvent = 5,
        ChangeEffect = 6,
        LightFog = 7,
        PreTrigger = 8,
        TriggerNode = 9,
    }
}
