/*
 * Record handler for type "p7" that keeps every base behaviour unchanged.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class WishDrawRecordHandler : ALogRecordHandler
    {
       
        public override string Type
        {
            get
            {
                return "p7";
            }
        }

    }
}
