/*
 * Maps the challenge dungeon message ids 9200 to 9208 onto the same-named methods of
 * player.ChallengeDungeonInfo. Each command passes the player and the raw args and returns that
 * method's task unawaited. All validation, state changes and responses therefore belong to
 * ChallengeDungeonInfo. The ids rise by one in class order: INIT, QUICKTEAM, START, JUMP, BALANCE,
 * MATCH, RECEIVEFIRST, QUICK and SWEEP.
 */
using ETModel;

namespace ETHotfix {
	/// <summary>
	/// 试炼初始化
	/// </summary>
	public class CMD_CHALLENGEDUNGEON_INIT : RoleCommand {
		public override ushort GetMsgID() => 9200;

		/// <summary>
		/// The same player that owns ChallengeDungeonInfo is also passed as the first argument.
		/// </summary>
		public override ETTask<DData> ProcessCommand(Player player, DData args) {
			return player.ChallengeDungeonInfo.CMD_CHALLENGEDUNGEON_INIT(player, args);
		}
	}
	
	/// <summary>
	/// 快速编队
	/// </summary>
	public class CMD_CHALLENGEDUNGEON_QUICKTEAM : RoleCommand {
		public override ushort GetMsgID() => 9201;

		public override ETTask<DData> ProcessCommand(Player player, DData args) {
			return player.ChallengeDungeonInfo.CMD_CHALLENGEDUNGEON_QUICKTEAM(player, args);
		}
	}
	
	/// <summary>
	/// 开始
	/// </summary>
	public class CMD_CHALLENGEDUNGEON_START : RoleCommand {
		public override ushort GetMsgID() => 9202;

		public override ETTask<DData> ProcessCommand(Player player, DData args) {
			// START and BALANCE arrive as separate requests with ids 9202 and 9204, and nothing in
			// these commands links them.
			return player.ChallengeDungeonInfo.CMD_CHALLENGEDUNGEON_START(player, args);
		}
	}
	
	/// <summary>
	/// 跳过战斗
	/// </summary>
	public class CMD_CHALLENGEDUNGEON_JUMP : RoleCommand {
		public override ushort GetMsgID() => 9203;

		public override ETTask<DData> ProcessCommand(Player player, DData args) {
			// JUMP has its own id, 9203, and is forwarded the same way as START.
			return player.ChallengeDungeonInfo.CMD_CHALLENGEDUNGEON_JUMP(player, args);
		}
	}
	
	/// <summary>
	/// 结算
	/// </summary>
	public class CMD_CHALLENGEDUNGEON_BALANCE : RoleCommand {
		public override ushort GetMsgID() => 9204;

		public override ETTask<DData> ProcessCommand(Player player, DData args) {
			return player.ChallengeDungeonInfo.CMD_CHALLENGEDUNGEON_BALANCE(player, args);
		}
	}
	
	/// <summary>
	/// 匹配
	/// </summary>
	public class CMD_CHALLENGEDUNGEON_MATCH : RoleCommand {
		public override ushort GetMsgID() => 9205;

		public override ETTask<DData> ProcessCommand(Player player, DData args) {
			return player.ChallengeDungeonInfo.CMD_CHALLENGEDUNGEON_MATCH(player, args);
		}
	}
	
	/// <summary>
	/// 领取首通奖励
	/// </summary>
	public class CMD_CHALLENGEDUNGEON_RECEIVEFIRST : RoleCommand {
		public override ushort GetMsgID() => 9206;

		public override ETTask<DData> ProcessCommand(Player player, DData args) {
			return player.ChallengeDungeonInfo.CMD_CHALLENGEDUNGEON_RECEIVEFIRST(player, args);
		}
	}
	
	/// <summary>
	/// 快速扫荡
	/// </summary>
	public class CMD_CHALLENGEDUNGEON_QUICK : RoleCommand {
		public override ushort GetMsgID() => 9207;

		public override ETTask<DData> ProcessCommand(Player player, DData args) {
			// QUICK and SWEEP use separate ids, 9207 and 9208, and call separate methods.
			return player.ChallengeDungeonInfo.CMD_CHALLENGEDUNGEON_QUICK(player, args);
		}
	}
	
	/// <summary>
	/// 扫荡
	/// </summary>
	public class CMD_CHALLENGEDUNGEON_SWEEP : RoleCommand {
		public override ushort GetMsgID() => 9208;

		public override ETTask<DData> ProcessCommand(Player player, DData args) {
			return player.ChallengeDungeonInfo.CMD_CHALLENGEDUNGEON_SWEEP(player, args);
		}
	}
}
