using ETModel;

namespace ETHotfix
{
    public static class CollectionContainerExtension
    {
        public static void Awake(this CollectionContainer self)
        {
            // Nothing to set up: the entries are read from the container as they are (it keeps no index).
        }
    }
}
