/*
 * Turns shape pieces into each shape's configured decompose item. Every argument key is a shape id
 * and its value is a count. Each affordable entry spends that many pieces and grants DItemNum per
 * piece.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix {
    public class CMD_ARK_DECOMPOSECHIP:RoleCommand {
        public override ushort GetMsgID() {
            return 7560;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
	        if ((args?.Count ?? 0) <= 0) {
		        return ResponseUtil.CommonError ("ArkLab_Shape_NotSelected");
	        }

	        foreach (KeyValuePair<string, object> kv in args) {
		        // Keys must parse as integers, because Convert.ToInt32 throws on any other text.
		        int id = System.Convert.ToInt32 (kv.Key);
		        int count = args.QueryInt (kv.Key);
		        if (count <= 0) {
			        continue;
		        }
		        ShapesConfig shapesConfig = ShapesConfigCategory.Instance.Get(id);
		        int pieceId = ItemHelper.GetPieceId(shapesConfig.Item);
		        // Entries the player cannot afford are skipped, and the command still answers
		        // success for the rest.
		        if (player.Role.CheckCost(pieceId,count)) {
			        player.CostItem(pieceId, count, "形态碎片分解");
			        player.GiveBonus(shapesConfig.DItem, shapesConfig.DItemNum * count, "形态碎片分解");
		        }
	        }

	        return await ResponseUtil.SuccessTask();
        }
    }
}
