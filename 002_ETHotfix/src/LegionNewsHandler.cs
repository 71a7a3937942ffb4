/*
 * Legion log handler that stores its records under the type key "p1".
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class LegionNewsHandler : ALegionLogHandler
    {
        #region 属性

        public override string Type => "p1";

        #endregion
    }
}
