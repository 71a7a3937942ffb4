namespace ETModel
{
    /// <summary>
    /// 收藏品: one collectible of a role, under its class id.
    /// </summary>
    public class CollectionEns : IRoleEntity
    {
        public static CollectionEns Create(DContainer container, string index, DData db, bool isDirty)
        {
            return new CollectionEns(container, index, db, isDirty);
        }

        /// <summary>
        /// The class id (the index).
        /// </summary>
        public int ID { get; protected set; }

        // The storage keys below ("star", "level", "act", "c<require>") are guessed.
        public int Star
        {
            get { return this.GetInt("star", 0); }
            set { this.SetInt("star", value); }
        }

        public int Level
        {
            get { return this.GetInt("level", 0); }
            set { this.SetInt("level", value); }
        }

        public bool IsActive
        {
            get { return this.GetBoolean("act", false); }
            set { this.SetBoolean("act", value); }
        }

        public CollectionEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }

        protected override void OnCreated()
        {
            int.TryParse(this.Index, out int id);
            this.ID = id;
        }

        public void SetActive()
        {
            this.IsActive = true;
        }

        public void AddStar(int star)
        {
            this.Star += star;
        }

        /// <summary>
        /// How many times the condition attribute of that GlobalAttrRequire was counted in.
        /// </summary>
        public int GetConditionLevel(int require)
        {
            return this.GetInt("c" + require, 0);
        }

        public void SetConditionLevel(int require, int level)
        {
            this.SetInt("c" + require, level);
        }
    }
}
