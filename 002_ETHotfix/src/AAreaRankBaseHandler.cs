/*
 * Gives area rank handlers a fixed service number of 1 and returns the requested sub-type
 * unchanged.
 */
using ETModel;

namespace ETHotfix
{
    public abstract class AAreaRankBaseHandler : AAreaRankHandler
    {
        protected override int Service { get => 1; }
        
        public override int BuildSubType(IPlayServiceProxy handler, int subType)
        {
            return subType;
        }
    }
}
