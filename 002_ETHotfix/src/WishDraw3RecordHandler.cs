/*
 * Record handler for type "p9" that keeps every base behaviour unchanged.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class WishDraw3RecordHandler : ALogRecordHandler
    {
        public override string Type
        {
            get
            {
                return "p9";
            }
        }

    }
}
