/*
 * Loads the reward mail table from the configured file, indexes the rows by GiftId once loading
 * finishes, and publishes itself as the static Instance in EndInit. Code that reads Instance
 * before EndInit has run sees null.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [ConfigAttribute(4095)]
    public class EmallRewardConfigCategory : ACategory<EmallRewardConfig>
    {
        protected Dictionary<string, EmallRewardConfig> m_Configs;
        
        public static EmallRewardConfigCategory Instance;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            m_Configs = new Dictionary<string, EmallRewardConfig>();
            foreach (var c in dict.Values)
            {
                // Reading GiftId triggers each row's lazy Initialize; a duplicate or null GiftId
                // makes Add throw.
                m_Configs.Add(c.GiftId, c);
            }
        }

        public EmallRewardConfig GetConfig(string key)
        {
            // Null or empty keys return null without consulting the dictionary.
            if (string.IsNullOrEmpty(key))
                return null;
            return m_Configs.GetValue(key);
        }

        public override System.Type ConfigType => typeof(EmallRewardConfig);

        public override string ConfigFile => "Cluster/Config/EmallRewardConfig";

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
}
