namespace ETModel
{
    /// <summary>
    /// 能量芯片: the power chip level the role reached; each level up to it adds its PowerChipConfig
    /// attribute. (The class name and the level's key are guessed: the callers only read
    /// Role.PowerChip.)
    /// </summary>
    public class PowerChipInfo : IRoleObject
    {
        public override string DataKey => RedisConst.KEY_USER_POWERCHIP;

        public PowerChipInfo(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        public int Level
        {
            get { return GetInt("lv", 0); }
            set { SetInt("lv", value); }
        }
    }
}
