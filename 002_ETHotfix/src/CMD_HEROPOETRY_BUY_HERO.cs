/*
 * Sells a chapter's hero for diamonds, once per chapter. The chapter must exist, its hero battle
 * must be over according to the level config, and its shop bit must be clear. The bit is then set,
 * the chapter's cost is taken and one of the chapter's unit is given.
 */
using ETModel;

namespace ETHotfix
{
	[Message(9003)]
	public class CMD_HEROPOETRY_BUY_HERO : RoleCommand
	{
		public override ushort GetMsgID() => 9003;

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			int id = args.QueryInt(DBKey.Id);
			var config = HeroPoetryChapterConfigCategory.Instance.Get(id);
			if (config == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			bool show = HeroPoetryLevelConfigCategory.Instance.CheckHeroBattleOver(player, id);
			if (!show)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			
			bool get = player.HeroPoetryInfo.CheckShopBit(id);
			if (get)
			{
				return ResponseUtil.CommonError("Activity_Purchased");
			}

			if (!player.CheckDiamond(config.Cost))
			{
				return ResponseUtil.CommonError("NotEnough_Diamond");
			}
			
			player.HeroPoetryInfo.SetShopBit(id,true);
			player.UseDiamond(config.Cost, "英雄诗篇");
			player.GiveBonus(config.UnitId, 1, "英雄诗篇");
			
			return ResponseUtil.Success;
		}
	}
}
