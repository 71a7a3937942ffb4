/*
 * Category for ThemeWheelGiftConfig_617_1 rows loaded from Theme/ThemeWheelGiftConfig_617_1.
 * EndInit finishes the base work first, then stores this object in the static Instance.
 */
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)] // 配置分类
	public class ThemeWheelGiftConfig_617_1Category : ThemeConfigCategory
	{
		public static ThemeWheelGiftConfig_617_1Category Instance;

		public override System.Type ConfigType
		{ get { return typeof(ThemeWheelGiftConfig_617_1); } }

		public override string ConfigFile
		{ get { return "Theme/ThemeWheelGiftConfig_617_1"; } } // 配置文件

		public override void EndInit()
		{
			base.EndInit();
			Instance = this; // 便于代码访问
		}
	}
}
