namespace ETModel
{
    public partial class Role
    {
        public void SendMessage(ushort opcode, byte[] data)
        {
            this.Player.SendMessage(opcode, data);
        }
    }
}
