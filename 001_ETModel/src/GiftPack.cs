namespace ETModel
{
    /// <summary>
    /// 推送礼包: one gift pack pushed to the role, one per pack type (the index is the type as
    /// text): the row of the type's table it offers, when it was pushed, until when it may be
    /// bought, when it was bought, the unit it carries and the custom pools chosen per slot.
    /// The field keys are guessed.
    /// </summary>
    public class GiftPack : IRoleEntity
    {
        public int Type { get; private set; }

        /// <summary>
        /// The row (GiftPackConfig) of the type's table.
        /// </summary>
        public int ConfigId { get { return GetInt("c", 0); } set { SetInt("c", value); } }

        public int StartTime { get { return GetInt("st", 0); } set { SetInt("st", value); } }

        public int ExpireTime { get { return GetInt("et", 0); } set { SetInt("et", value); } }

        public int BuyTime { get { return GetInt("bt", 0); } set { SetInt("bt", value); } }

        /// <summary>
        /// The unit the pack was pushed for; it takes the place of a role-type first bonus.
        /// </summary>
        public int Payload { get { return GetInt("p", 0); } set { SetInt("p", value); } }

        public GiftPack(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }

        public static GiftPack Create(DContainer container, string index, DData db, bool isDirty)
        {
            return new GiftPack(container, index, db, isDirty);
        }

        protected override void OnCreated()
        {
            Type = int.Parse(Index);
        }

        public bool IsPurchased()
        {
            return BuyTime > 0;
        }

        public bool IsExpired()
        {
            return DateMgr.Game.Now >= ExpireTime;
        }

        /// <summary>
        /// Still offered: neither bought nor expired.
        /// </summary>
        public bool IsValid()
        {
            return !IsPurchased() && !IsExpired();
        }

        /// <summary>
        /// A pack of a spaced (Span) type blocks a new push of the type until its time is over,
        /// bought or not (guessed).
        /// </summary>
        public bool IsInCooling()
        {
            return !IsExpired();
        }

        /// <summary>
        /// The pool (GiftPacksPoolConfig) chosen for a custom slot (slots count from 1), 0 for none.
        /// </summary>
        public int GetCustom(int slot)
        {
            return GetData("cu")?.QueryInt(slot.ToString(), 0) ?? 0;
        }

        public void SetCustom(int slot, int poolId)
        {
            DData custom = GetData("cu") ?? new DData();
            custom[slot.ToString()] = poolId;
            SetData("cu", custom);
        }
    }
}
