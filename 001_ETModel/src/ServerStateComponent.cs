namespace ETModel
{
    /// <summary>
    /// This server's state (ServerState): players' logins and commands are refused unless it is
    /// normal. A server starts open.
    /// </summary>
    public class ServerStateComponent : SingleComponent<ServerStateComponent>
    {
        private int state = ServerState.Normal;

        public bool IsNormal => ServerState.IsNormal(this.state);

        public int GetState()
        {
            return this.state;
        }

        public bool CheckState(int expected)
        {
            return this.state == expected;
        }

        public ETTask SetState(int value)
        {
            this.state = value;
            return ETTask.CompletedTask;
        }
    }
}
