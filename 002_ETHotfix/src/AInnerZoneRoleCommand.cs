using ETModel;

namespace ETHotfix {
	/// <summary>
	/// An inner command from the zone about one role of this game server: "me" in the args is the
	/// role's id (as a number), loaded when it is not in memory; Process gets the role and its guid.
	/// </summary>
	public abstract class AInnerZoneRoleCommand : AInnerCommand {
		public override async ETTask<DData> Handle(DData args) {
			string me = args.QueryLong("me").UID();
			var player = await SingleComponent<PlayerComponent>.Instance.GetOrLoad(me.UID());
			if (player == null) return ResponseUtil.CommonError("Data_Error");
			return await this.Process(player.Role, me, args);
		}

		protected abstract ETTask<DData> Process(Role role, string me, DData args);
	}
}
