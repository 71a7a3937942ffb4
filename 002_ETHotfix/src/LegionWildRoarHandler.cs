/*
 * Legion log handler that stores its records under the type key "p4".
 */
using System;

namespace ETHotfix
{
    public class LegionWildRoarHandler : ALegionLogHandler
    {
        #region 属性

        public override string Type => "p4";

        #endregion
    }
}
