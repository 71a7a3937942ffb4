using ETModel;

namespace ETHotfix
{
    public partial class secret_oper
    {
        /// <summary>
        /// Moves the role to another map of its current chapter (a chapter it has data for): the map
        /// is laid out (InitMap, from its birth node) if it wasn't yet.
        /// </summary>
        private void SecretmapMap(Player player, int map)
        {
            var info = player.Role.SecretMapInfo;
            int chapter = info.Chapter;
            if (!info.ExistChapterData(chapter))
            {
                return;
            }
            info.ChapterData.Set("Map", map);
            info.Datas = info.Datas;
            info.InitMap(chapter, map, 0);
        }
    }
}
