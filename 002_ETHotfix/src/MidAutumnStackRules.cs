/*
 * Deterministic rules for a block-stacking game, with lengths in thousandths of a unit and times
 * in milliseconds. The constructor copies and validates a tuning array of 22 or 25 entries. Apply
 * then processes player actions, using Position to find where the swinging block is at a given
 * time and IsTimeUp to check the optional time limit. Width, Center, Layers, Score and Combo carry
 * over from drop to drop, so actions must be applied in the order they happened.
 */
using System;

namespace ETHotfix
{
    public sealed class MidAutumnStackRules
    {
        /// <summary>
        /// A private copy of the tuning array. The width, minimum overlap, swing half-range and
        /// perfect tolerance are given in whole units, and the code multiplies them by 1000.
        /// </summary>
        public readonly int[] Values;
        /// <summary>
        /// Time of the last start action; Position measures the swing from this time.
        /// </summary>
        long m_MoveStart;
        public long Width { get; private set; }
        public long Center { get; private set; }
        public int Layers { get; private set; }
        /// <summary>
        /// Three layers make one level: layers 0 to 2 are level 1 and layers 3 to 5 are level 2.
        /// </summary>
        public int Level { get { return Layers / 3 + 1; } }
        public int Score { get; private set; }
        public int Combo { get; private set; }
        public int AssistUses { get; private set; }
        public bool Moving { get; private set; }
        public bool Finished { get; private set; }
        public bool Perfect { get; private set; }
        public long LastTime { get; private set; }

        public MidAutumnStackRules(int[] values)
        {
            // 22 entries select a linear speed ramp in Position. 25 entries add three speed-stage
            // entries instead.
            if (values == null || (values.Length != 22 && values.Length != 25))
            {
                throw new ArgumentException("MidAutumnStack rules");
            }
            Values = (int[])values.Clone();
            foreach (int value in Values)
            {
                if (value < 0 || value > 1000000)
                {
                    throw new ArgumentException("MidAutumnStack range");
                }
            }
            // Cross-checks on the tuning values. The minimum overlap may not exceed the start
            // width, and the perfect tolerance must be below the minimum overlap. An enabled
            // timer, layer goal or combo regain needs a positive limit; for the combo this also
            // keeps Combo % Values[17] from dividing by zero.
            if (Values[0] <= 0 ||
                Values[1] <= 0 ||
                Values[1] > Values[0] ||
                Values[2] <= 0 ||
                Values[3] <= 0 ||
                Values[4] <= 0 ||
                Values[6] < Values[4] ||
                Values[7] >= Values[1] ||
                (Values[8] != 0 && Values[9] <= 0) ||
                (Values[10] != 0 && Values[11] <= 0) ||
                (Values[16] != 0 && Values[17] <= 0))
            {
                throw new ArgumentException("MidAutumnStack limits");
            }
            if (Values.Length == 25)
            {
                if (Values[22] <= 0 ||
                    Values[23] <= Values[22] ||
                    Values[24] < Values[4] ||
                    Values[24] > Values[6])
                {
                    throw new ArgumentException("MidAutumnStack speed stages");
                }
            }
            // Center starts at 0, so all positions are relative to the first layer.
            Width = Values[0] * 1000L;
        }

        /// <summary>
        /// Default tuning in the 25-entry form. Assist is off (index 19 is 0) and the combo width
        /// regain is off (index 16 is 0).
        /// </summary>
        public static int[] Capture()
        {
            return new int[]
            {
                320, 16, 24, 320, 192, 4, 314, 6,
                1, 300, 1, 200, 2400, 480,
                0, 0, 0, 10,
                1, 0, 20, 1, 15, 30, 256
            };
        }

        public long Position(long time)
        {
            long speedLimit = Values[3] * 1000L;
            long speed;
            if (Values.Length == 22)
            {
                speed = Values[4] + (long)Layers * Values[5];
                if (speed > Values[6])
                {
                    speed = Values[6];
                }
            }
            else if (Level < Values[22])
            {
                speed = Values[4];
            }
            else if (Level < Values[23])
            {
                speed = Values[24];
            }
            else
            {
                speed = Values[6];
            }
            // Triangle wave with a cycle of four half-ranges. With the defaults (half-range
            // 320000, speed 192), 1000 ms gives period 192000 and offset -128000. At period 640000
            // the block reaches +320000 and then swings back. Odd layers mirror the direction.
            long period = Math.Max(0, time - m_MoveStart) * speed % (speedLimit * 4);
            long offset = period <= speedLimit * 2 ? -speedLimit + period : speedLimit * 3 - period;
            return Center + (Layers % 2 == 0 ? offset : -offset);
        }

        public bool IsTimeUp(long time)
        {
            return Values[8] != 0 &&
                time >= Values[9] * 1000L;
        }

        public bool Apply(int action, long time)
        {
            // Times must fall within one day and never go backwards. The previous timestamp may
            // repeat only while nothing has happened yet.
            if (Finished || time < 0 || time > 86400000L || time < LastTime ||
                (time == LastTime && (Moving || Layers != 0 || AssistUses != 0)))
            {
                return false;
            }
            if (action < 0 ||
                action > 3)
            {
                return false;
            }
            LastTime = time;
            // The time limit is checked before the action itself, so any action after the limit
            // ends the game. Action 3 ends it directly.
            if (IsTimeUp(time) || action == 3)
            {
                Finished = true;
                Moving = false;
                return true;
            }
            if (action == 0)
            {
                if (Moving)
                {
                    return false;
                }
                Moving = true;
                m_MoveStart = time;
                return true;
            }
            // Action 2 widens the block by the index 20 amount, capped at the start width. It is
            // allowed only while the block is still, while assist is enabled, and while uses stay
            // below the index 21 limit.
            if (action == 2)
            {
                if (Moving || Values[19] == 0 ||
                    AssistUses >= Values[21])
                {
                    return false;
                }
                AssistUses++;
                Width = Math.Min(Values[0] * 1000L,
                    Width + Values[20] * 1000L);
                return true;
            }
            // Any other action (1) drops the moving block and is refused if the block is not
            // moving.
            if (!Moving)
            {
                return false;
            }
            Moving = false;
            long blockPosition = Position(time);
            long offset = blockPosition - Center;
            // Worked drop with the defaults: an offset of -128000 is beyond the 6000 tolerance, so
            // the overlap is 192000, which is above the 16000 minimum. The center moves by -64000
            // to the middle of the overlap, and the score rises by 2400. A perfect drop keeps the
            // full width and the same center.
            Perfect = Math.Abs(offset) <= Values[7] * 1000L;
            long overlap = Perfect ? Width : Math.Max(0, Width - Math.Abs(offset));
            if (overlap < Values[1] * 1000L)
            {
                Finished = true;
                return true;
            }
            if (!Perfect)
            {
                Center += offset / 2;
            }
            Width = overlap;
            Combo = Perfect ? Combo + 1 : 0;
            // checked makes a score overflow throw OverflowException instead of wrapping. Because
            // the bonus uses Combo-1, the first perfect drop earns only the base perfect bonus.
            Score = checked(Score + Values[12] +
                (Perfect ? Values[13] +
                Values[14] *
                Math.Min(Combo - 1, Values[15]) : 0));
            Layers++;
            // Every index-17th consecutive perfect drop restores the index 18 amount of width,
            // capped at the start width.
            if (Perfect && Values[16] != 0 &&
                Combo % Values[17] == 0)
            {
                Width = Math.Min(Values[0] * 1000L,
                    Width + Values[18] * 1000L);
            }
            // Reaching the layer goal ends the game only when index 10 is non-zero.
            Finished = Values[10] != 0 &&
                Layers >= Values[11];
            return true;
        }
    }
}
