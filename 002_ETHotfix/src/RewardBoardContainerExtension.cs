using ETModel;

namespace ETHotfix
{
    public static class RewardBoardContainerExtension
    {
        public static void Awake(this RewardBoardContainer self)
        {
            // Nothing to set up: the entries are read from the container as they are (it keeps no index).
        }
    }
}
