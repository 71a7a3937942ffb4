namespace ETModel
{
    /// <summary>
    /// Pushes to the players loaded on this server (those without a session get nothing).
    /// </summary>
    public partial class PlayerComponent
    {
        public void Broadcast(ushort opcode, DData data)
        {
            foreach (Player player in this.GetAll())
            {
                player.SendMessage(opcode, data);
            }
        }

        public void Send(string guid, ushort opcode, DData data)
        {
            this.Get(guid)?.SendMessage(opcode, data);
        }
    }
}
