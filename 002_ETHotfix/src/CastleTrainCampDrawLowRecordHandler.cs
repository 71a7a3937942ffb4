/*
 * Record handler for type "p14" that keeps every base behaviour unchanged.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class CastleTrainCampDrawLowRecordHandler : ALogRecordHandler
    {
        public override string Type
        {
            get
            {
                return "p14";
            }
        }

    }
}
