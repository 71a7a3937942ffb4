/*
 * Record handler for type "p28" that keeps every base behaviour unchanged.
 */
using ETModel;
using System;

namespace ETHotfix
{
    public sealed class CampWarBattlefieldRecordHandler : ALogRecordHandler
    {
        public override string Type
        {
            get
            {
                return "p28";
            }
        }
    }

}
