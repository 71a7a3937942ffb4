namespace ETHotfix
{
    [ETModel.ConfigAttribute(-1073741568)]
    public partial class AttrConfigCategory : ETModel.ACategory<AttrConfig>
    {
        /// <summary>
        /// Every access calls Initialize on the instance, so it relies on EndInit having set
        /// s_Instance first.
        /// </summary>
        public static AttrConfigCategory Instance
        {
            get
            {
                s_Instance.Initialize();
                return s_Instance;
            }
        }

        public override string ConfigFile => "Attr/AttrConfig";

        private System.Collections.Generic.Dictionary<string, AttrConfig> m_Configs;

        private static AttrConfigCategory s_Instance;

        public override void EndInit()
        {
            base.EndInit();

            s_Instance = this;
        }

        /// <summary>
        /// Builds an index by attribute key; the first row of a key wins.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();

            m_Configs = new System.Collections.Generic.Dictionary<string, AttrConfig>();
            foreach (AttrConfig value in dict.Values)
            {
                if (value.Key != null)
                    m_Configs.TryAdd(value.Key, value);
            }
        }

        /// <summary>
        /// Null for an unknown or empty key.
        /// </summary>
        public AttrConfig GetConfig(string attr)
        {
            AttrConfig result = null;
            if (attr != null)
                m_Configs.TryGetValue(attr, out result);
            return result;
        }

        /// <summary>
        /// Whether an attribute is a percentage (a known key that is not an IsValue one).
        /// </summary>
        public bool GetIsPercent(string attr)
        {
            AttrConfig config = GetConfig(attr);
            return config != null && !config.IsValue;
        }
    }
}
