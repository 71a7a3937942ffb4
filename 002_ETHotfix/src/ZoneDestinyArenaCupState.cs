/*
 * Encodes destiny arena cup phases in ZoneCupState's bit layout, using only the final round field
 * (0xF000, rounds 1–8). The score predicates always return false. Begin and FinalRace count as
 * voting phases alongside the FinalVote states. The round getters read only the final field.
 */
using System;

namespace ETHotfix
{
    public class ZoneDestinyArenaCupState
    {
        public const int Null = 0;
        public const int Begin = 1;

        public const int FinalRace = 0b0000_0000_0000_1011;

        public const int Finish = 0b0000_0000_0000_1111;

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
        public const int FinalPlay7 = 0b0111_0000_0010_0000;
        public const int FinalPlay8 = 0b1000_0000_0010_0000;

        public const int FinalDone1 = 0b0001_0000_0100_0000;
        public const int FinalDone2 = 0b0010_0000_0100_0000;
        public const int FinalDone3 = 0b0011_0000_0100_0000;
        public const int FinalDone4 = 0b0100_0000_0100_0000;
        public const int FinalDone5 = 0b0101_0000_0100_0000;
        public const int FinalDone6 = 0b0110_0000_0100_0000;
        public const int FinalDone7 = 0b0111_0000_0100_0000;
        public const int FinalDone8 = 0b1000_0000_0100_0000;

        /// <summary>
        /// Index matches GetVoteRound: FinalVote1 yields 1 and sits at index 1.
        /// </summary>
        public static readonly int[] VoteStates = new[]
        {
            Null,
            FinalVote1,
        };

        public static bool IsOver(int state)
        {
            return state == Finish;
        }

        public static bool IsVote(int state)
        {
            // The literal 1 is Begin. Begin and FinalRace count as voting even though neither
            // carries a round field.
            if (state == 1 || state == FinalRace)
            {
                return true;
            }

            return (state & 0x0000_F000) != 0 && (state & 0x0000_0010) != 0;
        }

        public static bool IsScoreVote(int state)
        {
            return false;
        }

        public static bool IsFinalVote(int state)
        {
            return (state & 0x0000_F000) != 0 && (state & 0x0000_0010) != 0;
        }

        public static bool IsPlay(int state)
        {
            return (state & 0x0000_F000) != 0 && (state & 0x0000_0020) != 0;
        }

        public static bool IsScorePlay(int state)
        {
            return false;
        }

        public static bool IsFinalPlay(int state)
        {
            return (state & 0x0000_F000) != 0 && (state & 0x0000_0020) != 0;
        }

        public static bool IsDone(int state)
        {
            return (state & 0x0000_F000) != 0 && (state & 0x0000_0040) != 0;
        }

        public static bool IsScoreDone(int state)
        {
            return false;
        }

        public static bool IsFinalDone(int state)
        {
            return (state & 0x0000_F000) != 0 && (state & 0x0000_0040) != 0;
        }

        public static int GetRound(int state)
        {
            int round = (state & 0x0000_F000) >> 12;
            if (round > 0)
            {
                return ZoneDestinyArenaCupConfig.GetFinalRound(round);
            }

            return 0;
        }

        public static int GetScoreRound(int state)
        {
            // No constant in this class sets the 0x0F00 field, so each of them gives 0 here.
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
            if (!IsVote(state))
            {
                return 0;
            }

            // Begin and FinalRace have no round field, so they report round 1 directly.
            if (state == Begin || state == FinalRace)
            {
                return 1;
            }

            return (state & 0x0000_F000) >> 12;
        }

        public static int GetViewVoteRound(int state)
        {
            // Null and negative values give 0.
            if (state < Begin)
            {
                return 0;
            }

            if (IsVote(state))
            {
                return GetVoteRound(state);
            }
            else
            {
                int round = GetRound(state);
                // Math.Max makes the value at least 1, and Math.Min then caps it at 1. Every
                // non-vote state from Begin on therefore reports 1: FinalDone5 gives min(1, max(1,
                // 5)) = 1.
                return Math.Min(1, Math.Max(1, round));
            }
        }
    }
}
