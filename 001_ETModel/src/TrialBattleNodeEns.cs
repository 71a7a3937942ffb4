/*
 * A battle node in a trial map. It adds a monster id, three int arrays HpP, CdP and HolyP stored
 * as given, and an IsGetRemains flag to the TrialNodeEns fields. Create is a static factory taking
 * the same arguments as the constructor.
 */
namespace ETModel
{
	public class TrialBattleNodeEns : TrialNodeEns
	{
		/// <summary>
		/// 怪物的表id
		/// </summary>
		public long ActorId
		{
			get { return GetLong("ActorId", 0); }
			set { SetLong("ActorId", value); }
		}

		public int[] HpP
		{
			get { return GetIntArray("HpP"); }
			set { Set("HpP", value); }
		}

		public int[] CdP
		{
			get { return GetIntArray("CdP"); }
			set { Set("CdP", value); }
		}

		public int[] HolyP
		{
			get { return GetIntArray("HolyP"); }
			set { Set("HolyP", value); }
		}

		public bool IsGetRemains
		{
			get { return GetBoolean("IsGetRemains", false); }
			set { SetBoolean("IsGetRemains", value); }
		}
		public static TrialBattleNodeEns Create(DContainer container, string index, DData db, bool isDirty)
		{
			return new TrialBattleNodeEns(container, index, db, isDirty);
		}

		public TrialBattleNodeEns(DContainer container, string index, DData db, bool isDirty) 
			: base(container, index, db, isDirty)
		{
			// Do nothing
		}
	}
}
