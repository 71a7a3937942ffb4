/*
 * Handles message 4233, converting the listed emblems into coin item 1431 according to each
 * class's DecomposeCoin.
 */
using ETModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ETHotfix
{
	public class CMD_EMBLEM_DECOMPOSE : RoleCommand
	{
        public override ushort GetMsgID()
        {
            return 4233;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
			var iids = args.QueryLongList("ids");

			// A first pass rejects the whole request if any listed emblem is locked, before
			// anything is removed.
			foreach (var iid in iids)
			{
				var emblem = player.Emblems.Get(iid);
				if (emblem != null && emblem.Lock)
					return ResponseUtil.CommonError("Emblem_Cant_CostLock");
			}

			var total = 0;
			foreach(var iid in iids)
			{
				var emblem = player.Emblems.Get(iid);
				if (emblem == null)
					continue;

				if (emblem.Lock)
					return ResponseUtil.CommonError("Emblem_Cant_CostLock");

				var cfg = EmblemConfigCategory.Instance.Get(emblem.ClassId);
				// Unknown ids and classes without DecomposeCoin are skipped and those emblems are
				// kept, so this command does not remove them.
				if (cfg.DecomposeCoin <= 0)
					continue;

				total += cfg.DecomposeCoin;

				player.LogEmblem(LogType.EmblemDecom, emblem.ClassId, emblem.Index, cfg.Quality + 1, 0, emblem.Level, 0, player.Profile.EmblemValue, emblem.GetLogSkills(), null, "纹章分解");

				Log_Emblem.Track(player.Role, emblem.ClassId, emblem.Level, emblem.Amount, 1, "纹章分解");

				player.Emblems.Remove(emblem.Index);
			}

			player.GiveBonus(1431, total, "纹章分解");

			return await ResponseUtil.SuccessTask();
		}
	}
}
