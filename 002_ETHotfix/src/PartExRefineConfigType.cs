namespace ETHotfix
{
	/// <summary>
	/// The kind of a part refine attribute row, as its ConfigType column gives it.
	/// </summary>
	public enum PartExRefineConfigType
	{
	}
}
