/*
 * Record handler for type "p27" that keeps every base behaviour unchanged.
 */
using ETModel;
using System;

namespace ETHotfix
{
    public sealed class CampWarBattleRecordHandler : ALogRecordHandler
    {
        public override string Type
        {
            get
            {
                return "p27";
            }
        }
    }

}
