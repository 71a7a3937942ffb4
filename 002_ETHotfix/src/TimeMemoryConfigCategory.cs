/*
 * Time memory table registered as a theme category of TimeMemoryConfig rows from
 * "Theme/TimeMemoryConfig", published in Instance after EndInit.
 */
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class TimeMemoryConfigCategory : ThemeConfigCategory
	{
		public static TimeMemoryConfigCategory Instance;
		
		public override System.Type ConfigType
		{
			get
			{
				return typeof(TimeMemoryConfig);
			}
		}
		
		public override string ConfigFile
		{
			get
			{
				return "Theme/TimeMemoryConfig";
			}
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
	
}
