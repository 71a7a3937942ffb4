namespace ETHotfix
{
    public partial class AttrConfigCategory
    {
        /// <summary>
        /// The attribute row of a key: its own row, or for an extended attribute (ExtAttrConfig) the
        /// row of the attribute it extends, with isBindExt true; (null, false) for an unknown key.
        /// </summary>
        public (AttrConfig config, bool isBindExt) GetFullConfig(string key)
        {
            AttrConfig config = GetConfig(key);
            if (config != null)
                return (config, false);
            ExtAttrConfig extConfig = key == null ? null : ExtAttrConfigCategory.Instance.GetConfig(key);
            if (extConfig != null)
                return (Get(extConfig.KeyStr), true);
            return (null, false);
        }

        /// <summary>
        /// The row that rules a key's value: its own row, or for an extended attribute the row of
        /// the attribute its row binds to (as AttrGroupExtensions reads it), else its row.
        /// </summary>
        public AttrConfig GetFinalConfig(string key)
        {
            var (config, isBindExt) = GetFullConfig(key);
            if (config == null || !isBindExt)
                return config;
            return GetConfig(config.BindAttr) ?? config;
        }
    }
}
