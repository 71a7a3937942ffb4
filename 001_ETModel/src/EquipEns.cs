namespace ETModel
{
    /// <summary>
    /// 装备: an item that levels, stars, strengthens and awakens; whether it is worn is up to its
    /// kind (a hero's equipment, a throne).
    /// </summary>
    public class EquipEns : ItemEns
    {
        public EquipEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }

        /// <summary>
        /// A piece made outside a container too (EquipEnsExtension.GenerateEquips): new data, so dirty unless told.
        /// </summary>
        public static new EquipEns Create(DContainer container, string index, DData db, bool isDirty = true)
        {
            return new EquipEns(container, index, db, isDirty);
        }

        public virtual int Level
        {
            get { return GetInt("lv", 0); }
            set { SetInt("lv", value); }
        }

        public int Exp
        {
            get { return GetInt("ex", 0); }
            set { SetInt("ex", value); }
        }

        public int Star
        {
            get { return GetInt("st", 0); }
            set { SetInt("st", value); }
        }

        //强化等级
        public int SLevel
        {
            get { return GetInt("sl", 0); }
            set { SetInt("sl", value); }
        }

        //觉醒
        public int Awake
        {
            get { return GetInt("aw", 0); }
            set { SetInt("aw", value); }
        }

        public int AwakeExp
        {
            get { return GetInt("ae", 0); }
            set { SetInt("ae", value); }
        }

        /// <summary>
        /// Whether the piece has grown on its own (levels, stars, strengthening or awakening), so it is
        /// kept as its own entry rather than stacked by class id (Role.AddBagEquip).
        /// </summary>
        public bool IsUnaided
        {
            get { return this.Level > 0 || this.Exp > 0 || this.Star > 0 || this.SLevel > 0 || this.Awake > 0 || this.AwakeExp > 0; }
        }

        public virtual bool IsEquip
        {
            get { return false; }
        }
    }
}
