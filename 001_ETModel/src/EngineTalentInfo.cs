namespace ETModel
{
    /// <summary>
    /// 堡垒天赋: the castle engine's talents. Level counts the upgrades bought in all (reset to 0 by
    /// a talent reset); each talent's own level is one fragment of StarValue, under the talent's
    /// config id; the bonus flags mark the talents whose bonus was taken.
    /// </summary>
    public class EngineTalentInfo : IRoleObject
    {
        // The keys and the 8-bit width of a talent's level are guessed: no file shows them.
        public static readonly FragmentValue StarValue = new FragmentValue("st", 8);

        private static readonly BitFlagValue s_Bonus = new BitFlagValue("bn", 1);

        public override string DataKey => RedisConst.KEY_USER_ENGINETALENT;

        public EngineTalentInfo(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        public int Level
        {
            get { return GetInt("lv", 0); }
            set { SetInt("lv", value); }
        }

        public int GetLevel(int id) => StarValue.Get(this, id);

        public void SetLevel(int id, int level) => StarValue.Set(this, id, level);

        public void AddLevel(int id, int value) => StarValue.Add(this, id, value);

        public bool CheckEngineTalentBonus(int id) => s_Bonus.Check(this, id);

        public void SetEngineTalentBonus(int id, bool flag) => s_Bonus.Set(this, id, flag);
    }
}
