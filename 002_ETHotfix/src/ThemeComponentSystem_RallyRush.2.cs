namespace ETHotfix
{
	public static partial class ThemeComponentSystem
	{
	}
}
