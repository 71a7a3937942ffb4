/*
 * Loads EmallZKConfig entries from Cluster/Config/EmallZKConfig. EndInit publishes the static
 * Instance only after base.EndInit completes.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute((int)ETModel.ConfigType.ALL)]
	public class EmallZKConfigCategory: EmallConfigCategory
	{
		public static EmallZKConfigCategory Instance;
		
		public override Type ConfigType
		{
			get { return typeof (EmallZKConfig); }
		}
		
		public override string ConfigFile
		{
			get { return "Cluster/Config/EmallZKConfig"; }
		}
		
		public override void EndInit()
		{
			base.EndInit();
			
			Instance = this;
		}
	}
}
