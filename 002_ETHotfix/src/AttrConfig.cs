/*
 * Holds one row of the attribute table and fills its fields from the row's columns on first use.
 * Each property getter calls Initialize before returning its field, so whichever property is read
 * first loads all five, and later calls skip the reads once m_Initialized is set.
 */
namespace ETHotfix
{
    /// <summary>
    /// One attribute of the attribute table: its key, whether it is a debuff, a plus attribute
    /// or an integer value, and the attribute it binds to.
    /// </summary>
    public partial class AttrConfig : ETModel.IConfig
    {
        public string Key
        {
            get
            {
                // Loads the row before reading, so Key is never returned as its unset default.
                this.Initialize();
                return this.m_Key;
            }
            protected set { this.m_Key = value; }
        }
        protected string m_Key;
        public bool Debuff
        {
            get
            {
                this.Initialize();
                return this.m_Debuff;
            }
            protected set { this.m_Debuff = value; }
        }
        protected bool m_Debuff;
        public bool IsPlus
        {
            get
            {
                this.Initialize();
                return this.m_IsPlus;
            }
            protected set { this.m_IsPlus = value; }
        }
        protected bool m_IsPlus;
        // 整数类属性，否则为百分比
        public bool IsValue
        {
            get
            {
                this.Initialize();
                return this.m_IsValue;
            }
            protected set { this.m_IsValue = value; }
        }
        protected bool m_IsValue;
        public string BindAttr
        {
            get
            {
                this.Initialize();
                return this.m_BindAttr;
            }
            protected set { this.m_BindAttr = value; }
        }
        protected string m_BindAttr;

        public override bool Initialize()
        {
            if (m_Initialized)
                return false;

            // The key comes from column a, not a column named Key; AttrConfigCategory indexes rows
            // by this value.
            Key = this.QueryString("a");
            Debuff = this.QueryBoolean("Debuff");
            IsPlus = this.QueryBoolean("IsPlus");
            IsValue = this.QueryBoolean("IsValue");
            BindAttr = this.QueryString("BindAttr");

            // Returns false when already initialized, else whatever the base reports.
            return base.Initialize();
        }
    }
}
