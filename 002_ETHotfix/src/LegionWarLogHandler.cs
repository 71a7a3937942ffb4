/*
 * Legion log handler that stores its records under the type key "p3".
 */
using System;

namespace ETHotfix
{
    public class LegionWarLogHandler : ALegionLogHandler
    {
        #region 属性

        public override string Type => "p3";

        #endregion
    }
}
