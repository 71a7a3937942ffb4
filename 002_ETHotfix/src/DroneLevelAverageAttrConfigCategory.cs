/*
 * Registers the category that loads DroneLevelAverageAttrConfig entries from
 * Attr/DroneLevelAverageAttrConfig. EndInit publishes this object through the static Instance only
 * after base.EndInit has finished.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute((int)ETModel.ConfigType.Attr)]
	public class DroneLevelAverageAttrConfigCategory: BaseAttrConfigCategory
	{
		public static DroneLevelAverageAttrConfigCategory Instance;
		
		public override Type ConfigType
		{
			get { return typeof (DroneLevelAverageAttrConfig); }
		}
		
		public override string ConfigFile
		{
			get { return "Attr/DroneLevelAverageAttrConfig"; }
		}
		
		public override void EndInit()
		{
			base.EndInit();
			
			Instance = this;
		}
	}
}
