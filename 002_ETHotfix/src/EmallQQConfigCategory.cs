/*
 * Loads EmallQQConfig entries from Cluster/Config/EmallQQConfig. EndInit sets the static Instance
 * only once base.EndInit is done.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute((int)ETModel.ConfigType.ALL)]
	public class EmallQQConfigCategory: EmallConfigCategory
	{
		public static EmallQQConfigCategory Instance;
		
		public override Type ConfigType
		{
			get { return typeof (EmallQQConfig); }
		}
		
		public override string ConfigFile
		{
			get { return "Cluster/Config/EmallQQConfig"; }
		}
		
		public override void EndInit()
		{
			base.EndInit();
			
			Instance = this;
		}
	}
}
