/*
 * Integer codes for how an emoticon unlocks: by default, or through owning a figure item's dress.
 */
namespace ETHotfix {
    public class EmoticonUnlock
    {
        public const int None = 0;                  // 默认解锁
        public const int FigureItem = 1;            // 拥有FigureItem的时装就解锁
    }
}
