namespace ETHotfix
{
    /// <summary>
    /// 余烬纷争阶段: the camp war timer's states (AreaCampWarConfig.CreateTimer), as the area
    /// service's timer handler names them, and what each allows.
    /// </summary>
    public static class CampWarState
    {
        public const int None = 0;
        public const int Register = 1;              // 报名阶段
        public const int Assign = 2;                // 分配阵营阶段
        public const int Candidacy = 3;             // 选举报名阶段
        public const int Vote = 4;                  // 选举投票阶段
        public const int Tally = 5;                 // 计票阶段
        public const int Running = 6;               // 征战阶段
        public const int Settlement = 7;            // 结算阶段
        public const int Auction = 8;               // 拍卖前置阶段
        public const int AuctionFactionPrepare = 9; // 阵营拍卖预告
        public const int AuctionFactionBidding = 10;// 阵营拍卖报价
        public const int AuctionFactionResult = 11; // 阵营拍卖发奖
        public const int AuctionWorldPrepare = 12;  // 全服拍卖预告
        public const int AuctionWorldBidding = 13;  // 全服拍卖报价
        public const int AuctionWorldResult = 14;   // 全服拍卖发奖
        public const int Publicity = 15;            // 公示阶段
        public const int Compensation = 16;         // 补偿阶段
        public const int Finish = 17;               // 结束阶段

        /// <summary>
        /// Guessed: the factions exist from the assignment on (their chats are cleared when it
        /// begins), so the faction chat opens there.
        /// </summary>
        public const int Opening = Assign;

        /// <summary>
        /// Guessed: the token and income timers stop at this state's time, so it is the state that
        /// ends the running stage.
        /// </summary>
        public const int Battle = Settlement;

        // The windows below are guessed from the stage names.
        public static bool InSeason(int state) => state >= Register && state < Finish;

        public static bool CanJoin(int state) => state == Register;

        public static bool CanCandidacy(int state) => state == Candidacy;

        public static bool CanVote(int state) => state == Vote;

        public static bool CanBattle(int state) => state == Running;

        public static bool IsAuctionTime(int state) => state >= Auction && state <= AuctionWorldResult;

        public static bool CanQueryAuction(int state) => state >= Auction && state < Finish;

        public static bool CanQueryFactionAuction(int state) => state >= AuctionFactionPrepare && state < Finish;

        public static bool CanQueryWorldAuction(int state) => state >= AuctionWorldPrepare && state < Finish;

        public static bool CanBidFactionAuction(int state) => state == AuctionFactionBidding;

        public static bool CanBidWorldAuction(int state) => state == AuctionWorldBidding;

        public static bool CanSetAuctionWatch(int state) => IsAuctionTime(state);

        /// <summary>Outbid deposits are refunded from the faction auction's results on.</summary>
        public static bool CanClaimAuctionRefund(int state) => state >= AuctionFactionResult && state < Finish;

        /// <summary>Guards' dividends are paid once both auctions have ended.</summary>
        public static bool CanClaimAuctionDividend(int state) => state >= AuctionWorldResult && state < Finish;
    }
}
