/*
 * Record handler for type "draw" that keeps every base behaviour unchanged.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class DrawRecordHandler : ALogRecordHandler
    {
        public override string Type
        {
            get
            {
                return "draw";
            }
        }
    }
}
