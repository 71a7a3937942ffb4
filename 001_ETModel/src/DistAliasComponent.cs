using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The dist aliases by dist id.
    /// </summary>
    public class DistAliasComponent : SingleComponent<DistAliasComponent>
    {
        public readonly Dictionary<int, DistAlias> DistAlias = new Dictionary<int, DistAlias>();
    }
}
