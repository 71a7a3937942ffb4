namespace ETModel
{
    public partial class Player
    {
        /// <summary>
        /// Whether the player came in through a client login (Player.Login): a player only loaded to
        /// run an action has not, and runs its pushes and EnterWorld first
        /// (PlayerComponentSystem.LoginAndRun).
        /// </summary>
        public bool IsLogined { get; set; }

        /// <summary>
        /// The account the client logged in with (LoginParameter.BuildUser); null until then.
        /// </summary>
        public User User { get; private set; }

        public string Account => this.User?.Account;

        public void Login(User user)
        {
            this.User = user;
            this.IsLogined = true;
        }

        /// <summary>
        /// The opcode of a horn (an announcement line) sent to the client: guessed, after the prompt
        /// messages 500-504 (PlayerComponentSystem.Confirm, Option, Notice).
        /// </summary>
        public const ushort HornOpcode = 505;

        /// <summary>
        /// A horn to this player alone: its type and the values its text is filled with, as the
        /// servers pass it on (MsgArgs.BuildHornArgs).
        /// </summary>
        public void Horn(int type, params object[] args)
        {
            this.SendMessage(HornOpcode, new DData("type", type, "list", args));
        }
    }
}
