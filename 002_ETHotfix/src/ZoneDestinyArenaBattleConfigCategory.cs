/*
 * Category for ZoneDestinyArenaBattleConfig rows, read from
 * DestinyArena/ZoneDestinyArenaBattleConfig through the generic ACategory base. EndInit sets the
 * static Instance only after base loading finishes.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[Config(-1073741568)]
	public class ZoneDestinyArenaBattleConfigCategory : ACategory<ZoneDestinyArenaBattleConfig>
	{
		public static ZoneDestinyArenaBattleConfigCategory Instance;
		public override Type ConfigType => typeof (ZoneDestinyArenaBattleConfig);
		public override string ConfigFile => @"DestinyArena/ZoneDestinyArenaBattleConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}
}
