/*
 * Grants a chapter's hero poetry unit once the chapter is unlocked and its reward bit is clear.
 * Existing hero poetry special units with a different unit id are removed. If none matched the
 * chapter's unit, a new one is added with the chapter's quality, and its awaken and level are set
 * from the chapter config.
 */
using ETModel;

namespace ETHotfix
{
	[Message(9000)]
	public class CMD_HEROPOETRY_GIVE_HERO : RoleCommand
	{
		public override ushort GetMsgID() => 9000;

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			var squadDb = player.GetTeam(TeamType.PicturePage);
			if (squadDb == null)
			{
				squadDb = player.Role.Teams.Create(41);
			}
			
			int id = args.QueryInt(DBKey.Id);
			var config = HeroPoetryChapterConfigCategory.Instance.Get(id);
			if (config == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			if (player.HeroPoetryInfo.CheckHeroRewardBit(id))
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			
			if (!HeroPoetryLevelConfigCategory.Instance.CheckHeroUnlock(player,id))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			var ensList = player.Role.SpecialUnit.GetUnitEnsList(UnitEnsType.HeroPoetry);
			bool give = true;
			if (ensList != null)
			{
				foreach (var ens in ensList)
				{
					if (ens.UnitId == config.UnitId)
					{
						give = false;
					}
					else
					{
						player.RemoveSpecialUnit(ens.IID,"英雄诗篇");
					}
				}
			}

			if (give)
			{
				var unitConfig = UnitConfigCategory.Instance.Get(config.UnitId);
				if (unitConfig != null)
				{
					long newUnitIId = 0;
					player.Role.AddSpecialUnit(ref newUnitIId, config.UnitId, 1, "英雄诗篇",(int)UnitEnsType.HeroPoetry, 1, config.Quality);
					var ens = player.Role.GetUnit(newUnitIId);
					if (ens != null && ens.Type == (int)UnitEnsType.HeroPoetry)
					{
						ens.Awaken = config.Awaken;
						ens.Level = config.Level;
					}
					// The reward bit is set only when a unit is added. If the player already holds
					// this unit or its unit config is missing, the bit stays clear.
					player.HeroPoetryInfo.SetHeroRewardBit(id, true);
				}
			}
			
			return ResponseUtil.Success;
		}
	}
}
