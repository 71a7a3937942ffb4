/*
 * Record handler for type "p8" that keeps every base behaviour unchanged.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class WishDraw2RecordHandler : ALogRecordHandler
    {
        public override string Type
        {
            get
            {
                return "p8";
            }
        }

    }
}
