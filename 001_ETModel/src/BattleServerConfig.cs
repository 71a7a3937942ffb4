namespace ETModel
{
    /// <summary>
    /// The battle servers; Polling hands them out in turn.
    /// </summary>
    public class BattleServerConfigCategory : AServerConfigCategory<BattleServerConfig>
    {
        public static BattleServerConfigCategory Instance;

        private int next;

        public override AppType AppType => AppType.Battle;

        public override void Initialize()
        {
            base.Initialize();
            Instance = this;
        }

        /// <summary>
        /// The next battle server in turn, or null when there is none.
        /// </summary>
        public BattleServerConfig Polling()
        {
            if (this.m_Values.Count == 0)
            {
                return null;
            }

            this.next = (this.next + 1) % this.m_Values.Count;
            return this.m_Values[this.next];
        }
    }

    public class BattleServerConfig : AServerConfig
    {
        public override BattleServerConfig BattleServer => this;
    }
}
