namespace ETHotfix
{
    /// <summary>
    /// Messages pushed to a player's client by the mail. Guessed from the callers: the mail version
    /// goes out as the answer of MAIL_VERSION does ("version"); the mail boxes' versions take the
    /// push number after the last one MSGID names.
    /// </summary>
    public static class Pid
    {
        public const ushort MailVersion = MSGID.MAIL_VERSION;
        public const ushort MailBoxVersion = 524;
    }
}
