namespace ETModel
{
    /// <summary>
    /// 鱼: a kind of fish the role has caught, indexed by its fish id: how many are held (Amount)
    /// and their price, the biggest size caught, and the fish's level and experience.
    /// </summary>
    public class FishEns : IRoleEntity
    {
        public static FishEns Create(DContainer container, string index, DData db, bool isDirty)
        {
            return new FishEns(container, index, db, isDirty);
        }

        public int FishId { get; private set; }

        // The keys are guessed.
        public int Amount
        {
            get { return GetInt("n", 0); }
            set { SetInt("n", value); }
        }

        public int FishSize
        {
            get { return GetInt("s", 0); }
            set { SetInt("s", value); }
        }

        public int FishPrice
        {
            get { return GetInt("p", 0); }
            set { SetInt("p", value); }
        }

        public int FishLevel
        {
            get { return GetInt("lv", 0); }
            set { SetInt("lv", value); }
        }

        public int FishExp
        {
            get { return GetInt("exp", 0); }
            set { SetInt("exp", value); }
        }

        public FishEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }

        protected override void OnCreated()
        {
            this.FishId = int.TryParse(this.Index, out int id) ? id : 0;
        }
    }
}
