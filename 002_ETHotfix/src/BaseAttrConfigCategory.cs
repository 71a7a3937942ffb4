/*
 * Abstract category of BaseAttrConfig rows whose initialization adds nothing to the base.
 */
using ETModel;

namespace ETHotfix
{

    public abstract class BaseAttrConfigCategory : ACategory<BaseAttrConfig>
    {
        protected override void OnInitialized()
        {
            base.OnInitialized();
        }
    }
}
