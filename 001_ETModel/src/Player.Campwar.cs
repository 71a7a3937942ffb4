namespace ETModel
{
    public partial class Player
    {
        /// <summary>A message packed once for many players (PlayerSession's bytes form).</summary>
        public void SendMessage(ushort opcode, byte[] data)
        {
            this.Session?.SendMessage(opcode, data);
        }
    }
}
