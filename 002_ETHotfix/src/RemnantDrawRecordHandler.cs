/*
 * Record handler for type "p6" that keeps every base behaviour unchanged.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class RemnantDrawRecordHandler : ALogRecordHandler
    {
        public override string Type
        {
            get
            {
                return "p6";
            }
        }

    }
}
