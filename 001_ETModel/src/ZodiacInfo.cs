namespace ETModel
{
    /// <summary>
    /// 星宫: the role's level of each star (by ZodiacConfig id) and the level of its stele.
    /// </summary>
    public class ZodiacInfo : IRoleObject
    {
        /// <summary>
        /// The level of each star by its id; a team's copy of the data is read with it too
        /// (BattleTeamData, PlayerCompareConfigCategory). Key and width guessed from the callers.
        /// </summary>
        public static readonly FragmentValue s_StarValue = new FragmentValue("0a", 8);

        public override string DataKey => RedisConst.KEY_USER_ZODIAC;

        public ZodiacInfo(DDomain domain, DData db) : base(domain, db, true, true) { }

        /// <summary>
        /// 星碑等级 (a team's copy is read under "lv", BattleTeamData.RefreshZodiac).
        /// </summary>
        public int SteleLevel
        {
            get => GetInt("lv", 0);
            set => CompareSetInt("lv", value, 0);
        }

        public int GetLevel(int id)
        {
            return s_StarValue.Get(this, id);
        }

        public void SetLevel(int id, int level)
        {
            s_StarValue.Set(this, id, level);
        }

        public void AddLevel(int id, int level)
        {
            s_StarValue.Add(this, id, level);
        }
    }
}
