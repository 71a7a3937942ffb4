/*
 * Binds the part score table to its row type and resource path, and publishes the loaded category
 * through the static Instance once EndInit has run.
 */
using System;
using ETModel;

//------------------------------------------------------------------------------
// 此代码由工具生成。
// 不要在原文件手动修改（除了partial类），因为代码会被自动覆盖而丢失。
//------------------------------------------------------------------------------
namespace ETHotfix
{
	[Config(-1073741568)]

	public class PartExScoreConfigCategory:ACategory<PartExScoreConfig>
	{
		public static PartExScoreConfigCategory Instance;

		public override Type ConfigType
		{
			get
			{
				return typeof(PartExScoreConfig);
			}
		}

		public override string ConfigFile
		{
			get
			{
				return "Unit/PartExScoreConfig";
			}
		}

		public override void EndInit()
		{
			base.EndInit();
			// Instance stays null until this point.
			Instance = this;
		}
	}
}
