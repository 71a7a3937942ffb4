/*
 * Throne table category of ThroneConfig rows loaded from "Throne/ThroneConfig", exposed through
 * the static Instance once EndInit has finished the base setup.
 */
using System;
using ETModel;
using Newtonsoft.Json;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class ThroneConfigCategory : ACategory<ThroneConfig>
	{
		public static ThroneConfigCategory Instance;
		
		public override System.Type ConfigType
		{
			get
			{
				return typeof(ThroneConfig);
			}
		}
		
		public override string ConfigFile
		{
			get
			{
				return "Throne/ThroneConfig";
			}
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
	
}
