/*
 * Creates the dice-map score shop list once. While ScoreShopList is non-null, repeat calls succeed
 * without regenerating it.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_DICEMAP_GET_SCORE_SHOP : RoleCommand
	{
		public override ushort GetMsgID() => 8405;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            // 已经刷新过了
            if (player.DiceMapInfo.ScoreShopList != null)
                return ResponseUtil.Success;

            player.DiceMapInfo.ScoreShopList = DiceMapScoreShopConfigCategory.Instance.GetRandomScoreShop();
            return ResponseUtil.Success;
        }
    }
}
