namespace ETModel
{
	/// <summary>
	/// The cup season's profile: its version (start time), the state of its timer last seen, the
	/// size of the arena ranking it drew from, and the final groups. Groups 0 to 7 hold 15 slots
	/// each (8 first-round players, then the winners of each round); group 8 is the final.
	/// </summary>
	public class ZoneDestinyArenaCupProfile : AGameplayObject
	{
		public override string DataKey => ZoneDestinyArenaCup.SaveKey.Profile;

		public ZoneDestinyArenaCupProfile(DDomain domain, DData db) : base(domain, db)
		{
		}

		public long Version
		{
			get => GetLong("p1");	// key guessed
			set => SetLong("p1", value);
		}

		public int State
		{
			get => GetInt("p2");	// key guessed
			set => SetInt("p2", value);
		}

		public int LastNumber
		{
			get => GetInt("p3");	// key guessed
			set => SetInt("p3", value);
		}

		/// <summary>
		/// The group's slots (member numbers, 0 for none), null before the groups are built.
		/// </summary>
		public int[] GetFinalGroup(int group)
		{
			return GetData("p4")?.QueryIntArray(DDomain.KEY(group));	// key guessed
		}

		public void SetFinalGroup(int group, int[] array)
		{
			DData groups = GetData("p4") ?? new DData();
			groups.Set(DDomain.KEY(group), array);
			SetData("p4", groups);
		}

		public int GetFinalGroupSlot(int group, int slot)
		{
			int[] array = GetFinalGroup(group);
			return array != null && slot < array.Length ? array[slot] : 0;
		}

		public void SetFinalGroupSlot(int group, int slot, int value)
		{
			int[] array = GetFinalGroup(group);
			if (array == null)
			{
				return;
			}
			array[slot] = value;
			SetFinalGroup(group, array);
		}
	}
}
