/*
 * Starts a battle at the player's current Diamond Adventure node. It looks up the config for tier
 * Level + 1 and the node InNode, rejects a completed node, and accepts only normal or elite battle
 * events with a nonzero BattleId. It then registers a new seed and returns it.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 钻石大冒险-开始战斗(有战斗的)
	/// </summary>
	public class CMD_DIAMONDADV_BATTLE : RoleCommand
	{
		public override ushort GetMsgID() => 7501;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsOpenDiamondAdventure(true))
                return ResponseUtil.Success;

            int level = player.DiamondAdventure.Level;
            int nodeId = player.DiamondAdventure.InNode;

            // 阶数+1（服务器记录的值是0读取配置时应该+1）
            var config = DiamondAdventureDataConfigCategory.Instance.GetConfig(level + 1, nodeId);
            if (config == null)
                return ResponseUtil.CommonError();

            // 事件已完成
            if (player.DiamondAdventure.State == (int)DiamondAdventureState.Complete)
                return ResponseUtil.CommonError();

            if (config.EventType == (int)DiamondAdventureEventType.NormalBattle ||
                config.EventType == (int)DiamondAdventureEventType.EliteBattle)
            {
                // 战斗id
                if (config.BattleId == 0)
                    return ResponseUtil.CommonError();

                // The seed is registered under BattleType.DiamondAdv and returned as "seed". The
                // jump command rejects any seed that differs from GetBattleSeed.
                var seed = IdGenerater.GenerateId();
                player.AddBattle(BattleType.DiamondAdv, seed);
                var response = new DData();
                response.Set("seed", seed);
                return response;
            }

            return ResponseUtil.CommonError();
        }
    }
}
