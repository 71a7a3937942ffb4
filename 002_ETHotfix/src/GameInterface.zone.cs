/*
 * Connects destiny-arena requests, each tagged with a fixed message ID from 17201 to 17222, to
 * static handlers in ZoneDestinyArenaComponentSystem. Every class here is an AInnerCommand whose
 * Handle passes the shared ZoneDestinyArenaComponent singleton and the untouched DData arguments
 * to one system method. It returns that method's task as is, so the reply DData is whatever the
 * system produces. None of these classes hold state or inspect the arguments; validation and game
 * logic sit in the component and its system.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// Maps ID 17204 to the battle-balance handler; the class carries nothing but this constant and
	/// the forwarding call.
	/// </summary>
	public class CMD_G2CS_ZONE_DESTINYARENA_BATTLE_BALANCE : AInnerCommand
	{
		public override ushort MsgID { get => 17204; }

		public override ETTask<DData> Handle(DData args)
		{
			// The task is returned rather than awaited, so the handler's result and any exception
			// reach the caller unchanged.
			return ZoneDestinyArenaComponentSystem.CMD_G2CS_ZONE_DESTINYARENA_BATTLE_BALANCE(SingleComponent<ZoneDestinyArenaComponent>.Instance, args);
		}
	}
	/// <summary>
	/// The sweep, rank and top-list commands below have the same pass-through shape; only the ID
	/// and the called system method differ.
	/// </summary>
	public class CMD_G2CS_ZONE_DESTINYARENA_SWEEP: AInnerCommand {
		public override ushort MsgID { get => 17217; }

		public override ETTask<DData> Handle(DData args)
		{
			return ZoneDestinyArenaComponentSystem.CMD_G2CS_ZONE_DESTINYARENA_SWEEP(SingleComponent<ZoneDestinyArenaComponent>.Instance, args);
		}
	}
	public class CMD_G2CS_ZONE_DESTINYARENA_RANK : AInnerCommand {
		public override ushort MsgID { get => 17218; }

		public override ETTask<DData> Handle(DData args)
		{
			return ZoneDestinyArenaComponentSystem.CMD_G2CS_ZONE_DESTINYARENA_RANK(SingleComponent<ZoneDestinyArenaComponent>.Instance, args);
		}
	}
	/// <summary>
	/// IDs are not declared in numeric order: 17222 appears here, before 17219 to 17221, so look
	/// entries up by number rather than by position.
	/// </summary>
	public class CMD_G2CS_ZONE_DESTINYARENA_BALANCE_TOP : AInnerCommand {
		public override ushort MsgID { get => 17222; }

		public override ETTask<DData> Handle(DData args)
		{
			return ZoneDestinyArenaComponentSystem.CMD_G2CS_ZONE_DESTINYARENA_BALANCE_TOP(SingleComponent<ZoneDestinyArenaComponent>.Instance, args);
		}
	}
	public class CMD_G2CS_ZONE_DESTINYARENA_SEASON_VOTE_LIST: AInnerCommand {
		public override ushort MsgID { get => 17219; }

		public override ETTask<DData> Handle(DData args)
		{
			return ZoneDestinyArenaComponentSystem.CMD_G2CS_ZONE_DESTINYARENA_SEASON_VOTE_LIST(SingleComponent<ZoneDestinyArenaComponent>.Instance, args);
		}
	}
	public class CMD_G2CS_ZONE_DESTINYARENA_CUP_TOP3: AInnerCommand {
		public override ushort MsgID { get => 17220; }

		public override ETTask<DData> Handle(DData args)
		{
			return ZoneDestinyArenaComponentSystem.CMD_G2CS_ZONE_DESTINYARENA_CUP_TOP3(SingleComponent<ZoneDestinyArenaComponent>.Instance, args);
		}
	}
	public class CMD_G2CS_ZONE_DESTINYARENA_GET_PLAYER_INFO: AInnerCommand {
		public override ushort MsgID { get => 17221; }

		public override ETTask<DData> Handle(DData args)
		{
			return ZoneDestinyArenaComponentSystem.CMD_G2CS_ZONE_DESTINYARENA_GET_PLAYER_INFO(SingleComponent<ZoneDestinyArenaComponent>.Instance, args);
		}
	}

	/// <summary>
	/// The arena's battle list, a battle's info and the challenge's check (CMD_DESTINYARENA_GET_BATTLE_LIST,
	/// CMD_DESTINYARENA_STARTBATTLE) go to the same component.
	/// </summary>
	public class CMD_G2CS_ZONE_DESTINYARENA_BATTLE_LIST : AInnerCommand {
		/// <summary>
		/// Opens the 17201 to 17203 group, the lowest IDs in this file, each forwarding to its own
		/// system method on the same singleton.
		/// </summary>
		public override ushort MsgID { get => 17201; }

		public override ETTask<DData> Handle(DData args)
		{
			return ZoneDestinyArenaComponentSystem.CMD_G2CS_ZONE_DESTINYARENA_BATTLE_LIST(SingleComponent<ZoneDestinyArenaComponent>.Instance, args);
		}
	}
	public class CMD_G2CS_ZONE_DESTINYARENA_BATTLE_INFO : AInnerCommand {
		public override ushort MsgID { get => 17202; }

		public override ETTask<DData> Handle(DData args)
		{
			return ZoneDestinyArenaComponentSystem.CMD_G2CS_ZONE_DESTINYARENA_BATTLE_INFO(SingleComponent<ZoneDestinyArenaComponent>.Instance, args);
		}
	}
	public class CMD_G2CS_ZONE_DESTINYARENA_BATTLE_CHECK : AInnerCommand {
		public override ushort MsgID { get => 17203; }

		public override ETTask<DData> Handle(DData args)
		{
			return ZoneDestinyArenaComponentSystem.CMD_G2CS_ZONE_DESTINYARENA_BATTLE_CHECK(SingleComponent<ZoneDestinyArenaComponent>.Instance, args);
		}
	}
}
