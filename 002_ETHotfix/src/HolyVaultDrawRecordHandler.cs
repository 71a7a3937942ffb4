/*
 * Record handler for type "p21" that keeps every base behaviour unchanged.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class HolyVaultDrawRecordHandler : ALogRecordHandler
    {
        public override string Type
        {
            get
            {
                return "p21";
            }
        }

    }
}
