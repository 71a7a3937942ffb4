using ETModel;

namespace ETHotfix
{
    public static class ProfitDataExtension
    {
        /// <summary>
        /// The whole part of the attribute of the PlayerAttrConfig row; 0 for an unknown row.
        /// </summary>
        public static int GetValueAsInt(this ProfitData self, int attrKey)
        {
            PlayerAttrConfig config = PlayerAttrConfigCategory.Instance.Get(attrKey);
            return config == null ? 0 : self.GetIntAttr(config.Attr);
        }
    }
}
