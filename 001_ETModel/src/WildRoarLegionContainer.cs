namespace ETModel
{
	/// <summary>
	/// The legions in the day's race by legion guid.
	/// </summary>
	public class WildRoarLegionContainer : AGameplayContainer
	{
		public override string DataKey => WildRoarData.SaveKey.Legions;

		public WildRoarLegionContainer(DDomain domain, DData db) : base(domain, db) { }

		protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
		{
			return new WildRoarLegion(this, index, entityDB, isDirty);
		}

		public WildRoarLegion GetLegion(string guid)
		{
			return Query<WildRoarLegion>(guid);
		}

		/// <summary>
		/// The legion furthest ahead at the time (null when none races).
		/// </summary>
		public WildRoarLegion GetLegionTopOne(long time)
		{
			WildRoarLegion top = null;
			global::Fix64 best = (global::Fix64) 0;
			foreach (WildRoarLegion legion in Values)
			{
				global::Fix64 distance = legion.GetDistance(time);
				if (top == null || distance > best)
				{
					top = legion;
					best = distance;
				}
			}
			return top;
		}

		/// <summary>
		/// The race starts at the time: every legion from distance 0 at the speed of its racers.
		/// </summary>
		public void InitLegionData(long time)
		{
			foreach (WildRoarLegion legion in Values)
			{
				legion.Distance = (global::Fix64) 0;
				legion.StartTime = time;
				legion.Buffs = null;
				legion.DownPlayer = null;
				legion.NewSpeed = legion.GetBaseSpeed() < (global::Fix64) 1 ? (global::Fix64) 1 : legion.GetBaseSpeed();
			}
		}
	}
}
