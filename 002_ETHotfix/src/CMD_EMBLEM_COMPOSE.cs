/*
 * Handles message 4232, composing emblems. The listed emblems must be distinct, unlocked and of
 * one class, and are charged according to their count. A roll against that count's rate then
 * either grants one emblem of the class id plus one, or pays coin item 1431 and adds EmblemValue.
 * Either way, every listed emblem is logged and removed, and the reply carries a tip key for the
 * outcome.
 */
using ETModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ETHotfix
{
	public class CMD_EMBLEM_COMPOSE : RoleCommand
	{
        public override ushort GetMsgID()
        {
            return 4232;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
			var iids = args.QueryLongList("iids");
			var count = iids?.Count ?? 0;
			if (count <= 0)
				return ResponseUtil.CommonError("Data_Error");

			if (iids.Distinct().Count() != count)
				return ResponseUtil.CommonError("Data_Error");

			var classId = 0;
			foreach (var iid in iids)
			{
				var emblem = player.Emblems.Get(iid);
				if(emblem == null)
					return ResponseUtil.CommonError("Data_Error");

				if (emblem.Lock)
					return ResponseUtil.CommonError("Emblem_Cant_CostLock");

				if (classId == 0)
					classId = emblem.ClassId;
				else if (classId != emblem.ClassId)
					return ResponseUtil.CommonError("Data_Error");
			}

			var cfg = EmblemConfigCategory.Instance.Get(classId);
			if (iids.Count > cfg.GetMaxMatCount())
				return ResponseUtil.CommonError("Data_Error");


			var costs = cfg.GetCost(count);
			// All costs are checked before any is taken, so a player who is short is charged
			// nothing.
			foreach(var cost in costs)
			{
				if (!player.Role.CheckCost(cost.itemId, cost.count))
					return ResponseUtil.CommonError("NotEnough_Gold");
			}

			foreach (var cost in costs)
				player.CostItem(cost.itemId, cost.count, "纹章合成");


			var forceComposeSuccess = false;
			var displayDic = new DData();
			var composeRate = CommonConfig.EmblemComposeRate[count];
			// Next(100) yields 0 to 99 and the test is inclusive, so a rate of 30 succeeds on 31
			// of 100 rolls, and a rate of 99 or more always succeeds.
			if(RandomX.I.Next(100) <= composeRate)
			{
				forceComposeSuccess = true;
				var iid = IdGenerater.GenerateId();
				player.GiveBonus(classId + 1, 1, "纹章合成", 0, iid);
				displayDic.Add("msg", "EmblemTip23");
			}
			else
			{
				player.GiveBonus(1431, cfg.Coin, "纹章合成");
				// Failure adds Lucky per material; for example, Lucky 5 with 3 materials adds 15,
				// which later feeds CMD_EMBLEM_BOX.
				player.Profile.EmblemValue += cfg.Lucky * (int)count;
				displayDic.Add("msg", "EmblemTip18");
			}

			foreach(var iid in  iids)
			{
				var emblem = player.Emblems.Get(iid);
				player.LogEmblem(forceComposeSuccess ? LogType.EmblemCompose_OK : LogType.EmblemCompose_Failed, emblem.ClassId, emblem.Index, cfg.Quality, composeRate, emblem.Level, 0, player.Profile.EmblemValue, emblem.GetLogSkills(), null, "纹章合成");

				Log_Emblem.Track(player.Role, emblem.ClassId, emblem.Level, emblem.Amount, 1, "纹章合成");
			}

			foreach (var iid in iids)
				player.Emblems.Remove(iid.UID());

			player.Role.AddTaskRecord(TaskType.EmblemCompose, 1);
			return displayDic;
		}
	}
}
