/*
 * Legion log handler that stores its records under the type key "p2".
 */
using System;

namespace ETHotfix
{
    public class LegionAidLogHandler : ALegionLogHandler
    {
        #region 属性

        public override string Type => "p2";

        #endregion
    }
}
