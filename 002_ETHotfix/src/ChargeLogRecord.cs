/*
 * Record handler for type "p26" that keeps every base behaviour unchanged.
 */
using ETModel;
using System;

namespace ETHotfix
{
    public class ChargeLogRecord : ALogRecordHandler
    {
        public override string Type
        {
            get
            {
                return "p26";
            }
        }
    }
}
