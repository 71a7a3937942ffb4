namespace ETModel
{
    /// <summary>
    /// The inner commands the account server sends a game server about an account's player.
    /// </summary>
    public enum UserOperType : ushort
    {
        /// <summary>
        /// Log the player ("uid") out, with the reason ("msg"); the number is the one
        /// AccountServerComponentSystem.ReportLogin sends for the same kick.
        /// </summary>
        Kick = 7003,
    }
}
