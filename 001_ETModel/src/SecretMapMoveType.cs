namespace ETModel
{
    /// <summary>
    /// 秘境移动子类型 (SecretMapConfig.SubType of a Move event): move the event, pull it to the
    /// player, or teleport the player. The numbers are guessed.
    /// </summary>
    public enum SecretMapMoveType
    {
        None = 0,
        Self = 1,
        Teleport = 2,
    }
}
