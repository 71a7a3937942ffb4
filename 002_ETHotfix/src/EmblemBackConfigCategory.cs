/*
 * Loads EmblemBackConfig entries from Emblem/EmblemBackConfig through ACategory<EmblemBackConfig>.
 * EndInit stores the category in the static Instance once base.EndInit returns.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute((int)ETModel.ConfigType.Attr)]
	public class EmblemBackConfigCategory: ACategory<EmblemBackConfig>
	{
		public static EmblemBackConfigCategory Instance;
		
		public override Type ConfigType
		{
			get { return typeof (EmblemBackConfig); }
		}
		
		public override string ConfigFile
		{
			get { return "Emblem/EmblemBackConfig"; }
		}
		
		public override void EndInit()
		{
			base.EndInit();
			
			Instance = this;
		}
	}
}
