/*
 * Loads DroneLevelSumAttrConfig entries from Attr/DroneLevelSumAttrConfig. EndInit stores this
 * category in the static Instance only after base.EndInit completes.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute((int)ETModel.ConfigType.Attr)]
	public class DroneLevelSumAttrConfigCategory: BaseAttrConfigCategory
	{
		public static DroneLevelSumAttrConfigCategory Instance;
		
		public override Type ConfigType
		{
			get { return typeof (DroneLevelSumAttrConfig); }
		}
		
		public override string ConfigFile
		{
			get { return "Attr/DroneLevelSumAttrConfig"; }
		}
		
		public override void EndInit()
		{
			base.EndInit();
			
			Instance = this;
		}
	}
}
