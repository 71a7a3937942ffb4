namespace ETHotfix
{
    /// <summary>
    /// Text keys of the notices and errors the code returns.
    /// </summary>
    public static class SmartCode
    {
        // Guessed as the name itself.
        public const string MailDataErrorCode = "MailDataErrorCode";
        public const string RewardBoardPointsFull = "RewardBoardPointsFull";
    }
}
