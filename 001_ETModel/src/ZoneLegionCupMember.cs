using System.Collections.Generic;

namespace ETModel
{
	/// <summary>
	/// A legion in the zone's legion cup, by its guid: the most wins of its members (by member) and its
	/// team list. The field keys are guessed.
	/// </summary>
	public class ZoneLegionCupMember : AGameplayEntity
	{
		public string Guid => Index;

		public DData MaxMemberWinTimes
		{
			get => GetData("p1");
			set => Set("p1", value);
		}

		public List<string> TeamList
		{
			get => GetStringList("p2");
			set => Set("p2", value);
		}

		public ZoneLegionCupMember(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
		{
		}
	}
}
