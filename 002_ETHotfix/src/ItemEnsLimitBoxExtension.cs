using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 限制宝箱: the highest level tier of a limited box already paid, kept on the box item (the key is guessed).
    /// </summary>
    public static class ItemEnsLimitBoxExtension
    {
        public static int GetLevelLimitBox(this ItemEns self)
        {
            return self.GetInt("llb", 0);
        }

        public static void SetLevelLimitBox(this ItemEns self, int level)
        {
            self.SetInt("llb", level);
        }
    }
}
