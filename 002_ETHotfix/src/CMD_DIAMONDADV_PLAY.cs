/*
 * Advances the player past the current Diamond Adventure node once that node allows it, and
 * returns success either way. A passport node is passed immediately and adds weekly task 2010
 * progress. A battle, wheel or box node moves on only after its own command has set State to
 * Complete. Each advance resets State to 0 for the next node.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 钻石大冒险-开始玩法(直接结束的)
	/// </summary>
	public class CMD_DIAMONDADV_PLAY : RoleCommand
	{
		public override ushort GetMsgID() => 7500;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsOpenDiamondAdventure(true))
                return ResponseUtil.CommonError();

            if (player.DiamondAdventure.IsOver)
                return ResponseUtil.CommonError();

            int level = player.DiamondAdventure.Level;
            int nodeId = player.DiamondAdventure.InNode;
            // 阶数+1（服务器记录的值是0读取配置时应该+1）
            var config = DiamondAdventureDataConfigCategory.Instance.GetConfig(level + 1, nodeId);
            if (config == null)
                return ResponseUtil.CommonError();

            // 事件类型
            switch (config.EventType)
            {
                // 通行证
                case (int)DiamondAdventureEventType.PassPort:
                    // No separate completion step exists for a passport node, so this one call
                    // both completes it and advances InNode.
                    player.DiamondAdventure.InNode++;
                    player.DiamondAdventure.State = 0;
                    player.Role.AddWeeklyTaskProg(2010, 1);
                    break;
                // 副本、轮盘、宝箱
                case (int)DiamondAdventureEventType.NormalBattle:
                case (int)DiamondAdventureEventType.Wheel:
                case (int)DiamondAdventureEventType.Box:
                case (int)DiamondAdventureEventType.EliteBattle:
                    // If the node is not yet Complete, nothing changes and the call still returns
                    // success.
                    if (player.DiamondAdventure.State == (int)DiamondAdventureState.Complete)
                    {
                        player.DiamondAdventure.InNode++;
                        player.DiamondAdventure.State = 0;
                    }
                    break;
                default:
                    // 未知
                    break;
            }

            return ResponseUtil.Success;
        }
    }
}
