using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The carnival dungeon chapters by their number (the battle level's last digit).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CarnivalDungeonChapterConfigCategory : ThemeChapterConfigCategory
	{
		public static CarnivalDungeonChapterConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
