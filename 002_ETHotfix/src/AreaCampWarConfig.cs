using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Fixed rules of the area camp war (余烬纷争): its stages (CampWarState) inside the theme's window,
    /// the members' tokens, the election, the impeachment, the auction and the daily truce.
    /// No file shows these numbers: each one is guessed from its callers and their comments.
    /// </summary>
    public static class AreaCampWarConfig
    {
        // Guessed from the income rule (the first ten hours of each day earn nothing) and the
        // daily auto guard at 10:00: the war rests from 00:00 to 10:00 each day.
        public const int TruceSeconds = 10 * 3600;

        // Guessed from the callers' examples (12345 / 100 * 80; a cost of 500 at a ratio of 80;
        // an interval of 600).
        public const int BreakPowerPercent = 80;
        public const int ElectionApplyDiamondCost = 500;
        public const int ElectionFailRefundRatio = 80;
        public const int AttackTokenRecoverInterval = 600;
        public const int MoveTokenRecoverInterval = 600;

        // Guessed.
        public const int InitAttackToken = 3;
        public const int InitMoveToken = 3;
        public const int MaxAttackToken = 6;
        public const int MaxMoveToken = 6;
        public const int FirstVoteDiamond = 50;
        public const int JoinRecentActiveMin = 100;
        public const int DeputyImpeachOfflineTime = 24 * 3600;
        public const int MemberImpeachOfflineTime = 72 * 3600;
        /// <summary>Guessed: each bid raises the lot by a tenth (at least 1).</summary>
        public const int AuctionRaisePercent = 10;
        /// <summary>Guessed: each member of a faction takes this percent of its auction takings.</summary>
        public const int AuctionDividendPercent = 1;

        public static bool IsTruceTime(long time)
        {
            return time - DateMgr.Game.GetDayStartTime(time) < TruceSeconds;
        }

        public static int GetAuctionNextPrice(int bidPrice)
        {
            return bidPrice + Math.Max(1, bidPrice * AuctionRaisePercent / 100);
        }

        public static long CalculateAuctionDividend(long totalAmount)
        {
            return totalAmount * AuctionDividendPercent / 100;
        }

        /// <summary>
        /// The season's stages from the theme's start, in seconds. Guessed: two days of register,
        /// the faction assignment, a day each of candidacy and vote, the tally, seven days of war
        /// from 10:00, then the settlement and the two auctions (a prepare, a bidding and a result
        /// each), the publicity and the compensation; the finish at the theme's end (or a day after
        /// the compensation when the theme ends earlier).
        /// </summary>
        public static ChainTimer CreateTimer(long startTime, long endTime)
        {
            const long day = 24 * 3600L;
            ChainTimer timer = ChainTimer.Create("AreaCampWar")
                    .SetTime(startTime, endTime)
                    .AddNode(0, CampWarState.Register)
                    .AddNode(2 * day, CampWarState.Assign)
                    .AddNode(2 * day + TruceSeconds, CampWarState.Candidacy)
                    .AddNode(3 * day + TruceSeconds, CampWarState.Vote)
                    .AddNode(4 * day, CampWarState.Tally)
                    .AddNode(4 * day + TruceSeconds, CampWarState.Running)
                    .AddNode(11 * day, CampWarState.Settlement)
                    .AppendNode(10 * 60, CampWarState.Auction)
                    .AddNode(11 * day + TruceSeconds, CampWarState.AuctionFactionPrepare)
                    .AddNode(11 * day + 12 * 3600, CampWarState.AuctionFactionBidding)
                    .AddNode(12 * day, CampWarState.AuctionFactionResult)
                    .AddNode(12 * day + TruceSeconds, CampWarState.AuctionWorldPrepare)
                    .AddNode(12 * day + 12 * 3600, CampWarState.AuctionWorldBidding)
                    .AddNode(13 * day, CampWarState.AuctionWorldResult)
                    .AppendNode(10 * 60, CampWarState.Publicity)
                    .AddNode(14 * day, CampWarState.Compensation);
            timer.AddNode(Math.Max(15 * day, endTime - startTime), CampWarState.Finish);
            return timer;
        }
    }
}
