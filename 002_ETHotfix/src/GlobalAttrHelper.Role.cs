using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The rest of GlobalAttrHelper: a condition's multiplier read from the role's GlobalAttr records.
    /// </summary>
    public partial class GlobalAttrHelper
    {
        public int GetMultiply(Role role, GlobalAttrRequire require, int need, int limit)
        {
            return GetMultiply(require, need, limit, r => role.GetRecord(RecordType.GlobalAttr, (int)r));
        }
    }
}
