/*
 * Loads the collection attribute table through the attribute-config base, naming its row type and
 * file, and exposes the loaded category as Instance.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute((int)ETModel.ConfigType.Attr)]
	public class CollectionAttrConfigCategory: BaseAttrConfigCategory
	{
		public static CollectionAttrConfigCategory Instance;
		
		public override Type ConfigType
		{
			get { return typeof (CollectionAttrConfig); }
		}
		
		public override string ConfigFile
		{
			get { return "Attr/CollectionAttrConfig"; }
		}
		
		public override void EndInit()
		{
			base.EndInit();
			
			// Set only after base.EndInit returns, so Instance stays null until this table has
			// finished loading.
			Instance = this;
		}
	}
}
