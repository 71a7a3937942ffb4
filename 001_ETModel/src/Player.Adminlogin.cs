namespace ETModel
{
    public partial class Player
    {
        /// <summary>
        /// The account without its channel code (the account key is "channel:account", ChannelHelper);
        /// null before login.
        /// </summary>
        public string AccountR => this.Account == null ? null : ChannelHelper.GetAccount(this.Account);

        /// <summary>
        /// The channel code of the account key; null before login.
        /// </summary>
        public string Channel => this.Account == null ? null : ChannelHelper.GetChannel(this.Account);

        /// <summary>
        /// The role's bag.
        /// </summary>
        public ItemContainer ItemContainer => this.Role.Items;

        /// <summary>
        /// The player's experience: its castle's (the castle's level is the player's).
        /// </summary>
        public long Exp => this.Castle?.Exp ?? 0;

        /// <summary>
        /// The opcode of the account push (its chat ban changed): guessed, after the server pushes
        /// of MSGID (500-523).
        /// </summary>
        public const ushort UserOpcode = 524;

        /// <summary>
        /// Sends the account to the client again, as it gets it at login ("user").
        /// </summary>
        public void SyncUser()
        {
            this.SendMessage(UserOpcode, new DData("user", this.User?.ExportForUser()));
        }
    }
}
