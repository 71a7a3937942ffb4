using ETModel;

namespace ETHotfix
{
    public static partial class LogUtil
    {
        /// <summary>
        /// 收藏品激活
        /// </summary>
        public static void ArtifactActive(Player player, CollectionEns collection)
        {
            Write("artifactActive", player?.Role, $"{collection.ID} star {collection.Star}");
        }

        /// <summary>
        /// 收藏品升星 (with the collection points the star gives)
        /// </summary>
        public static void ArtifactStarUp(Player player, CollectionEns collection, int starCollect)
        {
            Write("artifactStarUp", player?.Role, $"{collection.ID} star {collection.Star} collect {starCollect}");
        }
    }
}
