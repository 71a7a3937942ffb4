/*
 * Resets the origin altar from one map onward. Every active node of a counted type on that map and
 * on each later map up to MaxMap is cleared, and its picture score cost is summed for refund.
 * MaxMap falls back to the reset map and ResetTimes is set one hour ahead. The begin node of the
 * new last map is set active, a map unlock is tried and the summed costs are given back as
 * bonuses.
 */
using System;
using System.Collections.Generic;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
	[Message(6159)]
	public class CMD_ORIGINALTAR_RESET : RoleCommand
	{
		public override ushort GetMsgID() => 6159;

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			int mapId = args.QueryInt(DBKey.Id);

			var error = player.Role.OriginAltarInfo.CheckMapReset(mapId);
			if (error != null)
			{
				return ResponseUtil.CommonError(error);
			}

			Dictionary<int, int > resetBack = new Dictionary<int, int>();
			for (int i = mapId; i <= player.Role.OriginAltarInfo.MaxMap; i++)
			{
				var config = OriginAltarMapConfigCategory.Instance.GetMapInfo(i);
				foreach (OriginAltarMapNodeInfo node in config.Nodes.Values)
				{
					// Nodes of type 0 or below and the assemble node type are neither cleared nor
					// refunded.
					if (node.Type <= 0
					    || node.Type == OriginAltarMapConfigCategory.AssembleNodeConfigId)
					{
						continue;
					}

					int nodeKey = OriginAltarMapInfo.GetNodeKey(i,node.Coordinate());
					if (player.Role.OriginAltarInfo.IsNodeActive(nodeKey))
					{
						var nodeConfig = OriginAltarNodeConfigCategory.Instance.Get(node.Type);
						resetBack.AddValue(QueueItemType.PictureScore,nodeConfig.CostNum);
						
						player.Role.OriginAltarInfo.SetNode(nodeKey,false);
					}
				}
				
				player.Role.CultivateData.RefreshOriginAltarMapAttr(i);
			}

			// When mapId equals MaxMap, this block is skipped and MaxMap stays as it is.
			if (mapId < player.Role.OriginAltarInfo.MaxMap)
			{
				for (int i = mapId; i <= player.Role.OriginAltarInfo.MaxMap; i++)
				{
					player.Role.CultivateData.RefreshOriginAltarMapAttr(i);
				}

				player.Role.OriginAltarInfo.MaxMap = mapId;
			}
			
			player.Role.OriginAltarInfo.ResetTimes = DateMgr.Game.Now + TimeUtils.HOUR;
			player.Role.OriginAltarInfo.SetNode(OriginAltarMapConfigCategory.Instance.GetBeginMapNodeKey(player.Role.OriginAltarInfo.MaxMap),true);
			player.Role.OriginAltarInfo.TryUnclokMap();

			foreach (var kv in resetBack)
			{
				player.GiveBonus(kv.Key, kv.Value,"起源圣坛节点重置");
			}
			
			player.AddExtraMessage(RedPointType.System, SystemType.OriginAltar);

			return ResponseUtil.Success;
		}
	}
}
