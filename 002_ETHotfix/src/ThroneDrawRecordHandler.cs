/*
 * Record handler for type "p24" that keeps every base behaviour unchanged.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class ThroneDrawRecordHandler : ALogRecordHandler
    {
        public override string Type
        {
            get
            {
                return "p24";
            }
        }

    }
}
