/*
 * Registers the play-task pool category. It ties ACategory to PlayTaskPoolConfig and the
 * PlayTaskPoolConfig file, and sets Instance after EndInit.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute((int)ETModel.ConfigType.Config)]
	public class PlayTaskPoolConfigCategory: ACategory<PlayTaskPoolConfig>
	{
		public static PlayTaskPoolConfigCategory Instance;
		public override System.Type ConfigType => typeof(PlayTaskPoolConfig);
		public override string ConfigFile => "PlayTaskPoolConfig";
		
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
