using ETModel;

namespace ETHotfix
{
    public static class HolyItemContainerExtension
    {
        public static void Awake(this HolyItemContainer self)
        {
            // Nothing to set up: the entries are read from the container as they are (it keeps no index).
        }
    }
}
