/*
 * Holds the destiny arena cup's constants and builds its ChainTimer schedule, which can start at a
 * caller-given time instead of StartTime. CreateTimer calls no SetInterval and lays out eight
 * final rounds with no score rounds, so GetFinalRound leaves round numbers unchanged. The
 * vote-index and coin helpers match the zone cup's. GetTopThreeVoteCoin adds a version that scales
 * the win reward by a hit count.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    public class ZoneDestinyArenaCupConfig
    {
        public const bool Enable = true;
        public const string StartTime = "20260603000000";
        public const int DurationDays = 4;
        public const int TotalDurationDays = 12;
        public const int VotePopularityMultiplier = 100;
        public const int InitScore = 1000;
        public const int MembersNum = 64;
        public const int FinalMembersNum = 64;
        public const int GroupNum = 8;
        public const int FinalGroup = 8;
        public const int ScoreRounds = 0;
        public const int FinalRounds = 8;
        public const int VoteRoundCoin = 50;
        public const int VoteRewardBaseCoin = 50;
        public const int VoteCostCoin = 10;
        public const int MaxVoteCoin = 1000;
        public const int VoteRounds = 1;
        public const int TotalVoteRounds = 3;
        public const int WinScore = 10;
        public const int LoseScore = 1;
        public const int WinningScore = 1;
        public const int FinalWinScore = 50;
        public const int FinalLoseScore = 1;
        public const int FinalExtraScore = 200;

        public static bool Reloadable = false;

        public static readonly int[] SlotOrder = new [] {0, 4, 2, 6, 1, 3, 5, 7};
        public static readonly Dictionary<int, int> SemifinalSlotMap = new Dictionary<int, int>
        {
            {0, 2},
            {2, 0},
            {4, 6},
            {6, 4}
        };

        public static ChainTimer StartClient(Action<ChainTimer> handler, long startTime = 0)
        {
            // A positive startTime is used as given; zero or negative falls back to StartTime
            // parsed by DateMgr.Game.GetTime.
            long cupStartTime = startTime > 0? startTime : DateMgr.Game.GetTime(StartTime);
            ChainTimer timer = CreateTimer(cupStartTime);
            timer.SetHandler(handler)
                    .SetOffset(90)
                    .ConfigDebug(true)
                    .ConfigSkipLoop(true)
                    .ConfigSkipNode(true)
                    .Start();
            return timer;
        }

        public static ChainTimer CreateTimer()
        {
            return CreateTimer(DateMgr.Game.GetTime(StartTime));
        }

        public static ChainTimer CreateTimer(long startTime)
        {
            ChainTimer timer = ChainTimer.Create("ZoneDestinyArenaCup");

            // Begin and FinalVote1 both sit at offset 0, FinalRace at 3 d 12 h and FinalPlay1 at 3
            // d 14 h 20 min. FinalDone1 follows 16 minutes later, and each later play or done
            // phase 6 minutes after the one before. FinalDone8 and Finish therefore both fall at 3
            // d 16 h. FinalVote1 is the only vote state scheduled.
            timer.SetTime(startTime, 0)
                .AddNode(0, ZoneDestinyArenaCupState.Begin)
                .AppendNode(0, ZoneDestinyArenaCupState.FinalVote1)

                .AddNode(3 * 24 * 3600 + 12 * 3600, ZoneDestinyArenaCupState.FinalRace)

                .AddNode(3 * 24 * 3600 + 14 * 3600 + 20 * 60, ZoneDestinyArenaCupState.FinalPlay1)
                .AppendNode(16 * 60, ZoneDestinyArenaCupState.FinalDone1)

                .AppendNode(6 * 60, ZoneDestinyArenaCupState.FinalPlay2)
                .AppendNode(6 * 60, ZoneDestinyArenaCupState.FinalDone2)

                .AppendNode(6 * 60, ZoneDestinyArenaCupState.FinalPlay3)
                .AppendNode(6 * 60, ZoneDestinyArenaCupState.FinalDone3)

                .AppendNode(6 * 60, ZoneDestinyArenaCupState.FinalPlay4)
                .AppendNode(6 * 60, ZoneDestinyArenaCupState.FinalDone4)

                .AppendNode(6 * 60, ZoneDestinyArenaCupState.FinalPlay5)
                .AppendNode(6 * 60, ZoneDestinyArenaCupState.FinalDone5)

                .AppendNode(6 * 60, ZoneDestinyArenaCupState.FinalPlay6)
                .AppendNode(6 * 60, ZoneDestinyArenaCupState.FinalDone6)

                .AppendNode(6 * 60, ZoneDestinyArenaCupState.FinalPlay7)
                .AppendNode(6 * 60, ZoneDestinyArenaCupState.FinalDone7)

                .AppendNode(6 * 60, ZoneDestinyArenaCupState.FinalPlay8)
                .AppendNode(6 * 60, ZoneDestinyArenaCupState.FinalDone8)

                .AppendNode(0, ZoneDestinyArenaCupState.Finish);

            return timer;
        }

        public static (int group, int index) ParseVoteIndex(int value)
        {
            // Same packing as the zone cup: BuildVoteIndex(2, 1) = 18, and ParseVoteIndex(18) =
            // (2, 1).
            return (value & 0x0F, value >> 4);
        }

        public static int BuildVoteIndex(int group, int index)
        {
            return group + (index << 4);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetFinalRound(int round)
        {
            // No score rounds come first, so the round passes through unchanged.
            return round;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetWinVoteCoin(int num)
        {
            return num * 3 / 2;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetLoseVoteCoin(int num)
        {
            return num / 2;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetTopThreeVoteCoin(int num, int hits)
        {
            // A non-positive stake falls back to VoteRewardBaseCoin. Any hits multiply the win
            // reward; otherwise the loss reward applies. Stake 0 with 2 hits gives 75 × 2 = 150,
            // and stake 0 with no hits gives 25.
            num = num > 0? num : VoteRewardBaseCoin;
            return hits > 0? GetWinVoteCoin(num) * hits : GetLoseVoteCoin(num);
        }
    }
}
