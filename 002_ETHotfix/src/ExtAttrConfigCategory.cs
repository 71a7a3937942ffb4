/*
 * Keeps the ExtAttrConfig rows and publishes itself as a static singleton when EndInit runs. After
 * initialization it indexes the rows by Key, so attributes can be looked up by name. The Instance
 * getter calls Initialize on the stored object before returning it.
 */
namespace ETHotfix
{
    [ETModel.ConfigAttribute(-1073741568)]
    public class ExtAttrConfigCategory : ETModel.ACategory<ExtAttrConfig>
    {
        public static ExtAttrConfigCategory Instance
        {
            get
            {
                // Requires EndInit to have run first; until then s_Instance is null and this line
                // throws.
                s_Instance.Initialize();
                return s_Instance;
            }
        }

        public override System.Type ConfigType => typeof(ExtAttrConfig);

        public override string ConfigFile => "Attr/ExtAttrConfig";

        private System.Collections.Generic.Dictionary<string, ExtAttrConfig> m_Configs;

        private static ExtAttrConfigCategory s_Instance;

        public override void EndInit()
        {
            base.EndInit();

            s_Instance = this;
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            m_Configs = new System.Collections.Generic.Dictionary<string, ExtAttrConfig>();
            // When several rows share a Key, the first one visited is kept and later ones are
            // ignored.
            dict.Foreach((int key, ExtAttrConfig value) =>
            {
                if (!m_Configs.ContainsKey(value.Key))
                    m_Configs[value.Key] = value;
            });
        }

        /// <summary>
        /// Returns null for an unknown key. A null key makes the dictionary throw
        /// ArgumentNullException.
        /// </summary>
        public ExtAttrConfig GetConfig(string attr)
        {
            ExtAttrConfig result;
            m_Configs.TryGetValue(attr, out result);
            return result;
        }

        public bool HasConfig(string attr)
        {
            return m_Configs.ContainsKey(attr);
        }
    }
}
