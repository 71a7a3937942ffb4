namespace ETHotfix
{
    /// <summary>
    /// The record types of the task options a role's task targets count.
    /// </summary>
    public static class Task_Option
    {
        // Guessed from the caller (ChatComponentSystem.CMD_CHAT_SEND): kept clear of the numbers of
        // RecordType, RecordKey and RA.
        public const int sendChat = 1900;
    }
}
