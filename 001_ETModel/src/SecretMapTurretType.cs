namespace ETModel
{
    /// <summary>
    /// 秘境炮台子类型 (SecretMapConfig.SubType of a Turret event). The numbers are guessed.
    /// </summary>
    public enum SecretMapTurretType
    {
        FixedTurret = 1,
        PatrolTurret = 2,
        RandomTurret = 3,
        OptionTurret = 4,
    }
}
