/*
 * Activates one origin altar node. Once the altar's own check passes, the node's config is found
 * from its map node type and its picture score cost is charged. The node is then set active, its
 * map's attributes are refreshed, a map unlock is tried and a red point is queued.
 */
using ETModel;
using MongoDB.Bson;
using UnityEngine;

namespace ETHotfix
{
	[Message(6158)]
	public class CMD_ORIGINALTAR_ACTIVE : RoleCommand
	{
		public override ushort GetMsgID() => 6158;

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			int nodeKey = args.QueryInt(DBKey.Id);

			var error = player.Role.OriginAltarInfo.CheckNodeActive(nodeKey);
			if (error != null)
			{
				return ResponseUtil.CommonError(error);
			}

			int configId = OriginAltarMapConfigCategory.Instance.GetMapNodeType(nodeKey);
			
			var ori = OriginAltarNodeConfigCategory.Instance.Get(configId);
			
			player.CostItem(QueueItemType.PictureScore,ori.CostNum,"起源圣坛节点激活",true);

			player.Role.OriginAltarInfo.SetNode(nodeKey,true);
			
			int mapId = nodeKey.GetMap();
			player.Role.CultivateData.RefreshOriginAltarMapAttr(mapId);
				
			player.Role.OriginAltarInfo.TryUnclokMap();
			
			player.AddExtraMessage(RedPointType.System, SystemType.OriginAltar);
			

			return ResponseUtil.Success;
		}
	}
}
