/*
 * Loads EmallJPConfig entries from Cluster/Config/EmallJPConfig. After base.EndInit finishes,
 * EndInit makes this object reachable through the static Instance.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute((int)ETModel.ConfigType.ALL)]
	public class EmallJPConfigCategory: EmallConfigCategory
	{
		public static EmallJPConfigCategory Instance;
		
		public override Type ConfigType
		{
			get { return typeof (EmallJPConfig); }
		}
		
		public override string ConfigFile
		{
			get { return "Cluster/Config/EmallJPConfig"; }
		}
		
		public override void EndInit()
		{
			base.EndInit();
			
			Instance = this;
		}
	}
}
