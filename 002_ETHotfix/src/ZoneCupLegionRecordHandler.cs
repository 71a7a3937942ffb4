/*
 * Record handler for type "p20" that keeps every base behaviour unchanged.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class ZoneCupLegionRecordHandler : ALogRecordHandler
    {
        public override string Type
        {
            get
            {
                return "p20";
            }
        }
    }
}
