namespace ETModel
{
    public partial class Role
    {
        public void SendMessage(ushort opcode, byte[] data)
        {
            this.Player.SendMessage(opcode, data);
        }

        /// <summary>
        /// The account the role belongs to, as its server profile keeps it.
        /// </summary>
        public string Account
        {
            get => this.SerProfile.Account;
            set => this.SerProfile.Account = value;
        }
    }
}
