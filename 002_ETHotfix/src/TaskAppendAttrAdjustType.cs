namespace ETHotfix
{
	/// <summary>
	/// The conditions of the task append bonuses (Role.UpdateTaskAppendBonus), as the fort level-up
	/// passes it.
	/// </summary>
	public enum TaskAppendAttrAdjustType
	{
		// The castle (fort) level: the condition EContinueType.Level passes with the same value.
		FortLevel = (int)EContinueType.Level,
	}
}
