namespace ETModel
{
    /// <summary>
    /// 机甲锻造厂: the role's engram forge (forge level and experience, battle level, draws since the last guaranteed one and the guarantee).
    /// </summary>
    public class EngramForgeInfo : IRoleObject
    {
        /// <summary>
        /// Each custom entry's level, by id (the encode key and length are guessed).
        /// </summary>
        public static readonly FragmentValue CustomLevelValue = new FragmentValue("0a", 8);

        public override string DataKey => RedisConst.KEY_UESER_ENGRAMFORGE_INFO;

        public EngramForgeInfo(DDomain domain, DData db) : base(domain, db, true, true) { }

        public int ForgeLevel
        {
            get { return GetInt("p1", 0); }
            set { SetInt("p1", value); }
        }

        public int ForgeExp
        {
            get { return GetInt("p2", 0); }
            set { SetInt("p2", value); }
        }

        public int BattleLevel
        {
            get { return GetInt("p3", 0); }
            set { SetInt("p3", value); }
        }

        public int DrawNum
        {
            get { return GetInt("p4", 0); }
            set { SetInt("p4", value); }
        }

        public int Guarantee
        {
            get { return GetInt("p5", 0); }
            set { SetInt("p5", value); }
        }
    }
}
