/*
 * Holds the zone cup's tuning constants and builds its ChainTimer schedule. CreateTimer lays out a
 * cycle from StartTime. AddNode places a state at a seconds offset from the cycle start, and
 * AppendNode places the next state a gap after the previous node, as the per-node duration notes
 * show. StartClient wraps CreateTimer, attaches the handler and starts it. The vote-index helpers
 * pack a group and an index into one int, and the coin helpers derive vote rewards from a stake.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    public class ZoneCupConfig
    {
        public const bool Enable = false;
        public const string StartTime = "20240915000000";
        public const int InitScore = 1000;
        public const int MembersNum = 256;
        public const int FinalMembersNum = 64;
        public const int GroupNum = 8;
        public const int FinalGroup = 8;
        public const int ScoreRounds = 6;
        public const int FinalRounds = 6;
        public const int VoteRoundCoin = 50;//每次投票获得的奖励
        public const int VoteCostCoin = 10;//准备战斗消耗的奖励
        public const int MaxVoteCoin = 1000;//最大奖励
        public const int VoteRounds = 6; // 投票轮次
        public const int TotalVoteRounds = 12; // 赛季总轮次
        public const int WinScore = 10; //胜利获得积分
        public const int LoseScore = 1; //失败失去积分
        public const int WinningScore = 1; //获胜降级区连胜加成
        public const int FinalWinScore = 50;// 胜利获得积分
        public const int FinalLoseScore = 1; //失败得到积分
        public const int FinalExtraScore = 200; // 晋级额外得分


        public static bool Reloadable = false;

        /// <summary>
        /// Visiting order over slots 0–7, each slot once.
        /// </summary>
        public static readonly int[] SlotOrder = new [] {0, 4, 2, 6, 1, 3, 5, 7};
        /// <summary>
        /// A symmetric pairing: 0 and 2 map to each other, as do 4 and 6. Odd slots have no entry,
        /// so the indexer throws for them.
        /// </summary>
        public static readonly Dictionary<int, int> SemifinalSlotMap = new Dictionary<int, int>
        {
            {0, 2},
            {2, 0},
            {4, 6},
            {6, 4}
        };


        /// <summary>
        /// Builds, configures and starts the timer in one chain, then returns it so the caller can
        /// keep it. SetOffset and the Config flags go straight to ChainTimer.
        /// </summary>
        public static ChainTimer StartClient(Action<ChainTimer> handler)
        {
            ChainTimer timer = CreateTimer();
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
            ChainTimer timer = ChainTimer.Create("ZoneCup");

            // Each round runs 120 s of play, 90 s of reports and 10 s of rest, 220 s in all.
            // ScoreVote1 sits at 12 h, ScorePlay1 at 12 h 2 min, ScoreDone1 at 12 h 3 min 30 s and
            // ScoreVote2 at 12 h 3 min 40 s, so ScoreFinish lands 6 × 220 s later, at 12 h 22 min.
            timer.SetTime(StartTime)
                .SetInterval(1, TimeUnitType.Day)
                .AddNode(0, ZoneCupState.Begin) // 开始

                .AddNode(11 * 3600, ZoneCupState.ScoreRace) // 每天11点开始排名赛
                .AppendNode(10 * 60, ZoneCupState.ScoreMatched) // 匹配结束
                .AppendNode(5 * 60, ZoneCupState.ScoreRunMatch2) // 比赛结束
                .AppendNode(5 * 60, ZoneCupState.ScoreRunMatch3) // 比赛结束
                .AppendNode(5 * 60, ZoneCupState.ScoreRunMatch4) // 比赛结束
                .AppendNode(5 * 60, ZoneCupState.ScoreRunMatch5) // 比赛结束
                .AppendNode(5 * 60, ZoneCupState.ScoreRunMatch6) // 比赛结束

                .AddNode(12 * 3600, ZoneCupState.ScoreVote1) // 每天12点开始
                .AppendNode(2 * 60, ZoneCupState.ScorePlay1) // 组队，挑战，2分钟
                .AppendNode(90, ZoneCupState.ScoreDone1) // 战报（队长）战报（队员）1.5分钟

                .AppendNode(10, ZoneCupState.ScoreVote2) // 休息10秒
                .AppendNode(2 * 60, ZoneCupState.ScorePlay2) // 组队，挑战，2分钟
                .AppendNode(90, ZoneCupState.ScoreDone2) // 战报（队长）战报（队员）1.5分钟

                .AppendNode(10, ZoneCupState.ScoreVote3) // 休息10秒
                .AppendNode(2 * 60, ZoneCupState.ScorePlay3) // 组队，挑战，2分钟
                .AppendNode(90, ZoneCupState.ScoreDone3) // 战报（队长）战报（队员）1.5分钟

                .AppendNode(10, ZoneCupState.ScoreVote4) // 休息10秒
                .AppendNode(2 * 60, ZoneCupState.ScorePlay4) // 组队，挑战，2分钟
                .AppendNode(90, ZoneCupState.ScoreDone4) // 战报（队长）战报（队员）1.5分钟

                .AppendNode(10, ZoneCupState.ScoreVote5) // 休息10秒
                .AppendNode(2 * 60, ZoneCupState.ScorePlay5) // 组队，挑战，2分钟
                .AppendNode(90, ZoneCupState.ScoreDone5) // 战报（队长）战报（队员）1.5分钟

                .AppendNode(10, ZoneCupState.ScoreVote6) // 休息10秒
                .AppendNode(2 * 60, ZoneCupState.ScorePlay6) // 组队，挑战，2分钟
                .AppendNode(90, ZoneCupState.ScoreDone6) // 战报（队长）战报（队员）1.5分钟

                .AppendNode(10, ZoneCupState.ScoreFinish) // 结束
                
                .AddNode(3 * 24 * 3600 + 11 * 3600, ZoneCupState.FinalRace) // 决赛开始

                .AddNode(3 * 24 * 3600 + 12 * 3600, ZoneCupState.FinalVote1) // 12点开始
                .AppendNode(2 * 60, ZoneCupState.FinalPlay1) // 组队，挑战，2分钟
                .AppendNode(90, ZoneCupState.FinalDone1) // 战报（队长）战报（队员）1.5分钟
                
                .AppendNode(10, ZoneCupState.FinalVote2) // 休息10秒
                .AppendNode(2 * 60, ZoneCupState.FinalPlay2) // 组队，挑战，2分钟
                .AppendNode(90, ZoneCupState.FinalDone2) // 战报（队长）战报（队员）1.5分钟
                
                .AppendNode(10, ZoneCupState.FinalVote3) // 休息10秒
                .AppendNode(2 * 60, ZoneCupState.FinalPlay3) // 组队，挑战，2分钟
                .AppendNode(90, ZoneCupState.FinalDone3) // 战报（队长）战报（队员）1.5分钟
                
                .AppendNode(10, ZoneCupState.FinalVote4) // 休息10秒
                .AppendNode(2 * 60, ZoneCupState.FinalPlay4) // 组队，挑战，2分钟
                .AppendNode(90, ZoneCupState.FinalDone4) // 战报（队长）战报（队员）1.5分钟
                
                .AppendNode(10, ZoneCupState.FinalVote5) // 休息10秒
                .AppendNode(2 * 60, ZoneCupState.FinalPlay5) // 组队，挑战，2分钟
                .AppendNode(90, ZoneCupState.FinalDone5) // 战报（队长）战报（队员）1.5分钟
                
                .AppendNode(10, ZoneCupState.FinalVote6) // 休息10秒
                .AppendNode(2 * 60, ZoneCupState.FinalPlay6) // 组队，挑战，2分钟
                .AppendNode(90, ZoneCupState.FinalDone6) // 战报（队长）战报（队员）1.5分钟

                .AppendNode(10, ZoneCupState.Finish) // 结束
                ;
            
            return timer;
        }
        
        public static (int group, int index) ParseVoteIndex(int value)
        {
            // The low four bits carry the group and the higher bits the index, so
            // ParseVoteIndex(83) = (3, 5).
            return (value & 0x0F, value >> 4);
        }
        
        public static int BuildVoteIndex(int group, int index)
        {
            // Reverses ParseVoteIndex: (3, 5) gives 3 + 80 = 83. The group must stay within 0–15
            // for the round trip to hold.
            return group + (index << 4);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetFinalRound(int round)
        {
            // Numbers final rounds after the score rounds, so final round 1 becomes 7.
            // ZoneCupState.GetRound uses this to place all twelve rounds in one range.
            return round + FinalRounds;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetWinVoteCoin(int num)
        {
            // Integer division truncates: a stake of 50 wins 75, and a stake of 7 wins 10.
            return num * 3 / 2;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetLoseVoteCoin(int num)
        {
            // Half the stake, truncated: 50 gives 25, and 7 gives 3.
            return num / 2;
        }
    }
}
