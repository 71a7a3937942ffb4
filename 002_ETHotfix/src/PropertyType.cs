namespace ETHotfix
{
    /// <summary>
    /// Extra messages (Player.AddExtraMessage) telling the client a setting of its profile changed.
    /// </summary>
    public enum PropertyType
    {
        // Guessed from the callers (CMD_SETFIGHTSPEED, CMD_SETFIGHTAUTO): numbers after ExtraMessageType's and ExtraMessageID's.
        ExtraMessage_FightSpeed = 126,
        ExtraMessage_Tactics = 127,
    }
}
