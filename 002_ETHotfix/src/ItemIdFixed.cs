namespace ETHotfix
{
    /// <summary>
    /// Item class ids the bounty board's refresh and the ruins draw name, and the ruins draw's record keys.
    /// </summary>
    public enum ItemIdFixed
    {
        // 悬赏令: a paid refresh's item; guessed after ItemConstId's and ItemId's numbers.
        RewardBoardChallenge = 20,

        // 遗迹抽奖 (CMD_DRAW_RUINS, CMD_DRAW_RUINS_BUY), all guessed: its ticket and score items and the
        // 10th/20th draw's voucher boxes beside the draw token (1071); its record keys (the pity counts and
        // the last red collection, the draw count), task record and daily records (diamond draws, bought
        // singles and tens) by its command's id (6180), numbers no other record uses.
        RemnantItem = 1072,
        RemnantScore = 1073,
        Lv5_Voucher_10 = 1074,
        Lv5_Voucher_20 = 1075,
        Max_Collection_Draw_Count_Red = 6180,
        Max_Collection_Draw_Count_Orange = 6181,
        Max_Collection_Draw_Count_Purple = 6182,
        Max_Collection_ID = 6183,
        RemnantDrawCount = 6184,
        TaskDrawRuins = 6185,
        RemnantMaxItem = 6186,
        RuinsDrawCountT = 6187,
        RuinsDrawCount = 6188,
    }
}
