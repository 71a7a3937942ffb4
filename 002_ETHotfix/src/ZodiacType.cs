namespace ETHotfix
{
	/// <summary>
	/// The kinds of zodiac rows.
	/// </summary>
	public enum ZodiacType
	{
		SkillStar = 1,
	}
}
