/*
 * Holds a training member's record. Each property reads and writes its own short key. Seat and the
 * two flags use CompareSet*, and the others use plain Set*. GetSortScore and GetPowerSortScore
 * give the keys the container sorts on. BuildIndex packs a camp and a seat into one int, which the
 * container uses as its seat lookup key.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ETModel
{
	public class AreaTrainMember : AGameplayEntity
	{
		public string Guid => m_Index;
        public int  Camp		{ get => GetInt("p1");		set => SetInt("p1", value);   }
        public int  Score		{ get => GetInt("p2");		set => SetInt("p2", value);   }
        public long Power		{ get => GetLong("p3");		set => SetLong("p3", value);   }
        public long Time		{ get => GetLong("p4");		set => SetLong("p4", value);   }
        public int  Seat		{ get => GetInt("p5");		set => CompareSetInt("p5", value);   }
        /// <summary>
        /// The Fix64 helpers are given a factor of 100 on both read and write.
        /// </summary>
        public global::Fix64 Addition	{ get => GetFix64("p6", 100);  set => SetFix64("p6", value, 100);   }
        public bool IsDouble		{ get => GetBoolean("p7");	set => CompareSetBoolean("p7", value); }
        public List<string> Enemies	{ get => GetStringList("p8");	set => Set("p8", value); }
        public long  OverTime		{ get => GetLong("p9");		set => SetLong("p9", value);   }
        public bool IsVip		{ get => GetBoolean("p10");	set => CompareSetBoolean("p10", value); }
        public DData Buff		{ get => GetData("p11");	set => SetData("p11", value);   }
        /// <summary>
        /// A seat of 0 or less means the member holds no seat.
        /// </summary>
        public bool IsSenior => Seat > 0;


        public AreaTrainMember(DContainer container, string index, DData db, bool isDirty)
			: base(container, index, db, isDirty)
		{
		}

		public static ulong GetSortScore(AreaTrainMember bless)
        {
            // A nonzero OverTime takes the place of Time. For example, Time 500 with OverTime 0
            // gives 500, and with OverTime 800 gives 800.
            if (bless.OverTime == 0)
                return (ulong)bless.Time;

            return (ulong)bless.OverTime;
		}

        public static ulong GetPowerSortScore(AreaTrainMember member)
        {
            return (ulong)member.Power;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int BuildIndex(int camp, int seat)
		{
			// Camp goes in the bits above 12 and seat in the low 12 bits. For example, camp 2 and
			// seat 5 give 8192 | 5 = 8197. Seat must stay below 4096, or it spills into the camp
			// bits.
			return (camp << 12) | seat;
		}
	}
}
