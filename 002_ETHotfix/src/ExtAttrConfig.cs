/*
 * Holds one extended-attribute row whose values are read lazily. Each property getter first calls
 * Initialize, which on its first run reads the "a", "k" and "s" columns and then hands over to the
 * base.
 */
namespace ETHotfix
{
    /// <summary>
    /// ExtAttrConfig is Config
    /// </summary>
    public class ExtAttrConfig : ETModel.IConfig
    {
        // 是否负面
        public bool Debuff;

        /// <summary>
        /// Key is the string that ExtAttrConfigCategory indexes these rows by.
        /// </summary>
        public string Key
        {
            get
            {
                this.Initialize();
                return this.m_Key;
            }
            protected set { this.m_Key = value; }
        }
        protected string m_Key;
        public int KeyStr
        {
            get
            {
                this.Initialize();
                return this.m_KeyStr;
            }
            protected set { this.m_KeyStr = value; }
        }
        protected int m_KeyStr;
        public int SubKey
        {
            get
            {
                this.Initialize();
                return this.m_SubKey;
            }
            protected set { this.m_SubKey = value; }
        }
        protected int m_SubKey;


        /// <summary>
        /// Marks this row as carrying no bonus data.
        /// </summary>
        public ExtAttrConfig()
        {
            m_HasBonus = false;
        }
        public override bool Initialize()
        {
            // Later calls return false without reading the columns again.
            if (m_Initialized)
                return false;

            // Only setters are used here, because reading a getter would re-enter Initialize while
            // m_Initialized is still false.
            Key = this.QueryString("a");
            KeyStr = this.QueryInt("k");
            SubKey = this.QueryInt("s");


            return base.Initialize();
        }
    }
}
