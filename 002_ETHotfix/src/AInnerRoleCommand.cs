using ETModel;

namespace ETHotfix {
	/// <summary>
	/// An inner command to one role of this game server, as Api.Zone.SendRole sends it: the role's guid under "_role" and
	/// the command's own args under "args"; Process gets the role when it is in memory (else null) and its guid.
	/// </summary>
	public abstract class AInnerRoleCommand : AInnerCommand {
		public override ETTask<DData> Handle(DData args) {
			string me = args.QueryString("_role");
			return this.Process(SingleComponent<PlayerComponent>.Instance.Get(me)?.Role, me, args.QueryData("args"));
		}

		protected abstract ETTask<DData> Process(Role role, string me, DData args);
	}
}
