/*
 * Record handler for type "p15" that keeps every base behaviour unchanged.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class CastleTrainCampDrawHightRecordHandler : ALogRecordHandler
    {
        public override string Type
        {
            get
            {
                return "p15";
            }
        }

    }

}
