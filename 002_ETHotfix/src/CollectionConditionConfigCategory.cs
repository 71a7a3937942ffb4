/*
 * Indexes condition rows by their Condition string after loading, skips NoUse rows and answers
 * lookups as GlobalAttrRequire values.
 */
using ETModel;
using System.Collections.Generic;
using System;

namespace ETHotfix
{
    [Config(-1073741568)]
    public class CollectionConditionConfigCategory : ACategory<CollectionConditionConfig>
    {
        private Dictionary<string, int> m_ConditionConfigs;
        public static CollectionConditionConfigCategory Instance;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            m_ConditionConfigs = new Dictionary<string, int>();
            dict.Foreach((key, value) =>
            {
                var info = value;
                if (info.NoUse)
                {
                    return;
                }
                // When two rows share a condition name, the first one visited keeps its
                // RequireType.
                if(!m_ConditionConfigs.ContainsKey(info.Condition))
                {
                    m_ConditionConfigs.Add(info.Condition, info.RequireType);
                }
                   
            });
        }

        /// <summary>
        /// Casts the stored integer to GlobalAttrRequire. An unknown condition, or one that only
        /// NoUse rows carry, yields None.
        /// </summary>
        public GlobalAttrRequire GetCollectionCondition(string condition)
        {
            if (m_ConditionConfigs.ContainsKey(condition))
                return (GlobalAttrRequire)m_ConditionConfigs[condition];
            return GlobalAttrRequire.None;
        }

        public override Type ConfigType => typeof(CollectionConditionConfig);

        public override string ConfigFile => "Collection/CollectionConditionConfig";

        /// <summary>
        /// Instance is assigned only after base.EndInit has run.
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
}
