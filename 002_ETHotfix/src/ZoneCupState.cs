/*
 * Encodes zone cup phases as bit fields in one int and answers questions about them. The low four
 * bits hold round-less phases from Begin (1) to Finish (15). Bit 0x10 marks vote, 0x20 play and
 * 0x40 done. Bits 0x0F00 carry score rounds 1–6 and bits 0xF000 carry final rounds 1–6. The Is*
 * tests pair a round field with a phase bit. The Get* methods extract the round, numbering final
 * rounds after the score rounds through ZoneCupConfig.GetFinalRound.
 */
namespace ETHotfix
{
    public class ZoneCupState
    {
        public const int Null = 0;
        public const int Begin = 0b0000_0000_0000_0001;

        public const int ScoreRace = 0b0000_0000_0000_0010;
        public const int ScoreMatched = 0b0000_0000_0000_0011;
        public const int ScoreRunMatch2 = 0b0000_0000_0000_0100;
        public const int ScoreRunMatch3 = 0b0000_0000_0000_0101;
        public const int ScoreRunMatch4 = 0b0000_0000_0000_0110;
        public const int ScoreRunMatch5 = 0b0000_0000_0000_0111;
        public const int ScoreRunMatch6 = 0b0000_0000_0000_1000;
        public const int ScoreFinish = 0b0000_0000_0000_1010;

        public const int FinalRace = 0b0000_0000_0000_1011;

        public const int Finish = 0b0000_0000_0000_1111;

        public const int ScoreVote1 = 0b0000_0001_0001_0000;
        public const int ScoreVote2 = 0b0000_0010_0001_0000;
        public const int ScoreVote3 = 0b0000_0011_0001_0000;
        public const int ScoreVote4 = 0b0000_0100_0001_0000;
        public const int ScoreVote5 = 0b0000_0101_0001_0000;
        public const int ScoreVote6 = 0b0000_0110_0001_0000;

        public const int ScorePlay1 = 0b0000_0001_0010_0000;
        public const int ScorePlay2 = 0b0000_0010_0010_0000;
        public const int ScorePlay3 = 0b0000_0011_0010_0000;
        public const int ScorePlay4 = 0b0000_0100_0010_0000;
        public const int ScorePlay5 = 0b0000_0101_0010_0000;
        public const int ScorePlay6 = 0b0000_0110_0010_0000;

        public const int ScoreDone1 = 0b0000_0001_0100_0000;
        public const int ScoreDone2 = 0b0000_0010_0100_0000;
        public const int ScoreDone3 = 0b0000_0011_0100_0000;
        public const int ScoreDone4 = 0b0000_0100_0100_0000;
        public const int ScoreDone5 = 0b0000_0101_0100_0000;
        public const int ScoreDone6 = 0b0000_0110_0100_0000;

        public const int FinalVote1 = 0b0001_0000_0001_0000;
        public const int FinalVote2 = 0b0010_0000_0001_0000;
        public const int FinalVote3 = 0b0011_0000_0001_0000;
        public const int FinalVote4 = 0b0100_0000_0001_0000;
        public const int FinalVote5 = 0b0101_0000_0001_0000;
        public const int FinalVote6 = 0b0110_0000_0001_0000;

        public const int FinalPlay1 = 0b0001_0000_0010_0000;
        public const int FinalPlay2 = 0b0010_0000_0010_0000;
        public const int FinalPlay3 = 0b0011_0000_0010_0000;
        public const int FinalPlay4 = 0b0100_0000_0010_0000;
        public const int FinalPlay5 = 0b0101_0000_0010_0000;
        public const int FinalPlay6 = 0b0110_0000_0010_0000;

        public const int FinalDone1 = 0b0001_0000_0100_0000;
        public const int FinalDone2 = 0b0010_0000_0100_0000;
        public const int FinalDone3 = 0b0011_0000_0100_0000;
        public const int FinalDone4 = 0b0100_0000_0100_0000;
        public const int FinalDone5 = 0b0101_0000_0100_0000;
        public const int FinalDone6 = 0b0110_0000_0100_0000;

        /// <summary>
        /// Indexed by vote round, so VoteStates[GetVoteRound(s)] == s for every vote state:
        /// FinalVote2 has round 8 and sits at index 8. Non-vote states give round 0, which maps to
        /// Null.
        /// </summary>
        public static readonly int[] VoteStates = new[]
        {
            Null,

            ScoreVote1, 
            ScoreVote2, 
            ScoreVote3,
            ScoreVote4, 
            ScoreVote5, 
            ScoreVote6, 

            FinalVote1, 
            FinalVote2, 
            FinalVote3, 
            FinalVote4, 
            FinalVote5, 
            FinalVote6
        };

        public static bool IsOver(int state)
        {
            // Matches Finish alone, so ScoreFinish returns false.
            return state == Finish;
        }

        public static bool IsVote(int state)
        {
            // Both tests are needed. The round field excludes round-less phases, and the 0x10 bit
            // separates voting from play and done. ScoreVote3 (0x0310) passes, while ScoreMatched
            // (3) has no round field and fails.
            return (state & 0x0000_FF00) != 0 && (state & 0x0000_0010) != 0;
        }

        public static bool IsScoreVote(int state)
        {
            return (state & 0x0000_0F00) != 0 && (state & 0x0000_0010) != 0;
        }

        public static bool IsFinalVote(int state)
        {
            return (state & 0x0000_F000) != 0 && (state & 0x0000_0010) != 0;
        }

        public static bool IsPlay(int state)
        {
            return (state & 0x0000_FF00) != 0 && (state & 0x0000_0020) != 0;
        }

        public static bool IsScorePlay(int state)
        {
            return (state & 0x0000_0F00) != 0 && (state & 0x0000_0020) != 0;
        }

        public static bool IsFinalPlay(int state)
        {
            return (state & 0x0000_F000) != 0 && (state & 0x0000_0020) != 0;
        }

        public static bool IsDone(int state)
        {
            return (state & 0x0000_FF00) != 0 && (state & 0x0000_0040) != 0;
        }

        public static bool IsScoreDone(int state)
        {
            return (state & 0x0000_0F00) != 0 && (state & 0x0000_0040) != 0;
        }

        public static bool IsFinalDone(int state)
        {
            return (state & 0x0000_F000) != 0 && (state & 0x0000_0040) != 0;
        }

        public static int GetRound(int state)
        {
            // Reads the score field first. If it is empty, the final field is read and shifted, so
            // FinalDone2 (0x2040) gives 2 + 6 = 8. Round-less phases give 0.
            int round = (state & 0x0000_0F00) >> 8;
            if (round > 0)
            {
                return round;
            }

            round = (state & 0x0000_F000) >> 12;
            if (round > 0)
            {
                return ZoneCupConfig.GetFinalRound(round);
            }

            return 0;
        }

        public static int GetScoreRound(int state)
        {
            int round = (state & 0x0000_0F00) >> 8;
            if (round > 0)
            {
                return round;
            }

            return 0;
        }

        public static int GetFinalRound(int state)
        {
            int round = (state & 0x0000_F000) >> 12;
            if (round > 0)
            {
                return round;
            }

            return 0;
        }

        public static int GetVoteRound(int state)
        {
            // Phases without the vote bit give 0 even when they carry a round: ScorePlay3 gives 0,
            // while ScoreVote3 gives 3.
            if ((state & 0x0000_0010) == 0)
            {
                return 0;
            }

            return GetRound(state);
        }

        public static int GetViewVoteRound(int state)
        {
            // Gives the number of rounds already through their Done phase. Round-less phases
            // compare by value: anything below ScoreFinish (10) gives 0, ScoreFinish and FinalRace
            // give the six score rounds, and Finish gives all twelve.
            if ((state & 0x0000_FF00) == 0)
            {
                if (state < ScoreFinish)
                {
                    return 0;
                }

                if (state < Finish)
                {
                    return ZoneCupConfig.VoteRounds;
                }

                return ZoneCupConfig.TotalVoteRounds;
            }

            int round = GetRound(state);
            // A round counts only once its Done phase is reached. ScoreVote3 and ScorePlay3 give
            // 2, ScoreDone3 gives 3, and FinalVote1 gives 7 − 1 = 6.
            if ((state & 0x0000_0040) == 0)
            {
                return round - 1;
            }

            return round;
        }
    }
}
