/*
 * Record handler for type "p23" that keeps every base behaviour unchanged.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class ShapeDrawRecordHandler : ALogRecordHandler
    {
        public override string Type
        {
            get
            {
                return "p23";
            }
        }

    }
}
