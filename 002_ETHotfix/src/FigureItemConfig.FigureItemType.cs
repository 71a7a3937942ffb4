namespace ETHotfix
{
    public partial class FigureItemConfig
    {
        /// <summary>
        /// What a figure item is (its ChildType). Head is 1, the child type whose rows carry a
        /// UnitId; HeadFrame and ChatFrame follow EasyLog.LogFigure.FigureType (Frame 2, Bubble 3).
        /// The first commit ships no figure data: Title's number is a guess.
        /// </summary>
        public enum FigureItemType
        {
            Head = 1,       // 头像
            HeadFrame = 2,  // 头像框
            ChatFrame = 3,  // 聊天气泡
            Title = 4,      // 称号 (guessed)
        }
    }
}
